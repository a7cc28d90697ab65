/*
 * Runs one menu or in-game button whose action is chosen by `tipo` and fires on release. Actions
 * load scenes, swap menu panels, pause or leave single-player and Photon multiplayer games, or
 * toggle a streamed radio. For the radio, `StartListening` downloads from `url`, plays the clip on
 * the RadioAS source and schedules `ReloadStream` every 600 s. `StopListening` tears this down and
 * resumes the SonidoMenu music, and most scene changes call it first. `isRadioListening` is
 * flipped by each radio press and cleared from other objects through `ResetListening`.
 * `gameManager` is looked up only in `Start`, when `Juego.isMultiplayer2` is already set.
 */
using UnityEngine;
using System.Collections;

public class Botones : MonoBehaviour {
	public enum TipoBoton {
		PLAY_MENU_PPAL, OPCIONES, MULTIPLAYER_MPPAL, MULTIPLAYER_LOCAL, MULTIPLAYER_PHOTON, CREATE_SOUND, PLAY, MENU_PPAL, PAUSA, RETRY, RESUME,BACK_TO_MPC, IR_A_INSTRUCCIONES_MPC, SCORES, CREDITS,BACK
	}
	public AndroidBackButton backButtonHero;
	public GameObject Panel_MPpal;
	public GameObject Panel_Multiplayer;
	public GameObject Panel_Radio;
	public TipoBoton tipo;
	public string url = "http://stream.dubbase.fm:7004";

	/// <summary>
	/// Only assigned when `Juego.isMultiplayer2` was true at `Start`; the MENU_PPAL, PAUSA, RETRY
	/// and RESUME branches use it under that same flag.
	/// </summary>
	private GameMP_Manager gameManager;

	private AudioSource myAS;
	private AudioClip MyRadioClip;
	/// <summary>
	/// Decides whether the next CREATE_SOUND press starts or stops the radio; other objects reset
	/// it through ResetListening.
	/// </summary>
	private bool isRadioListening= false;
	/// <summary>
	/// Kept after the coroutine so StopListening can dispose the download in progress.
	/// </summary>
	private WWW www;
	/// <summary>
	/// Looked up once here because GameObject.Find does not return inactive objects, and BACK must
	/// later reactivate this button after closing the radio panel.
	/// </summary>
	private GameObject mainMenuBackButton;

	private void Start(){
		if (Juego.isMultiplayer2) {
			gameManager = GameObject.Find ("_Code").GetComponent<GameMP_Manager> ();
		}
		mainMenuBackButton = GameObject.Find("AndroidBackButton");
		GameObject radioAS = GameObject.Find("RadioAS");

		if (radioAS != null) {
			myAS = radioAS.GetComponent<AudioSource> ();

			if (myAS != null) {
				myAS.volume =  Juego.volumen;
				// No clip is left over from an earlier scene, so nothing plays until a stream is
				// assigned.
				myAS.clip = null;
			}

		}
	}

