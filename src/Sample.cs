/*
 * Holds a sample's title, category and duration in seconds. A Sample is built either from plain
 * values or from a dictionary read back from the JSON that GuardarSamples stores. Besides the
 * accessors, it formats the duration as text and maps category names to the enum.
 */
using UnityEngine;

public class Sample : MonoBehaviour {
	private string titulo;
	private CategoriaSample categoria;
	private float duracion;

	public enum CategoriaSample {
		NONE,
		BASS,
		DRUMS,
		LOOPS,
		SYNTHS,
		TRACKS
	}

	public Sample (string titulo,
	              CategoriaSample categoria,
	              float duracion) {
		this.titulo = titulo;
		this.categoria = categoria;
		this.duracion = duracion;
	}

	/// <summary>
	/// Expects the keys "titulo", "duracion" and "categoria". A whole-number duracion such as 3
	/// arrives as long and passes through int, while one such as 2.5 arrives as double.
	/// </summary>
	public Sample(System.Collections.Generic.Dictionary<string, object> dict) {
		this.titulo = (string)dict ["titulo"];
		// samsung galaxy 3 lee como floats
		if (dict ["duracion"].GetType () == typeof(long)) {
			this.duracion = (int) (long)dict ["duracion"];
		} else {
			this.duracion = (float)(double)dict ["duracion"];
		}
        
		string strCategoria = (string)dict ["categoria"];
		this.categoria = getCategoriaDesdeString (strCategoria);
	}

	/// <summary>
	/// Copies all three fields from another Sample.
	/// </summary>
	public void inicializar(Sample sample) {
		titulo = sample.Titulo;
		categoria = sample.Categoria;
		duracion = sample.DuracionEnSegundos;
	}

	public string Titulo {
		set {
			titulo = value;
		}
		get {
			return titulo;
		}
	}

	public CategoriaSample Categoria {
		set {
			this.categoria = value;
		}
		get {
			return categoria;
		}
	}

	public float DuracionEnSegundos {
		set {
			this.duracion = value;
		}
		get {
			return duracion;
		}
	}

	public override string ToString () {
		return string.Format ("[Sample: Titulo={0}, Categoria={1}, DuracionEnSegundos={2}, DuracionFormateada={3}]", Titulo, Categoria, DuracionEnSegundos, duracionFormateada());
	}

	/// <summary>
	/// Builds minutes, seconds and milliseconds, each padded to at least two digits. For 75.25 this
	/// gives minutes 1, seconds 15 and milliseconds 75250 - 75000 = 250, so the result is
	/// "01:15:250". The variables named hour, minute and second hold the minutes, seconds and
	/// milliseconds text.
	/// </summary>
	public string duracionFormateada() {
		int tempHours = (int)(duracion / 3600);
		int tempMinutes =(int) ((duracion - tempHours * 3600) / 60);
		int tempSeconds = (int)duracion - (tempHours * 3600 + tempMinutes * 60);
		int tempMilliseconds = (int)(duracion * 1000) - ((int)duracion * 1000);
		
		string hour = "0";
		string minute = "0";
		string second = "0";
		
		if(tempMinutes < 10){
			hour += tempMinutes;
		}
		else {
			hour = "" + tempMinutes;
		}
		
		if(tempSeconds < 10){
			minute += tempSeconds;
		}
		else {
			minute = "" + tempSeconds;
		}
		
		if (tempMilliseconds < 10) {
			second += tempMilliseconds;
		}
		else {
			second = "" + tempMilliseconds;
		}
		
		return hour + ":" + minute + ":" + second;
	}

	public static CategoriaSample getCategoriaDesdeString(string catString) {
		// Matching is exact and case-sensitive, and any other string, including "NONE", returns
		// BASS.
		CategoriaSample res = CategoriaSample.BASS;
		switch (catString) {
		case "BASS":
			res = CategoriaSample.BASS;
			break;
		case "DRUMS":
			res = CategoriaSample.DRUMS;
			break;
		case "LOOPS":
			res = CategoriaSample.LOOPS;
			break;
		case "SYNTHS":
			res = CategoriaSample.SYNTHS;
			break;
		case "TRACKS":
			res = CategoriaSample.TRACKS;
			break;
		}
		return res;
	}
}
