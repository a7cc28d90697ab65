/*
 * Reads a song text file from Resources/Canciones and turns its note events into four arrays of
 * NotaMidi, one per lane. Each line holds '.'-separated fields: time, note, lane letter and state,
 * where state 1 starts a note and any other value ends it. The letters C, E, D and F map to lanes
 * 1 to 4. The constructor must run three steps in order: split the text into lines, count end
 * events to size the arrays, then parse the lines to fill them.
 */
using UnityEngine;

public class MidiToText {
	string cancion;
	NotaMidi[] notasCarril1;
	NotaMidi[] notasCarril2;
	NotaMidi[] notasCarril3;
	NotaMidi[] notasCarril4;
	/// <summary>
	/// These counters are first used as totals by instancerNotas and then as the next free index by
	/// parseTXT.
	/// </summary>
	int contNotasCarril1;
	int contNotasCarril2;
	int contNotasCarril3;
	int contNotasCarril4;
	char[] separador = new char[] { '.' };
	string[] lineasTXT;

	public MidiToText(string c) {
		cancion = c;
		getLineasTXT ();
		instancerNotas ();
		parseTXT ();
	}

	public NotaMidi[] NotasCarril1 {
		get {
			return notasCarril1;
		}
	}

	public NotaMidi[] NotasCarril2 {
		get {
			return notasCarril2;
		}
	}	

	public NotaMidi[] NotasCarril3 {
		get {
			return notasCarril3;
		}
	}	

	public NotaMidi[] NotasCarril4 {
		get {
			return notasCarril4;
		}
	}	

	private void getLineasTXT() {
		if (cancion != null) {
			TextAsset txtFile = Resources.Load("Canciones/" + cancion) as TextAsset ;
			string txtLines = txtFile.text;
			// Splits on newline only, and blank lines are skipped later.
			lineasTXT = txtLines.Split (new [] { "\n" [0] });
		} else {
			// lineasTXT stays null on this path.
			Debug.LogError("Indique el fichero de la cancion midi");
		}
	}

	public void parseTXT () {
		// This reset is required because instancerNotas leaves each counter at its lane's total,
		// which would index past the end of the arrays.
		contNotasCarril1 = 0;
		contNotasCarril2 = 0;
		contNotasCarril3 = 0;
		contNotasCarril4 = 0;

		NotaMidi notaMidiCarril1 = null;
		NotaMidi notaMidiCarril2 = null;
		NotaMidi notaMidiCarril3 = null;
		NotaMidi notaMidiCarril4 = null;

		foreach (string linea in lineasTXT) {
			if (linea != null && linea != string.Empty) {
				string[] campos = linea.Split (separador);

				int ini; 
				// TryParse leaves 0 when the field is not a number, so such a line counts as an
				// end event.
				int.TryParse (campos [3], out ini);
				bool esEventoInicioNota = ini == 1 ? true : false;

				switch (campos [2].ToString ()) {
					case "C":
						if (esEventoInicioNota) {
							int tiempo;
							int.TryParse (campos [0], out tiempo);

							int nota;
							int.TryParse (campos [1], out nota);

							int estado;
							int.TryParse (campos [3], out estado);

							// A start line such as "480.60.C.1" opens a pending note on lane 1 at
							// time 480 with note 60. The note is stored only when an end line
							// arrives.
							notaMidiCarril1 = new NotaMidi (tiempo, nota, estado);						
						
						} else {
							// An end line such as "960.60.C.0" sets TiempoFin to 960 on the note
							// last opened on this lane and stores it. Its note field is not read.
							int tiempo;
							int.TryParse (campos [0], out tiempo);
							notaMidiCarril1.TiempoFin = tiempo;

							// guardar la nota 
							notasCarril1 [contNotasCarril1] = notaMidiCarril1;

							contNotasCarril1++;
						}
						break;
					case "E":
						if (esEventoInicioNota) {
							int tiempo;
							int.TryParse (campos [0], out tiempo);

							int nota;
							int.TryParse (campos [1], out nota);

							int estado;
							int.TryParse (campos [3], out estado);

							notaMidiCarril2 = new NotaMidi (tiempo, nota, estado);						
						
						} else {
							int tiempo;
							int.TryParse (campos [0], out tiempo);
							notaMidiCarril2.TiempoFin = tiempo;
							
							// guardar la nota 
							notasCarril2 [contNotasCarril2] = notaMidiCarril2;

							contNotasCarril2++;
						}
						break;
					case "D":
						if (esEventoInicioNota) {
							int tiempo;
							int.TryParse (campos [0], out tiempo);

							int nota;
							int.TryParse (campos [1], out nota);

							int estado;
							int.TryParse (campos [3], out estado);

							notaMidiCarril3 = new NotaMidi (tiempo, nota, estado);						
					
						} else {
							int tiempo;
							int.TryParse (campos [0], out tiempo);
							notaMidiCarril3.TiempoFin = tiempo;
							
							// guardar la nota 
							notasCarril3 [contNotasCarril3] = notaMidiCarril3;
							
							contNotasCarril3++;
						}
						break;
					case "F":
						if (esEventoInicioNota) {
							int tiempo;
							int.TryParse (campos [0], out tiempo);

							int nota;
							int.TryParse (campos [1], out nota);

							int estado;
							int.TryParse (campos [3], out estado);

							notaMidiCarril4 = new NotaMidi (tiempo, nota, estado);						
						
						} else {
							int tiempo;
							int.TryParse (campos [0], out tiempo);
							notaMidiCarril4.TiempoFin = tiempo;
							
							// guardar la nota 
							notasCarril4 [contNotasCarril4] = notaMidiCarril4;
							
							contNotasCarril4++;
						}
						break;
				}                
			}
		}     
	}

    
	private void instancerNotas() {
		contNotasCarril1 = 0;
		contNotasCarril2 = 0;
		contNotasCarril3 = 0;
		contNotasCarril4 = 0;
        
		foreach (string linea in lineasTXT) {
			if (linea != null && linea != string.Empty) {
				string[] campos = linea.Split (separador);
				int ini; 
				int.TryParse (campos [3], out ini);
				bool esEventoInicioNota = ini == 1 ? true : false;

				switch (campos [2]) {
					case "C":
						if (!esEventoInicioNota) {
							// Only end events are counted, because each one stores exactly one
							// note in parseTXT.
							contNotasCarril1++;
						}
						break;
					case "E":
						if (!esEventoInicioNota) {
							contNotasCarril2++;
						}
						break;
					case "D":
						if (!esEventoInicioNota) {
							contNotasCarril3++;
						}
						break;
					case "F":
						if (!esEventoInicioNota) {
							contNotasCarril4++;
						}
						break;
				}
			}
		}
		
		// A lane with no end events gets an empty array.
		notasCarril1 = new NotaMidi[contNotasCarril1];
		notasCarril2 = new NotaMidi[contNotasCarril2];
		notasCarril3 = new NotaMidi[contNotasCarril3];
		notasCarril4 = new NotaMidi[contNotasCarril4];
	}
}
