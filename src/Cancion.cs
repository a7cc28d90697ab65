/*
 * Holds one song's settings and four per-lane note arrays. On Start, cargar replaces the arrays
 * with the ones MidiToText parses from nombreFichero, which overrides any arrays set in the
 * inspector.
 */
using UnityEngine;

public class Cancion : MonoBehaviour {

	public string nombreFichero;
	// Notas por carril
	public NotaMidi[] notasCarril1;
	public NotaMidi[] notasCarril2;
	public NotaMidi[] notasCarril3;
	public NotaMidi[] notasCarril4;

	public AudioClip clip;

	public int bpm = 120;
	public float tiempoEspera = 7.111f;

	public string titulo;

	public string notaCarril1 = "C";
	public string notaCarril2 = "E";
	public string notaCarril3 = "D";
	public string notaCarril4 = "F";


	// Use this for initialization
	void Start () {
		cargar ();
	}

	public void cargar (){
		MidiToText mtt = new MidiToText(nombreFichero);
		notasCarril1 = mtt.NotasCarril1;
		notasCarril2 = mtt.NotasCarril2;
		notasCarril3 = mtt.NotasCarril3;
		notasCarril4 = mtt.NotasCarril4;
	}
}
