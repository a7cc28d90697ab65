/*
 * Runs one round of the rhythm game: it keeps the score and failed notes in static fields, checks
 * each frame for defeat, and ends the round in single-player, turn-based two-player or networked
 * mode. Awake and Start reset the shared counters and unpause, because statics and Time.timeScale
 * carry over between scenes. Update redraws the labels and starts ProcesarGameOver once, with
 * gameOverMostrado guarding against a second start. finPartida is the completion path: it records
 * the song in PlayerPrefs, shows results, reports Google Play achievements and scores, and stores
 * the earned stars. Pausing goes through Time.timeScale via pausa.
 */
using UnityEngine;
using System.Collections;
using System;

public class Juego : Singletone<Juego>
{
	/// <summary>
	/// Set before ProcesarGameOver yields, so Update's check fails on later frames and the
	/// coroutine starts only once per round.
	/// </summary>
	public static bool gameOverMostrado = false;
	public static Cancion cancionSeleccionada;
	public static bool versionPRO = false;

	public const int MIN_BPM = 60;
	public const int MAX_BPM = 140;
	public const int PUNTOS_PERFECT = 100 ;
	public const int PUNTOS_BUENA = 50;
	public const int TIEMPO_MAX_NOTA_SIMPLE = 120;
	public const float MARGEN_PULSACION_LARGA = 0.3f;
	public const float DURACION_MIN_NOTA = 0.5f;
	public const float DURACION_MAX_MIC_LITE = 30.0f;
	public const float DURACION_MAX_MIC_PRO = 180.0f;
	public const float DURACION_MAX_GRABACION_LITE = 30.0f;
	public const float DURACION_MAX_GRABACION_PRO = 180.0f;

	public const int NUM_PERFECTS_COMBO_X2 = 5;
	public const int COMBO_X2 = 2;
	public const string TXT_COMBO_X2 = "x2";
	public const int NUM_PERFECTS_COMBO_X10 = 16;
	public const int COMBO_X10 = 10;
	public const string TXT_COMBO_X10 = "x10";
	/// <summary>
	/// Failed-note limit that loses a single-player round; logicSinglePlayer also turns the
	/// remaining margin (42 minus fails) into stars.
	/// </summary>
	public const int NOTAS_MAX_FALLO = 42;

	public const float ESCA_INI_Z_RAYO = 1.0f;
	
	public const float POS_INI_Y_RAYO_CARRIL1 = 5.663481f;
	public const float ESCA_INI_Z_RAYO_CARRIL1 = 1.0f;

	public const float POS_INI_Y_RAYO_CARRIL2 = 5.588659f;
	public const float ESCA_INI_Z_RAYO_CARRIL2 = 1.094907f;

	public const float POS_INI_Y_RAYO_CARRIL3 = 5.508607f;
	public const float ESCA_INI_Z_RAYO_CARRIL3 = 1.094905f;

	public const float POS_INI_Y_RAYO_CARRIL4 = 5.426029f;
	public const float ESCA_INI_Z_RAYO_CARRIL4 = 1.094905f;

	public const int DURACION_SEMICORCHEA = 120 ;

	public const int NUM_SEMICORCHEAS_EN_UN_COMPAS = 16 ;
	/// <summary>
	/// One bar of sixteen sixteenth notes at 120 each: 16 * 120 = 1920.
	/// </summary>
	public const int DURACION_COMPAS_16_SEMIS = 1920 ;

	// ESCENAS DEL VIDEO JUEGO
	public const string ESCENA_ASSETS_LOADER = "0.LoadingAssests";
	public const string ESCENA_MENU_PPAL = "MenuPrincipal";
	public const string ESCENA_MENU_MULTIPLAYER = "MenuMultiplayer";
	public const string ESCENA_SELECCION_CANCION = "SeleccionCancion";
	public const string ESCENA_JUEGO = "Hero";
	public const string ESCENA_JUEGO_MULTIPLAYER = "HeroMultiplayer";
	public const string ESCENA_CARGANDO = "Calibrado";
	public const string ESCENA_MPC = "MPC";
	public const string ESCENA_OPCIONES = "Settings";
	public const string ESCENA_SKINS = "Skins";
	public const string ESCENA_SCORES = "Scores";
	public const string ESCENA_CREDITS = "Credits";
	public const string ESCENA_SCORES_GOOGLEPLAY = "ScoresGooglePlay";
	public const string ESCENA_INSTRUCCIONES_MPC = "InstruccionesMPC";

