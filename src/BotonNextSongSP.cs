/*
 * On release, finds the selected song's index in the Pro list or the Amateur list, chosen by
 * whether the song's name contains "Pro". It then moves to the next entry and reloads the current
 * scene with that song.
 */
using UnityEngine;

public class BotonNextSongSP : MonoBehaviour {

    private ListaCancionesMP songsList;
    private Cancion cancion;
    private int index;
	// Use this for initialization
	void Start () {
        songsList = GameObject.Find("_ListaCanciones").GetComponent<ListaCancionesMP>();
        cancion = Juego.cancionSeleccionada;
        index = 0;
	}
	
	void OnPress(bool isPressed) {
        if (enabled && !isPressed) {
            index = 0;
            cancion = Juego.cancionSeleccionada;
            if (cancion.name.Contains("Pro"))
            {
                for (int i = 0; i < songsList.cPro.Length; i++)
                {
                    if (songsList.cPro[i] == cancion) { index = i; break; }
                }
            }
            else {
                for (int i = 0; i < songsList.cAmateur.Length; i++)
                {
                    if (songsList.cAmateur[i] == cancion) { index = i; break; }
                }
            }
            // For example, with four songs, index 1 becomes 2 and cPro[2] is loaded. Index 3 wraps
            // to 0, the check below then skips the change, and nothing happens. A song missing
            // from the list leaves index 0, which becomes 1.
            index = (index < ((cancion.name.Contains("Pro") ? songsList.cPro.Length : songsList.cAmateur.Length) - 1)) ? index + 1 : 0;
            if (index > 0)
            {
                Juego.cancionSeleccionada = (cancion.name.Contains("Pro")) ? songsList.cPro[index] : songsList.cAmateur[index];
                Application.LoadLevel(Application.loadedLevel);
            }
        }
    }
}
