/*
 * Exercises the online lobby and the two-player match with PhotonNetwork's host-side helpers.
 * Lobby builds and loads "MenuMultiplayer": name inputs, an error label, three panels, four
 * BotonesMP buttons, a join-server button, a song grid fed from EscenaHero, and a back-key
 * handler. Partida also registers "HeroMultiplayer", which is EscenaHero's scene plus the pieces
 * Online adds, and then walks the lobby into a room. Rival plays the other side: it joins,
 * instantiates its score and fails prefabs, and sends SetStart. Assertions read labels by name,
 * the RPCs recorded in PhotonNetwork.SentRPCs, Time.timeScale and the scenes requested.
 */
using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;

/// <summary>Jobs 10 and 11: the online lobby and match, as "MenuMultiplayer" and "HeroMultiplayer" join their scripts.</summary>
public class OnlineTests : Escena
{
	PhotonManager mngr;
	UIInput usuario, sala;
	UILabel error;
	GameObject pMulti, pCrear, pUnirse, crear, unirse, aleatoria, atras, unirseSala;
	Transform lista;

	/// <summary>
	/// Puts the button under the multiplayer panel and gives it all three panels, so it must be
	/// called after the panels exist.
	/// </summary>
	GameObject Boton(BotonesMP.TipoBotonMP tipo)
	{
		BotonesMP b = Nuevo<BotonesMP>("btn" + tipo, pMulti.transform);
		b.tipo = tipo;
		b.Panel_Multiplayer = pMulti; b.Panel_Create = pCrear; b.Panel_Join = pUnirse;
		return b.gameObject;
	}

	// The lobby as Botones MULTIPLAYER_PHOTON opens it; names saved by an earlier join are restored.
	void Lobby()
	{
		// Set as the main menu's MULTIPLAYER_PHOTON tap leaves it; the back tests expect leaving
		// the lobby to clear it.
		Juego.isMultiplayer2 = true;
		EscenaHero.Canciones(6f);
		Host.RegisterScene("MenuMultiplayer", () =>
		{
			mngr = Nuevo<PhotonManager>("_PhotonMngr");
			Transform ui = new GameObject("UI Root").transform;
			error = Nuevo<UILabel>("ErrorLabel", ui);
			error.gameObject.AddComponent<ErrorLabel>();
			usuario = Nuevo<UIInput>("UserName", ui);
			usuario.gameObject.AddComponent<UserNameInput>();
			sala = Nuevo<UIInput>("ServerName", ui);
			sala.gameObject.AddComponent<ServerNameInput>();
			pMulti = new GameObject("Panel_Multiplayer");
			pCrear = new GameObject("Panel_Create");
			pUnirse = new GameObject("Panel_Join");
			foreach (GameObject p in new[] { pMulti, pCrear, pUnirse }) p.transform.parent = ui;
			// Only the multiplayer panel starts visible; create and join open on their buttons.
			pCrear.SetActive(false);
			pUnirse.SetActive(false);
			crear = Boton(BotonesMP.TipoBotonMP.CREATE);
			unirse = Boton(BotonesMP.TipoBotonMP.JOIN);
			aleatoria = Boton(BotonesMP.TipoBotonMP.JOIN_RANDOM);
			atras = Boton(BotonesMP.TipoBotonMP.BACK);
			unirseSala = Nuevo<JoinServerMP>("btnJoinServer", pUnirse.transform).gameObject;

			GenerarListaCanciones g = Nuevo<GenerarListaCanciones>("Grid", pCrear.transform);
			g.gameObject.AddComponent<UIGrid>();
			g.cAmateur = EscenaHero.Amateur;
			g.cPro = EscenaHero.Pro;
			lista = g.transform;
			// Template row: a title label plus the amateur and pro buttons, named with
			// GenerarListaCanciones' constants, then turned into the prefab the grid uses.
			Transform item = new GameObject("ItemCancion").transform;
			Nuevo<UILabel>(GenerarListaCanciones.NAME_TITULO, item);
			Nuevo<BotonDificultadCancionMP>(GenerarListaCanciones.NAME_BTN_AMATEUR, item);
			Nuevo<BotonDificultadCancionMP>(GenerarListaCanciones.NAME_BTN_PRO, item);
			g.itemCancion = Host.Prefab(item);

			// BACK mode with all three panels, so Escape can step back from the create or join
			// panel to the multiplayer panel.
			AndroidBackButton back = Nuevo<AndroidBackButton>("AndroidBackButton");
			back.tipo = AndroidBackButton.TipoAccion.BACK;
			back.Panel_Multiplayer = pMulti; back.Panel_Create = pCrear; back.Panel_Join = pUnirse;
		});
		Host.LoadLevel("MenuMultiplayer");
		Host.Step();
	}

