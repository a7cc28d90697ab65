/*
 * Runs one two-player networked match scene. After the level loads, it fixes this client's player
 * number, spawns its networked score and fail-bar objects, and tells all clients by RPC whether
 * both players are present. Update reads the opponent's score and fail count from their spawned
 * objects. It also turns flag changes, made locally or by RPC, into pause, resume, retry,
 * player-gone and leave actions, and each flag's Prev copy makes an action fire once per change.
 * Leaving destroys the spawned objects and leaves the room; OnLeftRoom then disconnects and loads
 * the main menu.
 */
using UnityEngine;
using System.Collections;
using System;

public class GameMP_Manager : Photon.MonoBehaviour
{
    public Transform scorePrefab;
    public Transform failsPrefab;
    /// <summary>
    /// Static, so the reference outlives this component. StartGame spawns only while it compares
    /// null, and OnLeftRoom resets it.
    /// </summary>
    public static GameObject MyScore = null;
    [HideInInspector]
    public int numPlayer=0;
    /// <summary>
    /// Indexed by numPlayer - 1: player 1 takes the first entry and player 2 the second, so
    /// numPlayer must be 1 or 2 when StartGame indexes it.
    /// </summary>
    Vector3[] scorePositions = new Vector3[2] { new Vector3(-185f, 319f, 0f), new Vector3(29.4f, 319f, 0f) };
    Vector3 scoreScale = new Vector3(1f, 1f, 1f);

    public UIPanel PopupPlayerGone;
    public UIPanel PopupPlayerLostFocus;

    /// <summary>
    /// Kept for both players, but Update fills in only the opponent's values, read from that
    /// player's spawned objects.
    /// </summary>
    public int scorePlayer1=0;
    public int scorePlayer2=0;
    public int notesFailCount1=0;
    public int notesFailCount2=0;

    Vector3[] failsPositions = new Vector3[2] { new Vector3(-181f, 255f, 0f), new Vector3(37f, 255f, 0f) };
    Vector3 failsScale = new Vector3(0.156f, 0.06f, 0.156f);

    public static GameObject MyFailsPanel=null;
    /// <summary>
    /// IsStarting is true while both players are in the room and is set through the SetStart RPC.
    /// IsStartingPrev trails it, so Update reacts once to each change.
    /// </summary>
    bool IsStarting = true;
    bool IsStartingPrev = true;
    [HideInInspector]
    public bool iHaveGone = false;
    bool IsPlayerGone = false;
    [HideInInspector]
    public bool isPaused = false;
    bool isPausedPrev = false;
    /// <summary>
    /// True when this client started the current pause; it is passed to PausaPropietaria to enable
    /// the pause buttons.
    /// </summary>
    public bool isPauseMine = false;
    [HideInInspector]
    public bool retryGame = false;
    bool retryGamePrev = false;
    [HideInInspector]
    bool isPlayerPressedHome = false;
    bool isPlayerReturned = false;
    public GameObject OtherScore;
    public GameObject OtherFailsPanel;
    public bool isGameOver = false;
    GameObject msgWaitingPlayer;

    public string namePlayer1 = string.Empty;
    public string namePlayer2 = string.Empty;

    /// <summary>
    /// Walks go and its active descendants and returns the last transform with a matching name, or
    /// null when none matches.
    /// </summary>
    private Transform FindInChildren(GameObject go, string name)
    {
	      Transform ret = null;
	      foreach (Transform child in go.GetComponentsInChildren<Transform>())
	      {
		      if (child.gameObject.name == name) ret = child;
	      }
	      return ret;
    }

    /// <summary>
    /// Called on each scene load, including the reload done for a retry, and starts the match
    /// setup.
    /// </summary>
    void OnLevelWasLoaded()
    {
        Debug.Log("OnLevelWasLoaed");

        if (photonView.isMine)
            Debug.Log("soy propietario");

        if (PhotonNetwork.player.isMasterClient)
            Debug.Log("soy Materclient");
 
        if (PhotonNetwork.player.isLocal)
            Debug.Log("soy Local");

        StartGame();
    }

