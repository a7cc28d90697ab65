// Stand-in for Unity's audio: clips hold samples, sources play on with the loop's time and stop at
// the clip's end unless they loop; each frame the playing sources are mixed into one buffer that is
// handed to every OnAudioFilterRead. No sound device. Also the stand-in microphone and WWW.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using StandIn;

namespace UnityEngine
{
	public enum AudioType { UNKNOWN, MPEG, OGGVORBIS, WAV }
	public enum AudioRolloffMode { Logarithmic, Linear, Custom }

	public sealed class AudioClip : Object
	{
		internal float[] data = new float[0];
		internal bool endless;
		internal Func<bool> ready;

		public int samples { get; private set; }
		public int channels { get; private set; }
		public int frequency { get; private set; }
		public float length { get { return frequency == 0 ? 0f : samples / (float)frequency; } }
		public bool isReadyToPlay { get { return ready == null || ready(); } }

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool _3D, bool stream)
		{
			return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, data = new float[lengthSamples * channels] };
		}

		public bool GetData(float[] buffer, int offsetSamples)
		{
			int start = offsetSamples * channels;
			Array.Copy(data, start, buffer, 0, Math.Max(0, Math.Min(buffer.Length, data.Length - start)));
			return true;
		}

		public bool SetData(float[] buffer, int offsetSamples)
		{
			int start = offsetSamples * channels;
			Array.Copy(buffer, 0, data, start, Math.Max(0, Math.Min(buffer.Length, data.Length - start)));
			return true;
		}

		/// <summary>A 16-bit PCM .wav file's samples.</summary>
		internal static AudioClip FromWav(byte[] bytes)
		{
			int channels = 1, rate = 44100, pos = 12;
			while (pos + 8 <= bytes.Length)
			{
				string id = System.Text.Encoding.ASCII.GetString(bytes, pos, 4);
				int size = BitConverter.ToInt32(bytes, pos + 4);
				if (id == "fmt ") { channels = BitConverter.ToInt16(bytes, pos + 10); rate = BitConverter.ToInt32(bytes, pos + 12); }
				if (id == "data")
				{
					int count = Math.Max(0, Math.Min(size, bytes.Length - pos - 8)) / 2;
					var clip = Create("clip", count / channels, channels, rate, false, false);
					for (int i = 0; i < count; i++) clip.data[i] = BitConverter.ToInt16(bytes, pos + 8 + i * 2) / 32768f;
					return clip;
				}
				pos += 8 + size + (size & 1);
			}
			return Create("clip", 0, channels, rate, false, false);
		}

		internal float Sample(int frame, int channel)
		{
			// An endless clip (a stream that answered) gives silence in this stub, where Unity
			// would play the streamed sound.
			if (endless || frame >= samples || samples == 0) return 0f;
			return data[frame * channels + Math.Min(channel, channels - 1)];
		}
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public bool loop;
		public AudioRolloffMode rolloffMode;
		public float dopplerLevel = 1f;
		public float minDistance = 1f;
		public float maxDistance = 500f;
		internal double position;
		internal bool paused;
		internal readonly List<KeyValuePair<AudioClip, float>> oneShots = new List<KeyValuePair<AudioClip, float>>();

		public bool isPlaying { get; private set; }
		public float time { get { return clip == null ? 0f : (float)(position / clip.frequency); } }

		internal override void ResetCopy() { isPlaying = paused = false; position = 0; }

		public void Play()
		{
			if (clip == null) return;
			if (!paused) position = 0;
			paused = false;
			isPlaying = true;
		}

		public void Stop() { isPlaying = paused = false; position = 0; oneShots.Clear(); }

		public void Pause()
		{
			if (isPlaying) paused = true;
			isPlaying = false;
		}

		public void PlayOneShot(AudioClip clip, float volumeScale) { if (clip != null) oneShots.Add(new KeyValuePair<AudioClip, float>(clip, volumeScale)); }

		/// <summary>Adds this frame's samples into the mix and moves on; false when the clip ended.</summary>
		internal void MixInto(float[] mix, int frames, int rate)
		{
			// One-shots are dropped here without being mixed, so PlayOneShot is never heard in
			// this stub; Unity plays the clip over the source's own.
			oneShots.Clear();
			if (!isPlaying || clip == null) return;
			double step = pitch * clip.frequency / (double)rate;
			for (int i = 0; i < frames; i++)
			{
				int frame = (int)position;
				mix[i * 2] += clip.Sample(frame, 0) * volume;
				mix[i * 2 + 1] += clip.Sample(frame, 1) * volume;
				position += step;
				if (position >= clip.samples && !clip.endless)
				{
					if (loop && clip.samples > 0) position %= clip.samples;
					else { Stop(); return; }
				}
			}
		}
	}

	public static class AudioSettings
	{
		public static int outputSampleRate = 44100;

		/// <summary>
		/// These are fixed values in this stub; Unity reports the sizes that its audio settings
		/// give.
		/// </summary>
		public static void GetDSPBufferSize(out int bufferLength, out int numBuffers)
		{
			bufferLength = 1024;
			numBuffers = 4;
		}
	}

	internal static class AudioMixer
	{
		static double pending;

		internal static void Mix(float dt)
		{
			pending += dt * AudioSettings.outputSampleRate;
			int frames = (int)pending;
			pending -= frames;
			var mix = new float[frames * 2];
			foreach (AudioSource s in Host.Sources())
				if (s.enabled && s.gameObject.activeInHierarchy) s.MixInto(mix, frames, AudioSettings.outputSampleRate);
			Microphone.Record(frames);
			if (frames == 0) return;
			// Filters are called here on the main thread once a frame, with the whole frame's mix;
			// Unity calls them on the audio thread, one DSP buffer at a time.
			foreach (MonoBehaviour mb in Host.WithMethod("OnAudioFilterRead"))
				Host.Call(mb, "OnAudioFilterRead", new object[] { mix, 2 });
		}
	}

	/// <summary>One stand-in device; its clip holds what the host feeds it, silence by default.</summary>
	public static class Microphone
	{
		static AudioClip recording;
		static int position;
		static readonly Queue<float> fed = new Queue<float>();

		public static string[] devices { get { return new[] { "Stand-in microphone" }; } }

		/// <summary>
		/// The device name is ignored, and a looping recording stops at the clip's end here, while
		/// Unity wraps it round to the start.
		/// </summary>
		public static AudioClip Start(string deviceName, bool loop, int lengthSec, int frequency)
		{
			recording = AudioClip.Create("Microphone", lengthSec * frequency, 1, frequency, false, false);
			position = 0;
			return recording;
		}

		public static void End(string deviceName) { recording = null; }

		public static bool IsRecording(string deviceName) { return recording != null; }

		internal static void Feed(float[] samples) { foreach (float s in samples) fed.Enqueue(s); }

		internal static void Record(int outputFrames)
		{
			if (recording == null) return;
			int frames = (int)(outputFrames * (long)recording.frequency / AudioSettings.outputSampleRate);
			for (int i = 0; i < frames && position < recording.samples; i++, position++)
				recording.data[position] = fed.Count > 0 ? fed.Dequeue() : 0f;
		}

		internal static void Reset() { recording = null; position = 0; fed.Clear(); }
	}

	/// <summary>file:// reads the file; http(s):// makes the real request (up to its headers) and sets error when it fails.</summary>
	public class WWW : IDisposable
	{
		static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(5) };
		readonly HttpResponseMessage response;
		AudioClip clip;

		public string url { get; private set; }
		public string error { get; private set; }
		public bool isDone { get; private set; }
		public byte[] bytes { get; private set; }

		public WWW(string url)
		{
			this.url = url;
			try
			{
				if (url.StartsWith("file://")) bytes = File.ReadAllBytes(url.Substring("file://".Length));
				else
				{
					// This blocks until the headers arrive and never reads the body, so bytes
					// stays null for http(s); Unity's WWW downloads the body in the background.
					response = http.GetAsync(url, HttpCompletionOption.ResponseHeadersRead).GetAwaiter().GetResult();
					if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			}
			catch (Exception e) { error = e.Message; }
			isDone = true;
		}

		public AudioClip audioClip { get { return GetAudioClip(true); } }
		public AudioClip GetAudioClip(bool threeD) { return GetAudioClip(threeD, false); }
		public AudioClip GetAudioClip(bool threeD, bool stream) { return GetAudioClip(threeD, stream, AudioType.UNKNOWN); }

		/// <summary>A .wav becomes its clip; a stream that answered plays until stopped.</summary>
		public AudioClip GetAudioClip(bool threeD, bool stream, AudioType audioType)
		{
			if (clip != null) return clip;
			if (bytes != null) clip = AudioClip.FromWav(bytes);
			else
			{
				clip = AudioClip.Create("stream", AudioSettings.outputSampleRate, 2, AudioSettings.outputSampleRate, threeD, true);
				clip.endless = error == null;
				clip.ready = () => error == null;
			}
			clip.name = Path.GetFileNameWithoutExtension(url);
			return clip;
		}

		public void Dispose() { response?.Dispose(); }
	}
}