	public const string FORMATO_SAMPLES = ".wav";
	public const string RUTA_BASS    = "Samples/Bass";
	public const string RUTA_CHORDS  = "Samples/Chords";
	public const string RUTA_DRUMS   = "Samples/Drums";
	public const string RUTA_FX      = "Samples/FX";
	public const string RUTA_LOOPS   = "Samples/Loops";
	public const string RUTA_SYNTHS  = "Samples/Synths";
	public const string RUTA_TRACKS  = "Samples/Tracks";
	public const string CLAVE_SAMPLES = "samples";
	public const string ANIM_TAB_SAMPLES_OPEN   = "TabSamplesOpen";
	public const string ANIM_TAB_SAMPLES_CERRAR = "TabSamplesExit";

	//PLAYER PREFS
	public const string KEY_LOCKED_SONGS = "lockedSongs";
	/// <summary>
	/// Joins song titles in the KEY_LOCKED_SONGS string, for example "A:B".
	/// </summary>
	public const char SEPARATOR = ':';

	//SCORE
	public const string KEY_PREF_SONGS = "savedSong";
	/// <summary>
	/// Joins one '*' per star in saved progress, so three stars are stored as "*.*.*" and splitting
	/// gives the star count.
	/// </summary>
	public const char SEPARATOR_STARS = '.';
	public const string AMATEUR_DIFFCULT = "A";
	public const string PRO_DIFFICULT = "P";
	/// <summary>
	/// Starts at 1 for finishing the song and rises to at most 3 in logicSinglePlayer;
	/// generatePassSongs and saveStars read it afterwards, so they must run after it is computed.
	/// </summary>
	int nStars = 1;
	/// <summary>
	/// The BPM component reads this to pulse its scale once per beat.
	/// </summary>
	public static int BPM = 120;
	public static float volumen = 1.0f;
	public static float volumen_fx = 1.0f;
	public static bool vibrate = true;

	// MULTIPLAYER



	public static int notasFalladas;
	public static int combos;
	public static int perfects;
	public static long puntuacion;
	
	// MULTIPLAYER PHOTON
	public static bool isMultiplayer = false;
	public static bool iLeaveRoom = true;

	// multiplayer bruto
	public UILabel lbPlayer1, lbPlayer2, lbScorePlayer1, lbScorePlayer2;
	/// <summary>
	/// Static, so it survives the scene reload between turns: 0 during the first player's turn,
	/// then logicMultiplayer increments it. Start shows it as "Player " + (turn + 1).
	/// </summary>
	public static int turn;
	public static long scorePlayer1;

	public UISprite lbEstrella1, lbEstrella2, lbEstrella3;
	public UILabel lbScoreGameOver;
	public GameMP_Manager MP_GameMngr;

	public UILabel lbPlayer;
	public static bool isMultiplayer2 = false;
	public static long scorePlayer2;
	public static int numPlayer;

	public static string[] scores;

	public static InfoSkin.Skin skin;
	public static bool lowPerformance = false;

	/// <summary>
	/// Hides the Hero result and pause panels before play. It also grabs SonidoMenu, which the
	/// pause methods play and stop in networked mode.
	/// </summary>
	void Awake(){
		Hero.instance.pnlGameOver.gameObject.SetActive(false);
		Hero.instance.pnlPausa.gameObject.SetActive(false);
		Hero.instance.pnlFinPartida.gameObject.SetActive(false);

		notasFalladas = 0;
		Juego.pausa(false);
		gameOverMostrado = false;

		sonido = GameObject.Find("SonidoMenu");
	}

	void Start ()
	{
		puntuacion = 0;
		combos = 0;
		perfects = 0;
		nStars = 1;
		Juego.pausa(false);
		notasFalladas = 0;
		gameOverMostrado = false;

		if(isMultiplayer){
			lbPlayer.gameObject.SetActive(true);
			lbPlayer.text = "Player " + (turn + 1);
		}
	}
	
