/*
 * When the button is released, this shows loading and stops the menu music if it is playing. It
 * then stores this button's song as the selection and loads the single-player or multiplayer game
 * scene.
 */
using UnityEngine;

public class BotonDificultadCancion : MonoBehaviour {

    public Cancion cancion;
	
    void OnPress(bool isPressed)
    {
        // OnPress receives false on release, so the action runs on release and only while the
        // component is enabled.
        if (enabled && !isPressed)
        {
            Juego.showLoading();
            GameObject sonidoMenu = GameObject.Find("SonidoMenu");
            if (sonidoMenu != null)
                if (sonidoMenu.audio.isPlaying) {
                    sonidoMenu.audio.Stop();
                }
            Juego.cancionSeleccionada = cancion;
            if (!Juego.isMultiplayer2) { 
                Application.LoadLevel("Hero"); 
            }
            else { 
                Application.LoadLevel("HeroMultiplayer"); 
            }
            
        }
    }
}
