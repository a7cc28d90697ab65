/*
 * Resets the shared game state when the main menu loads: multiplayer flags, turn and both scores
 * in Awake, then the player number in Start. It also restarts the menu music if it stopped.
 */
using UnityEngine;

public class MenuPpal : MonoBehaviour {
    private UIRoot myRoot;
	public UIPanel PopupLostConnection; 


	void Awake(){
		Juego.isMultiplayer = false;
		Juego.isMultiplayer2 = false;

		Juego.turn = 0;
		Juego.scorePlayer1 = 0;
		Juego.scorePlayer2 = 0;
	}


	void Start () {

		GameObject sonidoMenu = GameObject.Find("SonidoMenu");

		if(sonidoMenu != null) {
			if(!sonidoMenu.audio.isPlaying){
				sonidoMenu.audio.Play();
			}
		}


		Juego.numPlayer = 0;

		// The lost-connection popup is shown once, and the flag is set so it stays hidden until
		// something clears `iLeaveRoom` again.
		if (!Juego.iLeaveRoom) {
			PopupLostConnection.gameObject.SetActive (true);
			Juego.iLeaveRoom = true;
		}
	}
}