	void Update ()
	{
		// Shows the fails against the limit, for example "5 | 42".
		lbFails.text  = notasFalladas.ToString() + " | " + NOTAS_MAX_FALLO;
		lbPuntos.text = puntuacion.ToString();

		if (!gameOverMostrado && esGameOver())
		{
			StartCoroutine (ProcesarGameOver ());
		}
    }

	public UILabel lbFails, lbPuntos;
	public AndroidBackButton backButton;
        
    /// <summary>
    /// Freezes the round on defeat, shows the final score, then hands off to the result logic for
    /// the current mode.
    /// </summary>
    IEnumerator ProcesarGameOver ()
	{	
		gameOverMostrado = true;

		// Para que no se escuche la canción mientras está el mensaje de GameOver
		GameObject.Find ("Reproductor").GetComponent<Reproductor>().audio.Pause();   
				
		if(!isMultiplayer2)
			StartCoroutine (ShowPubli());

		pausado = true;	
		// Near-zero rather than zero because WaitForSeconds counts scaled time: at 0.01, the 0.023
		// s wait lasts about 2.3 real seconds, while at 0 it would never finish.
		Time.timeScale = 0.01f;

		yield return new WaitForSeconds (0.023f); 
		// 0.023f de duracion es suficiente para que al menos se pinte una vez y se actualice el texto

		// Pongo los puntos finales
		lbScoreGameOver.text = puntuacion.ToString();

		gameOverMostrado = true;
        backButton.gameObject.SetActive(false);

        pausado = true;	
		// Fully frozen only after the score label has been written during the slowed wait.
		Time.timeScale = 0.0f;

		// MULTIPLAYER
		if(isMultiplayer2){
			logicMultiplayerPhoton();
		}
		else if (isMultiplayer){
			logicMultiplayer();
		}else{
			logicSinglePlayer();
		}
	}

	/// <summary>
	/// win holds only when player 1 scores strictly more. Player 1 sees "You Win" when win is true,
	/// and player 2 when it is false. A tie first makes player 2 a winner, then the equality check
	/// replaces the title with "No one Wins"; for example 300 vs 300.
	/// </summary>
	private void logicMultiplayerPhoton() {
		bool win = false;
		
		Singletone<Juego>.instance.MP_GameMngr.PopupPlayerGone.gameObject.SetActive(true);

		if (MP_GameMngr.scorePlayer1 > MP_GameMngr.scorePlayer2){
			win = true;		
		}

		if (win && MP_GameMngr.numPlayer == 1){
			GameObject.Find("lbTitle").GetComponent<UILabel>().text = "You Win";
		} else if (!win && MP_GameMngr.numPlayer == 2) {
			GameObject.Find("lbTitle").GetComponent<UILabel>().text = "You Win";
		} else {
			GameObject.Find("lbTitle").GetComponent<UILabel>().text = "You Loose";
		}

		if (MP_GameMngr.scorePlayer1 == MP_GameMngr.scorePlayer2) { GameObject.Find("lbTitle").GetComponent<UILabel>().text = "No one Wins"; }

		GameObject.Find("lbScorePlayer1").GetComponent<UILabel>().text = MP_GameMngr.scorePlayer1.ToString();
		GameObject.Find("lbScorePlayer2").GetComponent<UILabel>().text = MP_GameMngr.scorePlayer2.ToString();
		GameObject.Find("lbPlayer1").GetComponentInChildren<UILabel>().text = MP_GameMngr.namePlayer1;
		GameObject.Find("lbPlayer2").GetComponentInChildren<UILabel>().text = MP_GameMngr.namePlayer2;
	}

	/// <summary>
	/// Handles a finished song. The song is recorded as locked before the results are shown.
	/// generatePassSongs comes last because logicSinglePlayer sets nStars; in turn-based mode
	/// nStars stays 1. The ad is scheduled through Invoke, which counts scaled time.
	/// </summary>
	public void finPartida(){
		Invoke("ShowUnityAds", 3.0f);

		if (isMultiplayer2){
			backButton.gameObject.SetActive(false);
			logicMultiplayerPhoton();
		}
		else{
			generateSongsLocked();
			backButton.gameObject.SetActive(false);

			if (isMultiplayer){
				logicMultiplayer();
			}else{
				logicSinglePlayer();
				SubmitAchievement();
			}

			generatePassSongs();
		}
	}