	private void OnPress (bool isPressed)
		{
		// Acts on release (OnPress(false)) and only while this component is enabled.
		if (enabled && !isPressed) {

						switch (tipo) {
						case TipoBoton.PLAY:
								StopListening ();

								Juego.showLoading ();
								Application.LoadLevel ("Hero");

								break;
						case TipoBoton.PLAY_MENU_PPAL:
			
								StopListening ();
								Juego.showLoading ();
								Application.LoadLevel ("SeleccionCancion");
								break;

						case TipoBoton.CREATE_SOUND:
			GameObject sonido = GameObject.Find("SonidoMenu");
						// The first press starts the radio and the next one stops it, because the
						// flag is flipped after either branch.
						if (!isRadioListening) {
				Debug.Log("Escuchando Radio");
							if (sonido != null) {
								sonido.audio.Stop();
							}

							Panel_Radio.SetActive(true);

			// Runs as a coroutine because StartListening has to wait for the stream to buffer.
			StartCoroutine(StartListening());
						}else{
							Debug.Log("Silenciando Radio");
							StopListening();
							if(sonido != null)
							{
								sonido.audio.Play();
							}
			}
			
			isRadioListening=!isRadioListening;
								break;
						case TipoBoton.OPCIONES:
			StopListening ();
								Juego.showLoading ();
								Application.LoadLevel ("Settings");
								break;

						case TipoBoton.MULTIPLAYER_MPPAL:
								StopListening ();
								Panel_MPpal.SetActive (false);
								Panel_Multiplayer.SetActive (true);
								break;

						case TipoBoton.MULTIPLAYER_LOCAL:
				StopListening ();
								Juego.isMultiplayer = true;
								Application.LoadLevel ("SeleccionCancion");
								break;

						case TipoBoton.MULTIPLAYER_PHOTON:
			StopListening ();
								Juego.isMultiplayer = false;
								Juego.isMultiplayer2 = true;
								Application.LoadLevel ("MenuMultiplayer");
								break;


						case TipoBoton.MENU_PPAL:
			

				StopListening();
				// Time.timeScale is global, so a frozen time scale would carry into the loaded
				// scene.
				if (Time.timeScale == 0) {
					Time.timeScale = 1;
				}

				Juego.showLoading();
			
				// In a Photon game, leaving is signalled by flipping `iHaveGone` on the manager
				// instead of loading the menu here.
				if(Juego.isMultiplayer2){
					gameManager.iHaveGone = !gameManager.iHaveGone;
					gameManager.isPauseMine = false;
				}else{
					Application.LoadLevel("MenuPrincipal");
				}
								break;
						case TipoBoton.PAUSA:
			
				if(Juego.isMultiplayer2){
					// Pause can only be toggled before the match has ended; `isPauseMine` records
					// that this player asked for it.
					if(!Reproductor.esFinalPartida){
						gameManager.isPaused = !gameManager.isPaused;
						gameManager.isPauseMine = true;
					}
				}else{
							GameObject.Find ("Juego").GetComponent<Juego> ().enPausa();
				}

								break;
						case TipoBoton.RETRY:
			
				if(Juego.isMultiplayer2){

					// The other players are told to retry first. The message queue is then stopped
					// before the current level reloads, so incoming network messages are held
					// during the load.
					gameManager.photonView.RPC("RetryingGame", PhotonTargets.Others, true);

					gameManager.isPauseMine = false;
					PhotonNetwork.isMessageQueueRunning = false;
					PhotonNetwork.LoadLevel(Application.loadedLevel);

				}else{
					Application.LoadLevel ("Hero");
				}
								break;
						case TipoBoton.RESUME:
								if (Juego.isMultiplayer2) {
									gameManager.isPaused = !gameManager.isPaused;
									gameManager.isPauseMine = false;
								} else {
									// The back button is turned on again when a single-player game
									// resumes.
									backButtonHero.gameObject.SetActive(true);
									GameObject.Find ("Juego").GetComponent<Juego> ().enRetomarJuego();
								}
								break;
						case TipoBoton.BACK_TO_MPC:
			
			GameObject sonidoRadio = GameObject.Find("SonidoMenu");
			if (sonidoRadio != null) {
				sonidoRadio.audio.Stop();
			}

			Application.LoadLevel ("MPC");
						
								break;
						case TipoBoton.IR_A_INSTRUCCIONES_MPC:
								Application.LoadLevel ("InstruccionesMPC");
								break;
						case TipoBoton.SCORES:
								StopListening ();
								Juego.showLoading ();
								Application.LoadLevel("ScoresGooglePlay");


								break;
			case TipoBoton.CREDITS:
				StopListening ();
				Juego.showLoading ();
				Application.LoadLevel ("Credits");
								break;
						case TipoBoton.BACK:
				// Closes whichever sub-panel is open, checking multiplayer first; if neither is
				// active the press does nothing.
				if(Panel_Multiplayer.activeSelf){
								Panel_MPpal.SetActive (true);
								Panel_Multiplayer.SetActive (false);
				}else if(Panel_Radio.activeSelf){

					GameObject boton_Radio = GameObject.Find("Button3Radio");
					if(boton_Radio!=null){
						// The messages go to the Botones on the radio button, because that
						// instance holds the stream and the toggle flag, not this one.
						boton_Radio.SendMessage("StopListening");
						boton_Radio.SendMessage("ResetListening");
					}
					Panel_Radio.SetActive(false);

					mainMenuBackButton.SetActive(true);
				}
								break;
						}

				}


		}