	void StartGame()
	{
		// Ref Players
        if (Juego.numPlayer==0)
        {
                             
            // On first entry, the room's current player count becomes the number, so the first
            // player in gets 1 and the second gets 2. It is kept in static Juego.numPlayer, so a
            // reload keeps the same number.
            numPlayer = PhotonNetwork.room.playerCount;
            Juego.numPlayer = numPlayer;
            Debug.Log("StartGame - NumPlayer0: " + Juego.numPlayer);
        }
        else
        {   
            numPlayer = Juego.numPlayer;
            Debug.Log("StartGame - NumPlayer: " + Juego.numPlayer);

        }

        
        // Only this client's own name is known at this point; UpdateNetPlayerLabel fills in the
        // opponent's name later.
        if (numPlayer == 1)
        {
            namePlayer1 = PhotonNetwork.playerName;
        }
        else if (numPlayer==2)
        {
            namePlayer2 = PhotonNetwork.playerName;
        }

        Juego.iLeaveRoom = false;
		// The scene panels are named Panel1 and Panel2 after the player number.
		GameObject panel = GameObject.Find("Panel"+numPlayer);

        Debug.Log("Creando objetos multiplayer en: " + panel);

		//Instanciate ScorePrefab
        if (MyScore == null)
        {
		    // The player number, position and scale are passed as instantiation data; for example,
		    // player 2 passes index 1, giving (29.4, 319, 0).
		    object[] myScoreData = new object[] { numPlayer, scorePositions[numPlayer-1], scoreScale };
		    MyScore = PhotonNetwork.Instantiate(scorePrefab.name, Vector3.zero, Quaternion.identity, 0, myScoreData);
        }

		//Instanciate FailsPrefab
        if (MyFailsPanel == null)
        {
		    object[] myFailsData = new object[] { numPlayer, failsPositions[numPlayer - 1], failsScale };
		    MyFailsPanel = PhotonNetwork.Instantiate(failsPrefab.name, Vector3.zero, Quaternion.identity, 0, myFailsData);
       	}
		
		
		// Fill Player Name
		Transform tPlayerNmae = FindInChildren (panel, "lblPlayer");
		UILabel lPlayerName = tPlayerNmae.GetComponent<UILabel>();
		lPlayerName.text = PhotonNetwork.playerName;

        // The message queue is switched off before a retry reload, and turning it back on here
        // lets network messages be processed again.
        if (!PhotonNetwork.isMessageQueueRunning)
            PhotonNetwork.isMessageQueueRunning = true;

        UILabel lRoomName = GameObject.Find("LblRoom").GetComponent<UILabel>();
        lRoomName.text = PhotonNetwork.room.name;

        msgWaitingPlayer = GameObject.Find("LblWaitingUser");

        GameObject MusicaMenu = GameObject.Find("SonidoMenu");
        if (MusicaMenu != null)
        {
            MusicaMenu.audio.Pause();
            Debug.Log("GameMP_Manager - Start: SonidoMenu parado.");
        }

        Debug.Log("Numero de players: " + PhotonNetwork.room.playerCount);
        // The RPC goes to all clients, so the first player waits, and the second player's arrival
        // starts the game for both.
        if (PhotonNetwork.room.playerCount < 2)
        {
            photonView.RPC("SetStart", PhotonTargets.All, false);
            msgWaitingPlayer.SetActive(true);
        }
        else
        {
            photonView.RPC("SetStart", PhotonTargets.All, true);
            msgWaitingPlayer.SetActive(false);
        }
	}