	void ShowUnityAds(){
		// Publicidad
		AdManager.instance.mostrar_video (false);
	}

	/// <summary>
	/// Yields one frame before asking for the interstitial.
	/// </summary>
	IEnumerator ShowPubli(){
		yield return 0;
		Debug.Log("Mandando publicidad");
		PubliMngr.instance.ShowInterstitialPubli();
	}

	/// <summary>
	/// In local modes only single-player can be lost, once fails reach 42; turn-based two-player
	/// never ends on fails. Networked mode defers to MP_GameMngr.isGameOver.
	/// </summary>
	public bool esGameOver()
	{
		if(!isMultiplayer2)
		return !isMultiplayer   			&&
				notasFalladas >= NOTAS_MAX_FALLO	;

		return	MP_GameMngr.isGameOver;
	}

	public void AbrirPanelPausa()
	{
		Hero.instance.pnlPausa.gameObject.SetActive(true);
	}

	public void CerrarPanelPausa()
	{
		Hero.instance.pnlPausa.gameObject.SetActive(false);
	}

	GameObject sonido;

	/// <summary>
	/// Pauses the game and the song and shows the pause panel. In networked mode it also starts the
	/// menu sound.
	/// </summary>
	public void enPausa ()
	{
		pausa(true);		
		
		GameObject.Find ("Reproductor").GetComponent<Reproductor>().audio.Pause (); 
		Hero.instance.pnlPausa.gameObject.SetActive(true);
		
		if(isMultiplayer2 && sonido != null)
		{			
			sonido.audio.Play();
			Debug.Log("enPausa: SonidoMenu tocando.");
		}
	}

	/// <summary>
	/// Same as enPausa, but without showing the pause panel.
	/// </summary>
	public void enPausaSilenciosa() {
		pausa(true);

		GameObject.Find("Reproductor").GetComponent<Reproductor>().audio.Pause();

		if (isMultiplayer2 && sonido != null) {
			sonido.audio.Play();
			Debug.Log("enPausaSilenciosa: SonidoMenu tocando.");
		}
	}

	/// <summary>
	/// Undoes enPausa: it restores time, resumes the song, hides the panel and stops the menu sound
	/// in networked mode.
	/// </summary>
	public void enRetomarJuego ()
	{
		pausa(false);
		
		GameObject.Find ("Reproductor").GetComponent<Reproductor>().audio.Play (); 
		Hero.instance.pnlPausa.gameObject.SetActive(false);
		
		if(isMultiplayer2 && sonido != null)
		{			
			sonido.audio.Stop();
			Debug.Log("enRetomarJuego: SonidoMenu parado.");
		}
	}

	/// <summary>
	/// Mirrors the pause state for OnApplicationPause. ProcesarGameOver sets it directly, without
	/// calling pausa.
	/// </summary>
	static bool pausado = false;
	/// <summary>
	/// Time.timeScale 0 stops scaled-time movement, coroutines waiting on WaitForSeconds and
	/// Invoke; 1 restores normal speed.
	/// </summary>
	public static void pausa(bool esPausa)
	{
		pausado = esPausa;
		if(esPausa)
		{
			Time.timeScale = 0.0f;
		}
		else
		{
			Time.timeScale = 1.0f;
		}
	}

	// multiplayer bruto
	void logicMultiplayer()
	{
		// The first call (turn 0) stores player 1's score and opens the panel for player 2. A
		// later call shows both scores, taking the current puntuacion as player 2's.
		if(turn < 1)
		{
			scorePlayer1 = puntuacion; 
			turn++;
			Hero.instance.pnlPlayer2.gameObject.SetActive(true);
		}
		else if(turn > 0){
			
			lbPlayer2.gameObject.SetActive(true);
			lbScorePlayer2.gameObject.SetActive(true);

			lbScorePlayer1.text = scorePlayer1.ToString();
			lbScorePlayer2.text = puntuacion.ToString();

			Hero.instance.pnlFinPartida.gameObject.SetActive(true);
		}
		
	}

