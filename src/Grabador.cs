/*
 * Records the game's mixed audio output to a 16-bit stereo PCM WAV file in the persistent data
 * folder, then reloads it as a clip and passes it on for saving. activar toggles recording. Its
 * first call opens the file with a blank header, OnAudioFilterRead then streams each buffer
 * through ConvertAndWrite while recOutput is set, and its second call fills in the header and
 * closes the file. crearClipGrabado later finds that file, and loadFile loads it, saves it through
 * SavWav under the given name and notifies MPC and GuardarSamples.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System;
using System.Text;

public class Grabador : Singletone<Grabador> {
	/// <summary>
	/// Awake prefixes this with Application.persistentDataPath, and crearClipGrabado matches files
	/// against that full path.
	/// </summary>
	public string fileName = "/mezcla.wav";
	public bool recOutput;

	private int outputRate = 44100;
	private int headerSize = 44; //default for uncompressed wav
	private FileStream fileStream;

    public float gain = 1.0f;
    public bool checkSaturation = true;

	private int bufferSize;
	private int numSamples;
	private int numChannels;

	private AudioClip grabacion;

	void Awake() {
		Singletone<Grabador>.instance.fileName = Application.persistentDataPath +  Singletone<Grabador>.instance.fileName;
		// The header's sample rate and byte rate come from this value, so it must match the rate
		// at which OnAudioFilterRead delivers data.
		outputRate = AudioSettings.outputSampleRate;
	}

	void Start() {
		AudioSettings.GetDSPBufferSize (out this.bufferSize, out this.numChannels);
	}

	void OnAudioFilterRead(float[] data, int channels) {
		// data holds the interleaved samples of all channels, and nothing is written unless
		// activar has opened the stream.
		if (recOutput) { 
			ConvertAndWrite(data, channels); //audio data is interlaced
		}
	}

	public void activar() {
		print ("rec");
		// recOutput is set only after StartWriting has created the stream. It is cleared before
		// WriteHeader seeks back and closes the stream, so the filter never writes to a stream
		// that is missing or closed.
		if (!recOutput) {
			StartWriting(fileName);
			recOutput = true;
		}
		else {
			recOutput = false;
			WriteHeader();
			print("rec stop");
		}
	}

	public void reproducirGrabacion() {
		Singletone<Grabador>.instance.audio.loop = true;
		Singletone<Grabador>.instance.audio.volume = Juego.volumen;
		Singletone<Grabador>.instance.audio.Play ();
	}

	public void detenerReproduccionGrabacion() {
		Singletone<Grabador>.instance.audio.Stop ();
	}

	// **************** METODOS DE GRABACION
	void StartWriting(string name) {
		// FileMode.Create truncates any earlier recording with the same name. The zero bytes
		// reserve room for the header that WriteHeader fills in once the data length is known.
		fileStream = new FileStream(name, FileMode.Create);
		byte emptyByte = new byte();

		Debug.Log("header: " + headerSize + ", Name: " + name);
		for(int i = 0; i < headerSize; i++) //preparing the header
		{
			fileStream.WriteByte(emptyByte);
		}
	}

	void ConvertAndWrite(float[] dataSource, int numChannels) { //audio data is interlaced
		// The buffer is scaled and clamped in place, so these changes also reach the audio the
		// filter passes on, not only the file.
		for (int i = 0; i < dataSource.Length; ++i) {
			dataSource[i] = dataSource[i] * gain;
		}

		if (checkSaturation) {
			// Only the positive peak is checked here, while the clamp below limits both ends to
			// the range -1 to 1.
			if (Mathf.Max(dataSource) > 1.0f) {
				Debug.LogError("Saturated! Add a gain filter / compressor or turn down your audiosources' volume");
			}
		}
		
		for(int i = 0; i < dataSource.Length; i++) {
			dataSource[i] = Mathf.Clamp(dataSource[i], -1.0f, 1.0f);
		}
		
		//converting in 16 bit wav PCM format
		Int16[] intData = new Int16[dataSource.Length];
		Byte[] bytesData = new Byte[dataSource.Length * 2];

		// Each sample becomes a truncated short written as two bytes. For example, 0.5 * 32767 =
		// 16383.5 becomes 16383, 1.0 maps to 32767 and -1.0 maps to -32767.
		int rescaleFactor = 32767; //to convert float to Int16
		for (int i = 0; i < dataSource.Length; i++) {
			intData[i] = (short) (dataSource[i] * rescaleFactor);
			
			Byte[] byteArr = new Byte[2];
			byteArr = BitConverter.GetBytes(intData[i]);
			byteArr.CopyTo(bytesData, i * 2);
		}
		
		fileStream.Write(bytesData, 0, bytesData.Length );
	}

	void WriteHeader() {
		//setup information
		fileStream.Seek(0, SeekOrigin.Begin);
				
		Byte[] riff = System.Text.Encoding.UTF8.GetBytes("RIFF");
		fileStream.Write(riff, 0, 4);
		
		// BitConverter.GetBytes of a long gives eight bytes, and only the first four are written.
		Byte[] chunkSize = BitConverter.GetBytes(fileStream.Length - 8);
		fileStream.Write(chunkSize, 0, 4);
		
		Byte[] wave  = System.Text.Encoding.UTF8.GetBytes("WAVE");
		fileStream.Write(wave, 0, 4);
		
		Byte[] fmt  = System.Text.Encoding.UTF8.GetBytes("fmt ");
		fileStream.Write(fmt, 0, 4);
		
		Byte[] subChunk1 = BitConverter.GetBytes(16);
		fileStream.Write(subChunk1, 0, 4);
		
		UInt16 two = 2;
		UInt16 one = 1;
		
		Byte[] audioFormat = BitConverter.GetBytes(one);
		fileStream.Write(audioFormat, 0, 2);
		
		// The format is written as 2 channels of 16 bits, so a frame is 4 bytes and the byte rate
		// is outputRate * 4, for example 44100 * 4 = 176400.
		Byte[] numChannels = BitConverter.GetBytes(two);
		fileStream.Write(numChannels, 0, 2);
		
		Byte[] sampleRate = BitConverter.GetBytes(outputRate);
		fileStream.Write(sampleRate, 0, 4);
		
		Byte[] byteRate = BitConverter.GetBytes(outputRate * 4);
		fileStream.Write(byteRate, 0, 4);
		
		UInt16 four = 4;
		Byte[] blockAlign = BitConverter.GetBytes(four);
		fileStream.Write(blockAlign, 0, 2);
		
		UInt16 bps = 16;
		Byte[] bitsPerSample = BitConverter.GetBytes(bps);
		fileStream.Write(bitsPerSample, 0, 2);
		
		Byte[] datastring  = System.Text.Encoding.UTF8.GetBytes("data");
		fileStream.Write(datastring, 0, 4);
		
		Byte[] subChunk2 = BitConverter.GetBytes(fileStream.Length - headerSize );
		fileStream.Write(subChunk2, 0, 4);
		
		// Closing here ends the recording, so a new one needs another activar call to reopen the
		// stream.
		fileStream.Close();
	}



	public void crearClipGrabado(string nombre) {
		// Nothing is loaded if no file in the folder has exactly the full path held in fileName.
		DirectoryInfo dir = new DirectoryInfo (Application.persistentDataPath);
		FileInfo[] info = dir.GetFiles();

		foreach (FileInfo f in info) {
			if (f.FullName == Singletone<Grabador>.instance.fileName) {
				Debug.Log("Start loading " + f.FullName);
				StartCoroutine(loadFile(f.FullName, nombre)); 				
				break;
			}
		}
	}

	private bool filtrarTipoArchivo(string filename) {
		if (filename.IndexOf ("wav") > -1) {
			return true;
		}
		return false;
	}

	private IEnumerator loadFile(string path, string nombre) {
		
		WWW www = new WWW ("file://" + path);
		AudioClip myAudioClip = www.audioClip;
		
		// Yielding the WWW waits for the load before checking again whether the clip is ready.
		while (!myAudioClip.isReadyToPlay) {
			yield return www;
		}
		
		AudioClip clip = www.GetAudioClip(false);

		// quitar directorio 
		string[] parts = path.Split (new Char[]{'\\', '/'});
		clip.name = parts [parts.Length - 1];

		Singletone<Grabador>.instance.grabacion = clip;

		Debug.Log ("clip grabado: " + Singletone<Grabador>.instance.grabacion + ", " + Singletone<Grabador>.instance.grabacion.samples);

		// After saving, MPC is told the save has finished, and GuardarSamples rebuilds the stored
		// sample list by scanning the same folder.
		SavWav.Save (nombre, Singletone<Grabador>.instance.grabacion);

		Singletone <MPC>.instance.finGuardadoGrabacion ();
		Debug.Log ("guardando samples en Playerprefs");
		Singletone<GuardarSamples>.instance.guardarTodosLosSamples ();
	}

	void OnGUI() {
	}
}