	void Update()
	{
        // While the match runs, the opponent's objects are looked up by name until they are found,
        // and after that they are read every frame.
        if (IsStarting && IsStartingPrev)
        {
            if (OtherScore == null)
            {
                if (numPlayer == 1)
                    OtherScore = GameObject.Find("lScore Player2");
                else
                    OtherScore = GameObject.Find("lScore Player1");
            }
            else
            {
                string str=OtherScore.GetComponent<UILabel>().text;
                if (numPlayer == 1)
                    scorePlayer2 = Int32.Parse(str);
                else
                    scorePlayer1 = Int32.Parse(str);
            }

            if (OtherFailsPanel == null)
            {
                if (numPlayer == 1)
                    OtherFailsPanel = GameObject.Find("pbFallos Player2");
                else
                    OtherFailsPanel = GameObject.Find("pbFallos Player1");
            }
            else
            {
                int fails = OtherFailsPanel.GetComponent<NetworkFailBar>().GetFailsCount();
                if (numPlayer == 1)
                    notesFailCount2 = fails;
                else
                    notesFailCount1 = fails;
            }

            UpdateNetPlayerLabel();
        }


        // Losing the second player pauses the game silently and shows the waiting message, and
        // their return resumes it.
        if (!IsStarting && IsStartingPrev)
        {
            GameObject.Find("Juego").GetComponent<Juego>().enPausaSilenciosa();
            msgWaitingPlayer.SetActive(true);
            IsStartingPrev = false;
        }
        else if (IsStarting && !IsStartingPrev)
        {
            GameObject.Find("Juego").GetComponent<Juego>().enRetomarJuego();
            
            msgWaitingPlayer.SetActive(false);
            IsStartingPrev = true;

            // After a resume from waiting, player 1 opens a pause it owns, so the PausaPropietaria
            // countdown runs before play continues.
            if (numPlayer == 1)
            {
                isPaused = true;
                isPauseMine = true;
            }
        }



        // With both players present, pausing pauses the game and mirrors the pause to the other
        // client; otherwise only the pause panel opens. ResetCounter restarts the panel's
        // 10-second countdown.
        if (isPaused && !isPausedPrev)
        {
            if (IsStarting)
            {
                GameObject.Find("Juego").GetComponent<Juego>().enPausa();
                photonView.RPC("SetPause", PhotonTargets.Others, true);
            }
                
            else
                GameObject.Find("Juego").GetComponent<Juego>().AbrirPanelPausa();

            if (isPauseMine)
                Hero.instance.pnlPausa.GetComponent<PausaPropietaria>().isMine = true;

            Hero.instance.pnlPausa.SendMessage("ResetCounter",SendMessageOptions.DontRequireReceiver);

            isPausedPrev=true;
        }
        else if (!isPaused && isPausedPrev)
        {
            // Mirrors the pause path and clears ownership, so PausaPropietaria disables the
            // buttons again.
            if (IsStarting)
            {
                GameObject.Find("Juego").GetComponent<Juego>().enRetomarJuego();
                photonView.RPC("SetPause", PhotonTargets.Others, false);
            }
                
            else
                GameObject.Find("Juego").GetComponent<Juego>().CerrarPanelPausa();

            Hero.instance.pnlPausa.GetComponent<PausaPropietaria>().isMine = false;
            isPauseMine = false;

            isPausedPrev = false;
        }

        if (retryGame && !retryGamePrev)
        {
            retryGamePrev = true;
            // The queue is stopped before the reload so that no RPC is handled mid-load; StartGame
            // turns it back on.
            PhotonNetwork.isMessageQueueRunning = false;
            PhotonNetwork.LoadLevel(Application.loadedLevel);
        }

        // Shows the player-gone popup with both names and scores. Each popup label is looked up by
        // name and filled only if it exists.
        if (IsPlayerGone)
        {
            GameObject.Find("Juego").GetComponent<Juego>().enRetomarJuego();
            GameObject.Find("Juego").GetComponent<Juego>().enPausaSilenciosa();

            IsPlayerGone = false;
            PopupPlayerGone.gameObject.SetActive(true);
            PubliMngr.instance.ShowInterstitialPubli();

            if (numPlayer == 2)
                GameObject.Find("lbTitle").GetComponent<UILabel>().text = namePlayer1 + "\nhas gone";
            else
                GameObject.Find("lbTitle").GetComponent<UILabel>().text = namePlayer2 + "\nhas gone";

            if (GameObject.Find("lbScorePlayer1"))
            {
                GameObject.Find("lbScorePlayer1").GetComponent<UILabel>().text = scorePlayer1.ToString();
            }
            if (GameObject.Find("lbScorePlayer2"))
            {
                GameObject.Find("lbScorePlayer2").GetComponent<UILabel>().text = scorePlayer2.ToString();
            }
            if (GameObject.Find("lbPlayer1"))
            {
                GameObject.Find("lbPlayer1").GetComponentInChildren<UILabel>().text = namePlayer1;
            }
            if (GameObject.Find("lbPlayer2"))
            {
                GameObject.Find("lbPlayer2").GetComponentInChildren<UILabel>().text = namePlayer2;
            }
             
        }

        if (iHaveGone)
        {
            // With no room there is nothing to leave. The flag stays set, so this is tried again
            // next frame, and the rest of Update is skipped.
            if (PhotonNetwork.room == null)
                return;

            if (MyScore != null)
                PhotonNetwork.Destroy(MyScore);

            if (MyFailsPanel != null)
                PhotonNetwork.Destroy(MyFailsPanel);

            // The other player is told only while they are still in the room.
            if (PhotonNetwork.room.playerCount > 1)
            {
                photonView.RPC("PlayerHasGone", PhotonTargets.Others, true);
            }

            iHaveGone = false;
            Debug.Log("Llamando a leave the room.");
            Juego.iLeaveRoom = true;
            PhotonNetwork.LeaveRoom();
        }

        // Set by the PlayerPressedHome RPC when the other client's app has been paused.
        if (isPlayerPressedHome)
        {
            Debug.Log("Player has lost Focus on android.");
            GameObject.Find("Juego").GetComponent<Juego>().enPausaSilenciosa();
            PopupPlayerLostFocus.gameObject.SetActive(true);
            isPlayerPressedHome = false;
        }

        // The other client is back: the popup is hidden and the pause is toggled with this client
        // as owner, and the pause block acts on it next frame.
        if (isPlayerReturned)
        {
            Debug.Log("Player has gain Focus on android.");
            PopupPlayerLostFocus.gameObject.SetActive(false);
            isPaused = !isPaused;
            isPauseMine = true;
            isPlayerReturned = false;
            Hero.instance.pnlPausa.SendMessage("ResetCounter", SendMessageOptions.DontRequireReceiver);
        }

        // Catches an opponent who drops without sending PlayerHasGone. Once the room has fewer
        // than two players during a running match, with no popup shown, the player-gone flow
        // starts.
        if (!PopupPlayerGone.gameObject.activeSelf &&
            PhotonNetwork.room != null &&
            IsStarting &&
            IsStartingPrev &&
            !IsPlayerGone &&
            !isPlayerPressedHome &&
            PhotonNetwork.room.playerCount < 2)
        {
            IsPlayerGone = true;
        }

    }