	// singleplayer
	void logicSinglePlayer()
	{
		// lose
		if( esGameOver() )
		{
			Hero.instance.pnlGameOver.gameObject.SetActive(true);
		}
		// win
		else
		{		
			Hero.instance.pnlFinPartida.gameObject.SetActive(true);
		}

		lbScorePlayer1.text = puntuacion.ToString();
		lbEstrella1.gameObject.SetActive(true);
		if ((Juego.NOTAS_MAX_FALLO - Juego.notasFalladas) > 14){
			lbEstrella2.gameObject.SetActive(true);
			nStars++;
		}
		if ((Juego.NOTAS_MAX_FALLO - Juego.notasFalladas) > 28){
			lbEstrella3.gameObject.SetActive(true);
			nStars++;
		}

		//If we have a score greater than 0, we submit it to Google Play
		if( puntuacion > 0)
		{
			Debug.Log("Juego - logicSinglePlayer. Llamando a SubmitScore: " + puntuacion.ToString());
			SubmitScoreGooglePlayAndroid(puntuacion);
		}
	}

	private void SubmitAchievement() {
		// Difficulty is read from "Pro" in the object name, while generatePassSongs tests
		// nombreFichero for "_". Titles outside the switch report nothing, and nothing is reported
		// without a Google Play connection.
		bool isPro = cancionSeleccionada.name.Contains("Pro");
		
		if (GooglePlayConnection.CheckState()) {
			switch (cancionSeleccionada.titulo) {
			case "Adeste Fideles":
				if (isPro) {
					GooglePlayManager.instance.reportAchievement("achievement_adeste_fideles_completed_pro");
				} else {
					GooglePlayManager.instance.reportAchievement("achievement_adeste_fideles_completed_amateur");
				}
				break;
			case "Deck The Hall":
				if (isPro) {
					GooglePlayManager.instance.reportAchievement("achievement_deck_the_hall_completed_pro");
				} else {
					GooglePlayManager.instance.reportAchievement("achievement_deck_the_hall_completed_amateur");
				}
				break;
			case "Silent Night":
				if (isPro) {
					GooglePlayManager.instance.reportAchievement("achievement_silent_night_completed_pro");
				} else {
					GooglePlayManager.instance.reportAchievement("achievement_silent_night_completed_amateur");
				}
				break;
			case "Jingle Bells":
				if (isPro) {
					GooglePlayManager.instance.reportAchievement("achievement_jingle_bells_completed_pro");
				} else {
					GooglePlayManager.instance.reportAchievement("achievement_jingle_bells_completed_amateur");
				}
				break;
			case "El Chiquirritin":
				if (isPro) {
					GooglePlayManager.instance.reportAchievement("achievement_el_chiquirritin_completed_pro");
				} else {
					GooglePlayManager.instance.reportAchievement("achievement_el_chiquirritin_completed_amateur");
				}
				break;
			}
		}
	}

	private void SubmitScoreGooglePlayAndroid(long _score)
	{
		//Forcing cast. It might overflow.
		int _flooredScore = (int)_score;
		
		Debug.Log ("Submitting Score : " + _flooredScore + ". Comprobando conexion con GooglePlay.");

		// Leaderboard IDs pair the title with pro or amateur in the same way as the achievements;
		// unknown titles submit nothing.
		bool isPro = cancionSeleccionada.name.Contains("Pro");

		if (GooglePlayConnection.CheckState()) {
			switch (cancionSeleccionada.titulo) {
			case "Adeste Fideles":
				Debug.Log("Submitting Score 1: " + _flooredScore);
				if (isPro) {
					GooglePlayManager.instance.submitScore("leaderboard_adeste_fideles_pro", _flooredScore);	
				} else {
					GooglePlayManager.instance.submitScore("leaderboard_adeste_fideles_amateur", _flooredScore);
				}
				break;
			case "Deck The Hall":
				Debug.Log("Submitting Score 2: " + _flooredScore);
				if (isPro) {
					GooglePlayManager.instance.submitScore("leaderboard_deck_the_hall_pro", _flooredScore);	
				} else {
					GooglePlayManager.instance.submitScore("leaderboard_deck_the_hall_amateur", _flooredScore);
				}
				break;
			case "Silent Night":
				Debug.Log("Submitting Score 3: " + _flooredScore);
				if (isPro) {
					GooglePlayManager.instance.submitScore("leaderboard_silent_night_pro", _flooredScore);	
				} else {
					GooglePlayManager.instance.submitScore("leaderboard_silent_night_amateur", _flooredScore);
				}
				break;
			case "Jingle Bells":
				Debug.Log("Submitting Score 4: " + _flooredScore);
				if (isPro) {
					GooglePlayManager.instance.submitScore("leaderboard_jingle_bells_pro", _flooredScore);	
				} else {
					GooglePlayManager.instance.submitScore("leaderboard_jingle_bells_amateur", _flooredScore);
				}
				break;
			case "El Chiquirritin":
				Debug.Log("Submitting Score 5: " + _flooredScore);
				if (isPro) {
					GooglePlayManager.instance.submitScore("leaderboard_el_chiquirritin_pro", _flooredScore);	
				} else {
					GooglePlayManager.instance.submitScore("leaderboard_el_chiquirritin_amateur", _flooredScore);
				}
				break;
			}
		}
	}

