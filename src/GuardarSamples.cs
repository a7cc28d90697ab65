/*
 * Builds the list of available samples and stores it as JSON in PlayerPrefs under the key
 * "samples". guardarTodosLosSamples clears the list and starts with the player's own .wav tracks
 * in the persistent data folder, leaving out the mix recording. It counts those tracks, loads each
 * in its own coroutine and waits until that many samples are in the list. Only then does
 * guardarRestoSamples add the built-in clips from the Resources sample folders and serialize
 * everything, so the whole save finishes asynchronously.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MiniJSON;
using System.IO;

public class GuardarSamples : Singletone<GuardarSamples> {
	private List<Sample> samples = new List<Sample>();
	private const string claveSamplePP = "samples";
	/// <summary>
	/// Must match the path Grabador records to, so that the mix is left out of the player's own
	/// tracks.
	/// </summary>
	string nombreGrabacionPropia = Application.persistentDataPath + "/mezcla.wav";

	public void guardarTodosLosSamples() {
		samples.Clear ();
		// For TRACKS this only starts a coroutine, and the other categories and the save follow
		// when that coroutine finishes.
		addSamples (Sample.CategoriaSample.TRACKS);
	}

	private void guardarRestoSamples() {
		Debug.Log ("guardando resto de samples");
		addSamples(Sample.CategoriaSample.BASS);
		addSamples(Sample.CategoriaSample.DRUMS);
		addSamples(Sample.CategoriaSample.LOOPS);
		addSamples(Sample.CategoriaSample.SYNTHS);

		string jsonSamples = parsearSamples ();
		guardarSamples (jsonSamples);
	}

	private void addSamples(Sample.CategoriaSample categoria) {
		Object[] clips = null;
		switch (categoria) {
		case Sample.CategoriaSample.BASS:
			clips = Resources.LoadAll ("Samples/Bass");
			break;
		case Sample.CategoriaSample.DRUMS:
			clips = Resources.LoadAll ("Samples/Drums");
			break;
		case Sample.CategoriaSample.LOOPS:
			clips = Resources.LoadAll ("Samples/Loops");
			break;
		case Sample.CategoriaSample.SYNTHS:
			clips = Resources.LoadAll ("Samples/Synths");
			break;
		}

		// clips stays null for TRACKS, so that category must not reach the loop.
		if (categoria != Sample.CategoriaSample.TRACKS) {
			for (int i = 0; i < clips.Length; i++) {
				AudioClip ac = (AudioClip)clips [i];
				samples.Add (new Sample (ac.name, categoria, ac.length));
			}
		} else {
			// buscar mis tracks propios
			int numArchivosTracksPropios = numArchivosTracksPropiosDelJugador();
			StartCoroutine(buscarArchivosTracksPropiosDelJuegador(numArchivosTracksPropios));
		}
	}

	private int numArchivosTracksPropiosDelJugador() {
		int numArchivosPropios = 0;
		DirectoryInfo dir = new DirectoryInfo (Application.persistentDataPath);
		FileInfo[] info = dir.GetFiles();
		foreach (FileInfo f in info) {
			// buscar archivos que no sean el mezclado
			if (f.FullName != nombreGrabacionPropia 
			    && filtrarTipoArchivo(f.FullName)) {
				numArchivosPropios++;
			}
		}
		return numArchivosPropios;
	}

   
	private IEnumerator buscarArchivosTracksPropiosDelJuegador(int numArchivosPropios) {
		DirectoryInfo info = new DirectoryInfo (Application.persistentDataPath);
		FileInfo[] files = info.GetFiles();

		foreach (FileInfo f in files) {
			// buscar archivos que no sean el mezclado
			if (f.FullName != nombreGrabacionPropia 
			    && filtrarTipoArchivo(f.FullName)) {
				Debug.Log("nombre fichero: " + f.FullName);
				StartCoroutine(cargarArchivoSamplePropioDelJugador(f.FullName, f.Name));
			}
		}

		// The wait relies on the list having been cleared and on only the track loads adding to it
		// so far. With no own files the count is 0 and the save continues at once. Counting and
		// loading use the same filter, so the two numbers match.
		while (samples.Count != numArchivosPropios) {
			yield return null;
		}

		guardarRestoSamples ();
	}

	private bool filtrarTipoArchivo(string filename) {
		// Matches the extension only: the folder or another part of the name may hold "wav".
		if (filename.EndsWith (".wav")) {
			return true;
		}
		return false;
	}
	
	private IEnumerator cargarArchivoSamplePropioDelJugador(string path, string nombreFichero) {
		WWW www = new WWW ("file://" + path);
		AudioClip myAudioClip = www.audioClip;
		
		while (!myAudioClip.isReadyToPlay) {
			yield return www;
		}
		
		AudioClip clip = www.GetAudioClip(false);
		
		clip.name = nombreFichero;
		
		samples.Add(new Sample(clip.name, Sample.CategoriaSample.TRACKS, clip.length));
	}

	private string parsearSamples() {
		string stringJson = string.Empty;
		int i = 0;
		foreach (Sample s in samples) {
			// InvariantCulture keeps a '.' decimal point, so a 2.5 s clip gives "duracion": 2.5
			// even on locales that write 2,5.
			float duracion = s.DuracionEnSegundos * 1.0f;
			stringJson = stringJson + "{ \"categoria\": \"" + s.Categoria + "\", \"titulo\": \""
			    + s.Titulo + "\", \"duracion\": " + duracion.ToString(System.Globalization.CultureInfo.InvariantCulture) + "}";

			// Commas go only between objects and never after the last one.
			if (i < samples.Count - 1) {
				stringJson = stringJson + ",";
			}
			i++;
		}
		return stringJson;
	}

	private void guardarSamples(string samplesJSON) {
		string json = "{\"samples\": [" + samplesJSON + "]}";
		// The text is parsed and serialized again through MiniJSON, so the stored string is
		// MiniJSON's output.
		var dict = Json.Deserialize(json) as Dictionary<string, object>;
		string jsonResultado = Json.Serialize(dict);
		PlayerPrefs.SetString(claveSamplePP, jsonResultado);
	}
}