	/// <summary>
	/// Replaces the opponent panel's default "Player 1" or "Player 2" text with the other player's
	/// name, only once, because any other text returns early. With two players, otherPlayers holds
	/// just the opponent.
	/// </summary>
	void UpdateNetPlayerLabel()
	{
		GameObject panel = null;

        if (PhotonNetwork.room == null)
            return;

        if (PhotonNetwork.room.playerCount < 2)
            return;
		
        if (numPlayer==1)
			panel = GameObject.Find("Panel2");
        else
            panel = GameObject.Find("Panel1");
		
		Transform tPlayerNmae = FindInChildren (panel, "lblPlayer");
		UILabel lPlayerName = tPlayerNmae.GetComponent<UILabel>();
        if (lPlayerName.text != "Player 1" && lPlayerName.text != "Player 2")
            return;

        if (numPlayer == 1 && lPlayerName.text == "Player 2")
        {
            lPlayerName.text = PhotonNetwork.otherPlayers[0].name;
            namePlayer2=lPlayerName.text;
        }
        else if (numPlayer == 2 && lPlayerName.text == "Player 1")
        {
            lPlayerName.text = PhotonNetwork.otherPlayers[0].name;
            namePlayer1 = lPlayerName.text;
        }
	}

    /// <summary>
    /// Tells the other client when this app is paused or resumed, unless the match has ended.
    /// Resuming also restarts this client's pause countdown.
    /// </summary>
    void OnApplicationPause(bool _paused)
    {
        if (Reproductor.esFinalPartida)
            return;

        Debug.Log("LostFocus: " + _paused);

        if (!_paused)
        {
            photonView.RPC("PlayerReturned", PhotonTargets.Others, true);
            Hero.instance.pnlPausa.SendMessage("ResetCounter", SendMessageOptions.DontRequireReceiver);
        }
        else
        {
            photonView.RPC("PlayerPressedHome", PhotonTargets.Others, true);
        }

        //To afrise other player immediately
        PhotonNetwork.networkingPeer.SendOutgoingCommands();
    }

    /// <summary>
    /// Runs as a coroutine after leaving the room. It disconnects and waits frame by frame until
    /// the state is neither Disconnecting nor Connected. It then clears the static spawned-object
    /// references, so the next match spawns new ones, and loads the main menu.
    /// </summary>
    IEnumerator OnLeftRoom()
    {
        Debug.Log("GameMP_Manager: OnLeftRoom, Player leaving the room. ILeaveRoom:"+Juego.iLeaveRoom);
        // LEAVE ROOM
        PhotonNetwork.Disconnect();
        Debug.Log("Disconecting from Photon MasterServer.");

        while (PhotonNetwork.connectionState == ConnectionState.Disconnecting || 
            PhotonNetwork.connectionState == ConnectionState.Connected)
        {
            yield return 0;
        }
        // END LEAVE ROOM

        MyScore = null;
        MyFailsPanel=null;

        PhotonNetwork.LoadLevel("MenuPrincipal");
    }

    void OnDisconnectedFromPhoton()
    {
        Debug.Log("GameMP_Manager: OnDisconnectedFromPhoton, Clean up a bit after server quit");

    }

    
    //RPC
    [RPC]
    void SetStart(bool _start)
    {
        IsStarting = _start;
    }

    [RPC]
    void PlayerHasGone(bool _hasGone)
    {
        IsPlayerGone = _hasGone;
    }

    [RPC]
    void SetPause(bool _pause)
    {
        isPaused = _pause;
    }

    [RPC]
    void RetryingGame(bool _bool)
    {
        // Stops message handling until the reload that Update starts when retryGame is true.
        PhotonNetwork.isMessageQueueRunning=!_bool;
        retryGame = _bool;
    }

    [RPC]
    void PlayerPressedHome(bool _hasPressed)
    {
        isPlayerPressedHome = _hasPressed;
    }

    [RPC]
    void PlayerReturned(bool _hasReturned)
    {
        isPlayerReturned = _hasReturned;
    }
    //RPC


}