	[Fact]
	public void TypedNamesThenCreateAndSongOpenTwoPlayerRoomWithSongAndAskForMatch()
	{
		// Saved names from an earlier join. After the load they are expected back, with the room
		// name lowercased: "Vieja" becomes "vieja".
		PlayerPrefs.SetString("playerName", "Ana");
		PlayerPrefs.SetString("roomName", "Vieja");
		Lobby();
		Assert.Equal(new[] { "Ana", "vieja" }, new[] { usuario.value, sala.value });
		usuario.value = "Bea";
		sala.value = "Mi Sala";
		// One step after typing; the player name is taken as typed, and the room name lowercased,
		// "Mi Sala" to "mi sala".
		Host.Step();
		Assert.Equal("Bea", PhotonNetwork.playerName);
		Assert.Equal("mi sala", mngr.roomName);

		Host.Tap(crear);
		Host.Step();
		Assert.True(pCrear.activeSelf);
		Assert.False(pMulti.activeSelf);
		Transform fila = lista.GetChild(0);
		Assert.Equal("Jingle Bells", fila.GetComponentInChildren<UILabel>().text);
		// Index 1 is the second difficulty button created in the row, the pro one. So the room's
		// song becomes "JingleBellsPro" and the selected song is EscenaHero.Pro[0].
		Host.Tap(fila.GetComponentsInChildren<BotonDificultadCancionMP>()[1].gameObject);

		Assert.Equal("mi sala", PhotonNetwork.room.name);
		// Rooms are created for two players.
		Assert.Equal(2, PhotonNetwork.room.maxPlayers);
		Assert.Equal("JingleBellsPro", PhotonNetwork.room.customProperties["cancion"]);
		Assert.Same(EscenaHero.Pro[0], Juego.cancionSeleccionada);
		Assert.Equal(new[] { "HeroMultiplayer" }, Host.LevelRequests);
	}

