/*
 * Each frame, copies Juego's static score, failed-note, combo and perfect counters into whichever
 * of its labels are assigned.
 */
using UnityEngine;

public class Jugador : MonoBehaviour {
	public UILabel lblPuntuacion;
	public GUIText gtNotasFalladas, gtCombos, gtPerfects;
	
	void Update () {
		if (lblPuntuacion) {
			lblPuntuacion.text = Juego.puntuacion.ToString ();
		}
		if (gtNotasFalladas) {
			gtNotasFalladas.text = Juego.notasFalladas.ToString ();
		}
		if (gtCombos) {
			gtCombos.text = Juego.combos.ToString ();
		}
		if (gtPerfects) {
			gtPerfects.text = Juego.perfects.ToString ();
		}
	}
}
