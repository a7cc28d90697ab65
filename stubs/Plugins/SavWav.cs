// Stand-in for the SavWav script: saves an AudioClip as a 16-bit PCM .wav file.
using System;
using System.IO;
using UnityEngine;

public static class SavWav
{
	const int HEADER_SIZE = 44;

	/// <summary>Writes the clip as filename (".wav" added when missing) in Application.persistentDataPath.</summary>
	public static bool Save(string filename, AudioClip clip)
	{
		if (!filename.ToLowerInvariant().EndsWith(".wav"))
			filename += ".wav";
		string path = Path.Combine(Application.persistentDataPath, filename);
		Directory.CreateDirectory(Path.GetDirectoryName(path));

		float[] samples = new float[clip.samples * clip.channels];
		clip.GetData(samples, 0);

		int dataSize = samples.Length * 2;
		using (BinaryWriter w = new BinaryWriter(File.Create(path)))
		{
			w.Write(new char[] { 'R', 'I', 'F', 'F' });
			w.Write(HEADER_SIZE - 8 + dataSize);
			w.Write(new char[] { 'W', 'A', 'V', 'E' });
			w.Write(new char[] { 'f', 'm', 't', ' ' });
			w.Write(16);                                   // fmt chunk size
			w.Write((short)1);                             // PCM
			w.Write((short)clip.channels);
			w.Write(clip.frequency);
			w.Write(clip.frequency * clip.channels * 2);   // byte rate
			w.Write((short)(clip.channels * 2));           // block align
			w.Write((short)16);                            // bits per sample
			w.Write(new char[] { 'd', 'a', 't', 'a' });
			w.Write(dataSize);
			foreach (float s in samples)
				w.Write((short)(Math.Clamp(s, -1f, 1f) * 32767));
		}
		return true;
	}
}