	[Theory]
	[InlineData(false, 1, "joining room...")]
	[InlineData(false, 2, "...no free room, two players are playing..")]
	[InlineData(false, 0, "...no room available..")]
	[InlineData(true, 1, "Joining a random room")]
	[InlineData(true, 0, "...no rooms available..")]
	public void JoinEntersOnlyARoomWithOnePlayerAndShowsItsMessageForTwoSeconds(bool random, int jugadores, string mensaje)
	{
		Lobby();
		// Creates host room "sala" with 0, 1 or 2 of Carl and Dani. Only the one-player room is
		// joinable; with 2 the test expects "no free room" and no scene request.
		if (jugadores > 0) PhotonNetwork.HostCreateRoom("sala", 2, null, new[] { "Carl", "Dani" }.Take(jugadores).ToArray());
		// Typed with a capital; the saved and joined name is the lowercase "sala".
		sala.value = "Sala";
		Host.Step();
		if (random) Host.Tap(aleatoria);
		else
		{
			Host.Tap(unirse);
			Assert.True(pUnirse.activeSelf);
			Host.Step();
			Host.Tap(unirseSala);
			Assert.Equal("sala", PlayerPrefs.GetString("roomName"));
		}
		Assert.Equal(mensaje, error.text);
		Assert.Equal(jugadores == 1 ? "sala" : null, PhotonNetwork.room?.name);
		Assert.Equal(jugadores == 1 ? new[] { "HeroMultiplayer" } : new string[0], Host.LevelRequests);
		// The one-player case leaves for the match. For failures the message must still show at
		// 1.9 s and be empty by 2.1 s.
		if (jugadores == 1) return;
		Host.Run(1.9f);
		Assert.Equal(mensaje, error.text);
		Host.Run(0.2f);
		Assert.Equal("", error.text);
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void BackDisconnectsAndAsksForMainMenuAndOfflineButtonsReturnEarly(bool tecla)
	{
		Lobby();
		if (tecla)
		{
			// From the join panel, the first Escape returns to the multiplayer panel still
			// connected; the second disconnects and asks once for the main menu.
			Host.Tap(unirse);
			Host.PressKey(KeyCode.Escape);
			Host.Step();
			Assert.True(pMulti.activeSelf && PhotonNetwork.connected);
			Host.PressKey(KeyCode.Escape);
			Host.Step();
		}
		else
		{
			// The first BACK disconnects and asks for the main menu. CREATE and JOIN_RANDOM then
			// find no connection, so the create panel stays shut and the error shows. The second
			// BACK asks again, which gives two requests.
			Host.Tap(atras);
			Host.Tap(crear);
			Host.Tap(aleatoria);
			Assert.False(pCrear.activeSelf);
			Assert.Equal("Not conected to MasterServer", error.text);
			Host.Tap(atras);
		}
		Assert.False(PhotonNetwork.connected);
		Assert.False(Juego.isMultiplayer2);
		Assert.Equal(tecla ? new[] { "MenuPrincipal" } : new[] { "MenuPrincipal", "MenuPrincipal" }, Host.LevelRequests);
	}

	[Fact]
	public void JoinShowsWhyWhenNoListedRoomMatchesOrTheConnectionIsLost()
	{
		Lobby();
		// Only "otra" exists, so "sala" matches nothing. After 2.1 s clears that message,
		// Disconnect makes the same tap report the lost connection.
		PhotonNetwork.HostCreateRoom("otra", 2, null, "Carl");
		Host.Tap(unirse);
		sala.value = "Sala";
		Host.Step();
		Host.Tap(unirseSala);
		Assert.Equal("...no room available..", error.text);
		Host.Run(2.1f);
		PhotonNetwork.Disconnect();
		Host.Tap(unirseSala);
		Assert.Equal("Not conected to MasterServer", error.text);
		Assert.Empty(Host.LevelRequests);
	}

	// ---------------- job 11: the match

	PhotonPlayer bea;
	/// <summary>
	/// The rival's views, used to deliver its SetScore and SetFails RPCs.
	/// </summary>
	PhotonView otroScore, otroFallos;
	/// <summary>
	/// Looked up again on every access, so it finds the new manager after a level reload.
	/// </summary>
	static GameMP_Manager gm { get { return GameObject.Find("_Code").GetComponent<GameMP_Manager>(); } }
	static string L(string nombre) { return GameObject.Find(nombre).GetComponent<UILabel>().text; }
	/// <summary>
	/// Parameters of every recorded RPC with that name, in the order they were sent.
	/// </summary>
	static object[] Enviado(string rpc) { return PhotonNetwork.SentRPCs.Where(r => r.methodName == rpc).Select(r => r.parameter).ToArray(); }

	/// <summary>
	/// The prefab carries the widget W, a PhotonView and the network script T, added in that order.
	/// </summary>
	static Transform Red<T, W>(string nombre) where T : Component where W : Component
	{
		GameObject go = new GameObject(nombre);
		go.AddComponent<W>();
		go.AddComponent<PhotonView>();
		go.AddComponent<T>();
		return Host.Prefab(go).transform;
	}

	static T Con2Labels<T>(GameObject go) where T : Component
	{
		T c = go.AddComponent<T>();
		// Campo sets the component's lblTime and lblMsg fields to new child labels of the same
		// names.
		Campo(c, "lblTime", Nuevo<UILabel>("lblTime", c.transform));
		Campo(c, "lblMsg", Nuevo<UILabel>("lblMsg", c.transform));
		return c;
	}

	// What "HeroMultiplayer" holds beyond EscenaHero's online pieces: the network prefabs, the shared
	// pause, the gone popup (hidden) with its countdown and result labels, the panels' placeholder names.
	static void Online()
	{
		GameMP_Manager g = gm;
		g.scorePrefab = Red<ScoreLabel, UILabel>("ScorePrefab");
		g.failsPrefab = Red<NetworkFailBar, UISlider>("FailsPrefab");
		// The pause panel gets PausaPropietaria, with RESUME as its only panel button.
		Con2Labels<PausaPropietaria>(GameObject.Find("PanelPausa")).panelButtons =
			new[] { GameObject.Find("btnRESUME").AddComponent<UIImageButton>() };
		// The gone popup gets a countdown plus four result labels and is hidden until the match
		// ends or the rival leaves.
		Transform popup = g.PopupPlayerGone.transform;
		Con2Labels<PanelCountown>(popup.gameObject);
		foreach (string n in new[] { "lbScorePlayer1", "lbScorePlayer2", "lbPlayer1", "lbPlayer2" }) Nuevo<UILabel>(n, popup);
		popup.gameObject.SetActive(false);
		GameObject.Find("Panel1").GetComponentInChildren<UILabel>().text = "Player 1";
		GameObject.Find("Panel2").GetComponentInChildren<UILabel>().text = "Player 2";
	}

	// "Ana" creates room "sala" with a song (first player) or joins Bea's (second); the match scene loads.
	void Partida(bool segundo)
	{
		PlayerPrefs.SetString("playerName", "Ana");
		Lobby();
		Host.RegisterScene("HeroMultiplayer", () => { EscenaHero.Construir(true); Online(); });
		// For the second player, Bea's room already exists with the JingleBells song; the first
		// player instead creates "sala" from the song grid.
		if (segundo) PhotonNetwork.HostCreateRoom("sala", 2, new ExitGames.Client.Photon.Hashtable { { "cancion", "JingleBells" } }, "Bea");
		sala.value = "sala";
		Host.Step();
		Host.Tap(segundo ? unirse : crear);
		Host.Step();
		// The first player taps the first difficulty button in the grid; the second taps the
		// join-server button.
		Host.Tap(segundo ? unirseSala : lista.GetComponentInChildren<BotonDificultadCancionMP>().gameObject);
		Host.Step();
		Host.Step();
		// Null for the first player, whose rival joins only in Rival.
		bea = PhotonNetwork.otherPlayers.FirstOrDefault();
	}

	// The opponent's side: it joins (first player's match), makes its network objects, and says it started.
	void Rival(int n)
	{
		// Reuses Bea when she is already in the room (second-player path); otherwise she joins
		// now.
		if (bea == null) bea = PhotonNetwork.HostJoin("Bea");
		// n is the rival's player number passed as instantiation data: 2 when Ana created the
		// room, 1 when Ana joined.
		otroScore = PhotonNetwork.HostInstantiate(bea, "ScorePrefab", new object[] { n, Vector3.zero, Vector3.one }).GetComponent<PhotonView>();
		otroFallos = PhotonNetwork.HostInstantiate(bea, "FailsPrefab", new object[] { n, Vector3.zero, Vector3.one }).GetComponent<PhotonView>();
		// SetStart runs as if it had arrived from the rival.
		gm.photonView.ExecuteRPC("SetStart", true);
		Host.Step();
	}

	// Waits for the song's first two notes: the first is hit (good, 50), the second missed.
	static void AciertaYFalla()
	{
		Nota[] notas = null;
		// Waits up to 5 s for two NOTA-tagged notes. The first enters button 1's good zone and the
		// Boton1 touch hits it; the second enters the destruction zone and counts as a miss.
		Assert.True(Host.RunUntil(() => (notas = Object.FindObjectsOfType(typeof(Nota)).Cast<Nota>().Where(n => n.tag == "NOTA").ToArray()).Length >= 2, 5f));
		Host.TriggerEnter(GameObject.Find("Boton1BUENO"), notas[0].collider);
		EasyTouch.RaiseTouchStart(GameObject.Find("Boton1"));
		Host.TriggerEnter(GameObject.Find("Boton1DESTRUCCION"), notas[1].collider);
	}

	[Fact]
	public void MatchWaitsForOpponentStartsWithSharedPauseExchangesScoresAndShowsResult()
	{
		Partida(false);
		Assert.NotNull(GameObject.Find("LblWaitingUser"));
		// The match is frozen while it waits for the opponent.
		Assert.Equal(0f, Time.timeScale);

		Rival(2);
		Assert.Null(GameObject.Find("LblWaitingUser"));
		Assert.Equal(0f, Time.timeScale);
		// After the rival starts, the next step shows Ana's own pause and sends SetPause true.
		// Within 10.5 s time resumes, which also sends SetPause false.
		Host.Step();
		Assert.Equal("You\nPaused the game", L("lblMsg"));
		Assert.Equal(new object[] { true }, Enviado("SetPause"));
		Assert.True(Host.RunUntil(() => Time.timeScale == 1f, 10.5f));
		Assert.Equal(new object[] { true, false }, Enviado("SetPause"));

		AciertaYFalla();
		otroScore.ExecuteRPC("SetScore", 120L);
		otroFallos.ExecuteRPC("SetFails", 3);
		Host.Run(0.1f);
		Transform mio = GameObject.Find("lScore Player1").transform;
		Assert.Equal("50", mio.GetComponent<UILabel>().text);
		// Ana is player 1, so her score label lands under Panel1 at (-185, 319, 0).
		Assert.Equal(new Vector3(-185f, 319f, 0f), mio.localPosition);
		Assert.Equal("Panel1", mio.parent.name);
		Assert.Equal(1, GameObject.Find("pbFallos Player1").GetComponent<NetworkFailBar>().GetFailsCount());
		// Ana sends her 50 points and one fail; the rival's 120 and 3 land in scorePlayer2 and
		// notesFailCount2.
		Assert.Equal(new object[] { 50L, 1 }, Enviado("SetScore").Concat(Enviado("SetFails")));
		Assert.Equal(new[] { 120, 3 }, new[] { gm.scorePlayer2, gm.notesFailCount2 });

		Assert.True(Host.RunUntil(() => gm.PopupPlayerGone.gameObject.activeSelf, 10f));
		// At the song's end 50 against 120 gives "You Loose", and Ana's own score and name are
		// listed first.
		Assert.Equal(new[] { "You Loose", "50", "120", "Ana", "Bea" },
			new[] { "lbTitle", "lbScorePlayer1", "lbScorePlayer2", "lbPlayer1", "lbPlayer2" }.Select(L));
	}

	[Theory]
	[InlineData(0L, "You Win")]
	[InlineData(50L, "No one Wins")]
	public void SecondPlayerSeesResultAgainstFirstPlayersScore(long suyo, string titulo)
	{
		Partida(true);
		Rival(1);
		AciertaYFalla();
		otroScore.ExecuteRPC("SetScore", suyo);
		Assert.True(Host.RunUntil(() => gm.PopupPlayerGone.gameObject.activeSelf, 10f));
		// As second player Ana is shown second: her 50 against Bea's 0 gives "You Win", and
		// against 50 gives "No one Wins".
		Assert.Equal(new[] { titulo, suyo.ToString(), "50", "Bea", "Ana" },
			new[] { "lbTitle", "lbScorePlayer1", "lbScorePlayer2", "lbPlayer1", "lbPlayer2" }.Select(L));
	}

	[Theory]
	[InlineData(true, "You\nPaused the game")]
	[InlineData(false, "Bea\nPaused the game")]
	public void PauseFromEitherSideShowsWhoPausedAndEndsAfterTenSeconds(bool mia, string mensaje)
	{
		Partida(false);
		Rival(2);
		Assert.True(Host.RunUntil(() => Time.timeScale == 1f, 10.5f));
		// Ana pauses with btnPAUSA; Bea's pause arrives as an RPC. Only Ana's own pause is
		// expected to show RESUME.
		if (mia) Host.Tap(GameObject.Find("btnPAUSA"));
		else gm.photonView.ExecuteRPC("SetPause", true);
		Host.Run(0.05f);
		Assert.Equal(mensaje, L("lblMsg"));
		Assert.Equal(mia, GameObject.Find("btnRESUME") != null);
		// Still paused at 9.55 s and running again by 10.15 s.
		Host.Run(9.5f);
		Assert.Equal(0f, Time.timeScale);
		Host.Run(0.6f);
		Assert.Equal(1f, Time.timeScale);
	}

	[Fact]
	public void OpponentLeavingShowsPopupThenCountdownLeavesRoomForMainMenu()
	{
		Partida(false);
		Rival(2);
		Host.Run(1f);
		// Bea leaves after 1 s. The room is kept at 9.55 s, then left with a disconnect and a
		// main-menu request by 10.15 s.
		PhotonNetwork.HostLeave(bea);
		Host.Run(0.05f);
		Assert.Equal("Bea\nhas gone", L("lbTitle"));
		Assert.Equal("Bea\nHas left the game", gm.PopupPlayerGone.GetComponent<PanelCountown>().lblMsg.text);
		Host.Run(9.5f);
		Assert.NotNull(PhotonNetwork.room);
		Host.Run(0.6f);
		Assert.Null(PhotonNetwork.room);
		Assert.False(PhotonNetwork.connected);
		Assert.Equal(new[] { "HeroMultiplayer", "MenuPrincipal" }, Host.LevelRequests);
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void RetryFromEitherSideReloadsTheLevel(bool mio)
	{
		Partida(false);
		Rival(2);
		if (mio) Host.Tap(GameObject.Find("btnRETRY"));
		else gm.photonView.ExecuteRPC("RetryingGame", true);
		// A local tap sends RetryingGame true; a received retry sends nothing.
		Assert.Equal(mio ? new object[] { true } : new object[0], Enviado("RetryingGame"));
		// The message queue stays paused until the reload step and runs again after it; MyScore
		// then points to the reloaded player 1 label.
		Assert.False(PhotonNetwork.isMessageQueueRunning);
		Host.Step();
		Assert.Equal(new[] { "HeroMultiplayer", "HeroMultiplayer" }, Host.LevelRequests);
		Assert.True(PhotonNetwork.isMessageQueueRunning);
		Assert.Equal("lScore Player1", GameMP_Manager.MyScore.name);
	}
}