	private void SubmitScoreGooglePlayIOS(long _score)
	{
	}
    /// <summary>
    /// Opens the pause panel only when not already paused, so an existing pause or the game-over
    /// freeze is left alone.
    /// </summary>
    void OnApplicationPause()
	{
		if(!pausado)
		{
			enPausa();
		}
	}

	/// <summary>
	/// Does nothing if no object is tagged Loading. The children are activated before Show is
	/// called on the popup.
	/// </summary>
	public static void showLoading()
	{
		GameObject loading = GameObject.FindGameObjectWithTag ("Loading");
		if (loading != null) 
		{
			foreach (Transform t in loading.transform){
				t.gameObject.SetActive(true);
			}
			loading.gameObject.GetComponent<popupLoading>().Show();
		}
	}

	/// <summary>
	/// Appends the title if it is absent. A stored "A:B" becomes "A:B:C". An empty stored string
	/// splits into one empty entry, so the first save becomes ":C".
	/// </summary>
	void generateSongsLocked(){
		//Generar Canciones Bloqueadas
		string llave = PlayerPrefs.GetString (KEY_LOCKED_SONGS);
		string[] keysSplit = llave.Split(SEPARATOR);
		bool songExitst = false;
		foreach (string k in keysSplit) {
			if (k == cancionSeleccionada.titulo){
				songExitst = true;
				break;
			}
		}
		//Si la cancion no existe la guardamos para quedar bloqueada
		if (!songExitst) {
			string newString = string.Empty;
			foreach(string k in keysSplit){
				newString += k + SEPARATOR;
			}
			newString += cancionSeleccionada.titulo;
			PlayerPrefs.SetString(KEY_LOCKED_SONGS, newString);
		}
	}

	/// <summary>
	/// The key is "savedSong" + title + "A" or "P". An existing entry is overwritten only when it
	/// holds fewer stars than nStars, so saved stars never drop. For example, a stored "*.*" is
	/// replaced for nStars 3 and kept for nStars 1.
	/// </summary>
	void generatePassSongs(){
		//Generar Canciones Superadas
		string level = AMATEUR_DIFFCULT;

		if (cancionSeleccionada.nombreFichero.Contains ("_")) {
			level = PRO_DIFFICULT;
		}
				
		string key = KEY_PREF_SONGS + cancionSeleccionada.titulo + level;
		//Evaluamos si ya tiene la cancion pasada para guardar
		if (PlayerPrefs.HasKey (key)) {
			string save = PlayerPrefs.GetString (key);
			string[] keysSplit = save.Split (SEPARATOR_STARS);
			if (keysSplit.Length < nStars) {
				saveStars (key);
			}
		} else {
			saveStars (key);
		}
	}

	/// <summary>
	/// Builds "*" for one star, "*.*" for two and "*.*.*" for three or more.
	/// </summary>
	void saveStars(string key){
		//sacamos la estrella de haber terminado el nivel
					string starsLeft = "*";

				if (nStars >= 3) {
					starsLeft = starsLeft + SEPARATOR_STARS + "*" + SEPARATOR_STARS + "*";
						} else {
					if (nStars == 2) {
						starsLeft = starsLeft + SEPARATOR_STARS + "*";
					}
				}
		Debug.Log ("LO GUARDADO ES" + key + " " + starsLeft);
		PlayerPrefs.SetString (key, starsLeft);
	}
}