	private void PlayRadio(){
		myAS.Play();
	}

	IEnumerator StartListening()
	{
		GameObject sonido = GameObject.Find("SonidoMenu");
		if(sonido!=null){
			// Menu music is stopped so only the radio is heard.
			if(sonido.audio.isPlaying){
				sonido.audio.Stop();
			}
		}

		if (myAS == null) {
			Debug.Log("Radio - The AudioSource is NULL.");
			yield break;
		}
				
		// Any error shown by an earlier attempt is cleared before retrying.
		GameObject.Find ("ErrorPanel").SendMessage ("Hidden");

		Debug.Log ("Radio - getting the www from the stream directly.");
		
		Debug.Log ("Url: " + url);

		www = new WWW(url);
 	
		
		Debug.Log ("Radio - Waiting a little bit to download something.");
		// A fixed two-second wait lets the stream buffer; the coroutine does not wait for the
		// download to finish.
		yield return new WaitForSeconds(2.0f);

 

		if (!string.IsNullOrEmpty (www.error)) {
			Debug.Log ("Error: " + www.error);
			GameObject.Find ("ErrorPanel").SendMessage ("Show");
			// On an error the panel is shown and the coroutine ends without scheduling a reload.
			yield return 0;
			yield break;
		}
 
		Debug.Log ("Radio - Assigning the Stremed AudioClip to my local MyRadioClip.");
		// Requests a 2D streaming MPEG clip, so it can play while data keeps arriving.
		MyRadioClip =  www.GetAudioClip(false, true, AudioType.MPEG);
		    
		Debug.Log ("Radio - Trying to play my AudioSource.");
		if (MyRadioClip == null) {
			Debug.Log ("Radio - Update, MyRadioClip is null, so... bad news");
		} else {
				Debug.Log("Assigning clip to AS.clip.");
				MyRadioClip.name = "radio music";
				myAS.clip = MyRadioClip;
				
				Debug.Log ("Radio Playing.");
				myAS.Play();
		}
 


		// The first reload comes 600 s after this point, then every 600 s. Each reload cancels
		// this invoke in StopListening, and the new StartListening schedules it again.
		InvokeRepeating("ReloadStream", 600, 600); // Cada 10 min
		yield return 0;
	}
 
	public void ResetListening()
	{
		isRadioListening = false;
	}

	/// <summary>
	/// Also resumes the menu music, so every scene change through here leaves that music playing.
	/// A download still waiting in StartListening is stopped with it.
	/// </summary>
	public void StopListening(){
		StopAllCoroutines();
		// Clip, download and reload timer are only torn down when the AudioSource exists.
		if(myAS!=null)
		{
			myAS.Stop();
			myAS.clip = null;
			MyRadioClip = null;
			if(www!=null)
				www.Dispose();
			CancelInvoke("ReloadStream");
		}

		GameObject sonido = GameObject.Find("SonidoMenu");
		if(sonido!=null){
			sonido.audio.Play();
		}
	}

	
	/// <summary>
	/// Restarts the stream from scratch: a full stop, then a fresh download that reschedules
	/// itself.
	/// </summary>
	private void ReloadStream()
	{
    	Debug.Log("Reloading Radio Stream.");
    	StopListening();
    	StartCoroutine(StartListening());
    }



}
