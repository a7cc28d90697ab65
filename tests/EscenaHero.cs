// Builds the game scene as its scene file holds it: Juego, Hero with its panels and labels,
// Reproductor with its lane and calibration prefabs, the lanes' Boton and Sensors, the HUD.
using StandIn;
using UnityEngine;

/// <summary>
/// Builds the objects of the game scene for the tests and wires each script's fields to the objects
/// that the scene file would give it. Canciones fills the shared Amateur and Pro arrays first.
/// Construir reads those arrays into the song list and expects Juego.cancionSeleccionada to be set
/// already. Registrar hands Construir to Host, so loading "Hero" or "HeroMultiplayer" runs it. The
/// single-player build stops after the next-song button, and the multiplayer build goes on to add
/// the networking objects and popups.
/// </summary>
public static class EscenaHero
{
	/// <summary>
	/// Every builder and test shares these. Canciones replaces both arrays, so a scene built later
	/// picks up whatever the last call made.
	/// </summary>
	public static Cancion[] Amateur, Pro;

	// Canciones(segundos, n): n amateur and n pro song prefabs (the first titled "Jingle Bells") with silent clips of `segundos`.
	public static void Canciones(float segundos, int n = 2)
	{
		Amateur = new Cancion[n]; Pro = new Cancion[n];
		for (int i = 0; i < n; i++)
		{
			// Suffix for titles and names: "" for the first song, then " 2", " 3" and so on. With
			// n = 3 the amateur titles are "Jingle Bells", "Jingle Bells 2" and "Jingle Bells 3".
			string t = i == 0 ? "" : " " + (i + 1);
			Amateur[i] = Crear("JingleBells" + t, t, "JingleBells", segundos);
			Pro[i] = Crear("JingleBellsPro" + t, t, "JingleBells_Pro", segundos);
		}
	}

	static Cancion Crear(string nombre, string t, string fichero, float segundos)
	{
		Cancion c = Host.Prefab(new GameObject(nombre).AddComponent<Cancion>());
		c.titulo = "Jingle Bells" + t;
		// Every song of one difficulty shares one chart file name; only the title and the prefab
		// name differ.
		c.nombreFichero = fichero;
		// Mono clip at 44100 samples per second, so its length in seconds equals segundos. For
		// example, 30 s gives 1,323,000 samples, and the int cast drops any fractional sample.
		c.clip = AudioClip.Create("cancion", (int)(segundos * 44100), 1, 44100, false, false);
		return c;
	}

	// Registrar(multi): registers "Hero" (multi: "HeroMultiplayer", with GameMP_Manager, PhotonView, ListaCancionesMP on "_Code") built by Construir(multi).
	public static void Registrar(bool multi = false)
	{
		// The lambda captures multi, so every load of the registered scene rebuilds the same
		// variant.
		Host.RegisterScene(multi ? "HeroMultiplayer" : "Hero", () => Construir(multi));
	}

	public static T N<T>(string nombre, Component padre = null) where T : Component
	{
		GameObject go = new GameObject(nombre);
		if (padre != null) go.transform.parent = padre.transform;
		// A new GameObject already has a Transform, so asking for Transform returns that one
		// instead of adding another.
		return go.GetComponent<T>() ?? go.AddComponent<T>();
	}

	static UISprite Etiqueta(string nombre, Component padre = null)
	{
		UISprite s = N<UISprite>(nombre, padre);
		s.gameObject.AddComponent<Animation>();
		return s;
	}

	public static Transform PrefabNota(string nombre, string tag)
	{
		GameObject go = new GameObject(nombre);
		go.tag = tag;
		go.AddComponent<Collider>();
		Nota n = go.AddComponent<Nota>();
		ColorRayo rayo = N<ColorRayo>("rayo", go.transform);
		rayo.tag = "RAYO_NOTA";
		rayo.gameObject.AddComponent<Collider>();
		rayo.gameObject.AddComponent<Renderer>();
		rayo.colores = new[] { new Material("rojo"), new Material("azul") };
		rayo.gameObject.SetActive(false);
		n.rayo = rayo.transform;
		// Notes start at height 2. JuegoTests.Proxima measures fall time as (2 − y) / velocidad,
		// so the two values must agree.
		go.transform.position = new Vector3(0f, 2f, 0f);
		return Host.Prefab(go).transform;
	}

	// Construir(multi): the scene's objects, run inside Host.Build or a registered builder, after Juego.cancionSeleccionada is set (multi: as Registrar).
	public static void Construir(bool multi = false)
	{
		Hero hero = N<Hero>("Hero");
		hero.materialLedNormal = new Material("ledNormal");
		hero.materialLedIluminado = new Material("ledIluminado");
		hero.pnlPausa = N<UIPanel>("PanelPausa");
		hero.pnlFinPartida = N<UIPanel>("PanelFinPartida");
		hero.pnlGameOver = N<UIPanel>("PanelGameOver");
		hero.pnlPlayer2 = N<UIPanel>("PanelPlayer2");
		N<Botones>("btnPLAY", hero.pnlPlayer2).tipo = Botones.TipoBoton.PLAY;
		// The PLAY button is made before its panel is hidden, so it stays an inactive child until
		// the panel is shown.
		hero.pnlPlayer2.gameObject.SetActive(false);
		hero.lblPerfect = Etiqueta("lblPerfect");
		hero.lblGood = Etiqueta("lblGood");
		hero.lblBad = Etiqueta("lblBad");
		hero.lblComboX2 = Etiqueta("lblComboX2");
		hero.lblComboX10 = Etiqueta("lblComboX10");

		Reproductor rep = N<Reproductor>("Reproductor");
		rep.gameObject.AddComponent<AudioSource>();
		rep.sonidoError = AudioClip.Create("error", 441, 1, 44100, false, false);
		rep.lblTiempo = N<GUIText>("lblTiempo");
		rep.lblTiempoReal = N<GUIText>("lblTiempoReal");
		rep.pbNotaCalibracion = PrefabNota("NotaCalibracion", "CALIBRACION");
		N<Sensor>("SensorCalibrado").tipo = Sensor.TipoSensor.CALIBRADO;
		Transform particulas = N<ParticleAnimator>("Particulas").transform;
		Host.Prefab(particulas);
		Transform[] notas = new Transform[4];
		for (int i = 0; i < 4; i++)
		{
			Boton b = N<Boton>("Boton" + (i + 1));
			N<Renderer>("LED", b).tag = "LED";
			b.particulasNotaBuena = particulas;
			// Sensors are created in the order a falling note meets them, and each is named after
			// its button and type, such as "Boton1PERFECT".
			b.sensorPreFallo = Zona(b, Sensor.TipoSensor.PRE_FALLO);
			b.sensorPreBueno = Zona(b, Sensor.TipoSensor.BUENO);
			b.sensorPerfect = Zona(b, Sensor.TipoSensor.PERFECT);
			b.sensorPostBueno = Zona(b, Sensor.TipoSensor.BUENO);
			b.sensorPostFallo = Zona(b, Sensor.TipoSensor.POST_FALLO);
			b.sensorDestruccion = Zona(b, Sensor.TipoSensor.DESTRUCCION);
			// One note prefab per lane, named "Nota1" to "Nota4". The digit at index 4 is how
			// tests map a note back to its button.
			notas[i] = PrefabNota("Nota" + (i + 1), "NOTA");
		}
		rep.pbNotaCarril1 = notas[0];
		rep.pbNotaCarril2 = notas[1];
		rep.pbNotaCarril3 = notas[2];
		rep.pbNotaCarril4 = notas[3];

		AndroidBackButton back = N<AndroidBackButton>("AndroidBackButton");
		back.tipo = AndroidBackButton.TipoAccion.POPUP_PAUSE;
		Juego j = N<Juego>("Juego");
		j.backButton = back;
		j.lbFails = N<UILabel>("lbFails");
		j.lbPuntos = N<UILabel>("lbPuntos");
		j.lbPlayer = N<UILabel>("lbPlayer");
		j.lbPlayer.gameObject.SetActive(false);
		j.lbScoreGameOver = N<UILabel>("lbScoreGameOver", hero.pnlGameOver);
		j.lbPlayer1 = N<UILabel>("lbPlayer1", hero.pnlFinPartida);
		j.lbPlayer2 = N<UILabel>("lbPlayer2", hero.pnlFinPartida);
		j.lbScorePlayer1 = N<UILabel>("lbScorePlayer1", hero.pnlFinPartida);
		j.lbScorePlayer2 = N<UILabel>("lbScorePlayer2", hero.pnlFinPartida);
		j.lbEstrella1 = N<UISprite>("lbEstrella1", hero.pnlFinPartida);
		j.lbEstrella2 = N<UISprite>("lbEstrella2", hero.pnlFinPartida);
		j.lbEstrella3 = N<UISprite>("lbEstrella3", hero.pnlFinPartida);
		// Second-player labels and all three stars start inactive. Tests count the stars earned by
		// which ones GameObject.Find can see afterwards.
		foreach (Component c in new Component[] { j.lbPlayer2, j.lbScorePlayer2, j.lbEstrella1, j.lbEstrella2, j.lbEstrella3 })
			c.gameObject.SetActive(false);

		Jugador jugador = N<Jugador>("Jugador");
		jugador.lblPuntuacion = N<UILabel>("lblPuntuacion");
		jugador.gtNotasFalladas = N<GUIText>("gtNotasFalladas");
		jugador.gtCombos = N<GUIText>("gtCombos");
		jugador.gtPerfects = N<GUIText>("gtPerfects");
		N<UISlider>("pbCancion").gameObject.AddComponent<BarraProgresoCancion>();
		N<UISlider>("pbFallos").gameObject.AddComponent<BarraProgresoFallos>();
		N<BPM>("BPM");
		N<GUIText>("TiempoReal").gameObject.AddComponent<TiempoReal>();
		N<DetenerMusicaEnPausa>("DetenerMusicaEnPausa", hero.pnlPausa).rep = rep;
		foreach (Botones.TipoBoton t in new[] { Botones.TipoBoton.PAUSA, Botones.TipoBoton.RESUME, Botones.TipoBoton.RETRY, Botones.TipoBoton.MENU_PPAL })
		{
			Botones b = N<Botones>("btn" + t);
			b.tipo = t;
			b.backButtonHero = back;
		}
		// The song list's object name differs per variant, and tests look it up by that name.
		ListaCancionesMP lista = N<ListaCancionesMP>(multi ? "_Code" : "_ListaCanciones");
		lista.cAmateur = Amateur;
		lista.cPro = Pro;
		// Single-player ends here with the next-song button; everything below is built only for
		// the multiplayer scene.
		if (!multi) { N<BotonNextSongSP>("btnNextSong"); return; }
		lista.gameObject.AddComponent<PhotonView>();
		j.MP_GameMngr = lista.gameObject.AddComponent<GameMP_Manager>();
		j.MP_GameMngr.PopupPlayerGone = N<UIPanel>("PopupPlayerGone");
		N<UILabel>("lbTitle", j.MP_GameMngr.PopupPlayerGone);
		j.MP_GameMngr.PopupPlayerLostFocus = N<UIPanel>("PopupPlayerLostFocus");
		N<UILabel>("lblPlayer", N<UIPanel>("Panel1"));
		N<UILabel>("lblPlayer", N<UIPanel>("Panel2"));
		N<UILabel>("LblRoom");
		N<UILabel>("LblWaitingUser");
	}

	static Sensor Zona(Boton b, Sensor.TipoSensor tipo)
	{
		// Both BUENO sensors of a button get the same name, so tests reach them through the Boton
		// fields rather than by name.
		Sensor s = N<Sensor>(b.name + tipo);
		s.tipo = tipo;
		s.boton = b;
		return s;
	}
}
