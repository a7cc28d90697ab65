/*
 * These tests exercise the settings, skin picker and scores screens by building each scene in code
 * through StandIn.Host, then stepping, running, tapping or pressing keys. Results are read back
 * from PlayerPrefs, the static Juego fields, Host.LevelRequests and
 * GooglePlayManager.shownLeaderBoards. These are shared static stores, so each test sets the
 * values it depends on before acting. Each scene is built and then stepped once before any input
 * is given.
 */
using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;
using S = InfoSkin.Skin;

/// <summary>Jobs 17, 18 and 19: settings, skins and the scores screens.</summary>
public class AjustesTests : Escena
{
	/// <summary>
	/// Builds a looping sprite-sheet animation on a UISprite. Its current frame can then be read as
	/// the sprite name, which is what Fotograma returns.
	/// </summary>
	static SpriteSheetNGUI Altavoz(string nombre)
	{
		SpriteSheetNGUI s = Nuevo<UISprite>(nombre).gameObject.AddComponent<SpriteSheetNGUI>();
		s.IsLoop = true;
		return s;
	}

	static string Fotograma(SpriteSheetNGUI s) { return s.GetComponent<UISprite>().spriteName; }

	[Fact]
	public void SettingsAreSavedFollowedAndReadBackAtStart()
	{
		UISlider volumen = null;
		UIToggle vibrar = null, bajo = null;
		AudioSource[] fuentes = null;
		SpriteSheetNGUI[] altavoces = null;
		Host.Build(() => {
			volumen = Nuevo<UISlider>("Volumen");
			volumen.gameObject.AddComponent<SaveMusicSlider>();
			fuentes = new[] { Nuevo<AudioSource>("Musica"), Nuevo<AudioSource>("Efectos") };
			foreach (AudioSource f in fuentes) f.gameObject.AddComponent<UpdateAudioVolume>();
			vibrar = Nuevo<UIToggle>("Vibrar");
			vibrar.gameObject.AddComponent<SaveVibrateCheck>();
			bajo = Nuevo<UIToggle>("BajoRendimiento");
			LowPerformance lp = bajo.gameObject.AddComponent<LowPerformance>();
			altavoces = new[] { lp.SpeakerLeft = Altavoz("AltavozI"), lp.SpeakerRight = Altavoz("AltavozD") };
		});
		Host.Step();
		volumen.value = 0.3f;
		Assert.Equal(0.3f, PlayerPrefs.GetFloat("volumen_general"));
		// The audio sources are checked after a further step, not right after the slider change.
		Host.Step();
		Assert.All(fuentes, f => Assert.Equal(0.3f, f.volume));

		Host.Tap(vibrar.gameObject);
		Host.Tap(bajo.gameObject);
		// The stored strings and the static flags are asserted as opposites. The vibrate toggle
		// saves "True" while Juego.vibrate ends false, and low performance saves "False" while
		// Juego.lowPerformance ends true.
		Assert.Equal("True", PlayerPrefs.GetString("vibrate"));
		Assert.Equal("False", PlayerPrefs.GetString("low_performance"));
		Assert.False(Juego.vibrate);
		Assert.True(Juego.lowPerformance);
		// With low performance on, the speaker frames taken after one second of run time must be
		// unchanged after another second.
		Host.Run(1f);
		string[] quietos = altavoces.Select(Fotograma).ToArray();
		Host.Run(1f);
		Assert.Equal(quietos, altavoces.Select(Fotograma));

		// The statics are set to the opposite of the saved values, so the assertions only pass if
		// PrimeraEscena.Cargar restores them from PlayerPrefs.
		Juego.volumen = 1f;
		Juego.vibrate = true;
		Juego.lowPerformance = false;
		PrimeraEscena.Cargar();
		Host.Step();
		Assert.Equal(0.3f, Juego.volumen);
		Assert.False(Juego.vibrate);
		Assert.True(Juego.lowPerformance);
	}

	[Fact]
	public void ArrowsWalkTheSkinsStopAtTheEndsAndOkSavesTheChoice()
	{
		// Skins are the casts 0, 1 and 2, with Green first and Blue last. Starting on Red should
		// therefore center the middle item once the Skins scene opens.
		Juego.skin = S.Red;
		Material[] materiales = { new Material("verde"), new Material("rojo"), new Material("azul") };
		BotonDireccionSkin izq = null, der = null;
		BotonOkSkin ok = null;
		UICenterOnChild centro = null;
		Host.RegisterScene("Skins", () => {
			UIDraggablePanel panel = Nuevo<UIDraggablePanel>("Panel");
			panel.gameObject.AddComponent<UIPanel>();
			centro = Nuevo<UICenterOnChild>("Grid", panel.transform);
			for (int i = 0; i < 3; i++)
			{
				InfoSkin s = Nuevo<InfoSkin>("Skin" + i, centro.transform);
				s.skinName = (S)i;
				s.transform.localPosition = new Vector3(100 * i, 0, 0);
				s.gameObject.AddComponent<UISprite>();
			}
			foreach (BotonDireccionSkin.Direction d in new[] { BotonDireccionSkin.Direction.Left, BotonDireccionSkin.Direction.Right })
			{
				BotonDireccionSkin f = Nuevo<BotonDireccionSkin>(d.ToString());
				f.direcction = d;
				f.draggablePanel = panel;
				f.center = centro;
				f.firstSprite = centro.GetComponentInChildren<UISprite>();
				f.firstSkin = S.Green;
				f.lastSkin = S.Blue;
				f.isInitializator = d == BotonDireccionSkin.Direction.Right;
				if (f.isInitializator) der = f; else izq = f;
			}
			ok = Nuevo<BotonOkSkin>("Ok");
			ok.center = centro;
		});
		Host.RegisterScene("SeleccionCancion", () => Nuevo<Renderer>("Fondo").gameObject.AddComponent<BackgroudSkin>().skins = materiales);
		Host.Build(() => Nuevo<BotonSkin>("BotonSkin"));
		Host.Tap(GameObject.Find("BotonSkin"));
		Host.Step();
		Host.Step();
		Assert.Equal(S.Red, centro.centeredObject.GetComponent<InfoSkin>().skinName);

		// This traces the clamping from Red. Right gives Blue and a second right stays on Blue.
		// Left goes to Red, then Green, and then stays on Green. Right then goes to Red and
		// finally Blue.
		foreach (var (flecha, skin) in new[] { (der, S.Blue), (der, S.Blue), (izq, S.Red), (izq, S.Green), (izq, S.Green), (der, S.Red), (der, S.Blue) })
		{
			Host.Tap(flecha.gameObject);
			Assert.Equal(skin, centro.centeredObject.GetComponent<InfoSkin>().skinName);
		}
		Host.Tap(ok.gameObject);
		// Blue is saved as its int value 2, and the background in SeleccionCancion then takes
		// materiales[2].
		Assert.Equal(2, PlayerPrefs.GetInt("skinSelected"));
		Assert.Equal(S.Blue, Juego.skin);
		Assert.Equal(new[] { "Skins", "SeleccionCancion" }, Host.LevelRequests);
		Host.Step();
		Assert.Same(materiales[2], GameObject.Find("Fondo").renderer.material);
	}

	[Fact]
	public void ScoresListBoardsOpenWhenSignedInAndBackSteps()
	{
		// guardarScores must write the five entries to the keys score1 through score5 in order.
		Juego.scores = new[] { "500", "400", "300", "200", "100" };
		CargadorJuego.guardarScores();
		Assert.Equal(Juego.scores, Enumerable.Range(1, 5).Select(i => PlayerPrefs.GetString("score" + i)));
		GameObject ppal = null, amateur = null, pro = null;
		UILabel lista = null;
		Host.Build(() => {
			ppal = new GameObject("PanelPpal");
			amateur = new GameObject("PanelAmateur");
			pro = new GameObject("PanelPro");
			lista = Nuevo<UILabel>("Scores", ppal.transform);
			lista.gameObject.AddComponent<Scores>();
			foreach (BotonesScoresSelect.TipoBoton t in new[] { BotonesScoresSelect.TipoBoton.AMATEUR, BotonesScoresSelect.TipoBoton.PRO })
			{
				BotonesScoresSelect s = Nuevo<BotonesScoresSelect>(t.ToString(), ppal.transform);
				s.tipo = t;
				s.panelAmateur = amateur;
				s.panelPro = pro;
			}
			// Fourteen song buttons are made: the first seven under the amateur panel and the next
			// seven under the pro panel. Each takes the song index i % 7.
			for (int i = 0; i < 14; i++)
			{
				BotonesScores b = Nuevo<BotonesScores>("Cancion" + i, (i < 7 ? amateur : pro).transform);
				b.tipo = (BotonesScores.TipoBoton)(i % 7);
				b.isProSong = i >= 7;
			}
			Nuevo<BotonesScores>("Volver", ppal.transform).tipo = BotonesScores.TipoBoton.BACK;
			BotonesScoresBack atras = Nuevo<BotonesScoresBack>("Atras");
			AndroidBackButtonScores tecla = atras.gameObject.AddComponent<AndroidBackButtonScores>();
			atras.Panel_Ppal = tecla.Panel_Ppal = ppal;
			atras.Panel_Amateur = tecla.Panel_Amateur = amateur;
			atras.Panel_Pro = tecla.Panel_Pro = pro;
		});
		Host.Step();
		// Each score is listed with its 1-based rank, a period, three spaces and a trailing
		// newline.
		Assert.Equal("1.   500\n2.   400\n3.   300\n4.   200\n5.   100\n", lista.text);
		Assert.False(amateur.activeSelf || pro.activeSelf);
		// Tapping a song before connecting shows no leaderboard.
		Host.Tap(amateur.transform.GetChild(0).gameObject);
		Assert.Empty(GooglePlayManager.shownLeaderBoards);

		SA_Singleton<GooglePlayConnection>.instance.connect();
		Host.Tap(GameObject.Find("AMATEUR"));
		Assert.True(amateur.activeSelf && !ppal.activeSelf);
		foreach (Transform c in amateur.transform) Host.Tap(c.gameObject);
		Host.Tap(GameObject.Find("Atras"));
		Assert.True(ppal.activeSelf && !amateur.activeSelf);
		Host.Tap(GameObject.Find("PRO"));
		Assert.True(pro.activeSelf && !ppal.activeSelf);
		foreach (Transform c in pro.transform) Host.Tap(c.gameObject);
		// The Escape key is handled by AndroidBackButtonScores, and its effect is only checked
		// after a step.
		Host.PressKey(KeyCode.Escape);
		Host.Step();
		Assert.True(ppal.activeSelf && !pro.activeSelf);
		string[] c7 = { "adeste_fideles", "deck_the_hall", "silent_night", "jingle_bells", "el_chiquirritin", "mustang", "sit_down" };
		// All seven amateur songs give "_amateur" ids. In the pro panel only the first five give
		// "_pro", while mustang and sit_down still give "_amateur".
		Assert.Equal(c7.Select(c => "leaderboard_" + c + "_amateur").Concat(c7.Select((c, i) => "leaderboard_" + c + (i < 5 ? "_pro" : "_amateur"))), GooglePlayManager.shownLeaderBoards);

		Host.Tap(GameObject.Find("Atras"));
		Host.Tap(GameObject.Find("Volver"));
		Host.PressKey(KeyCode.Escape);
		Host.Step();
		// Three menu requests are expected: Atras tapped while the main panel is open, the Volver
		// button, and Escape on the main panel.
		Assert.Equal(new[] { "MenuPrincipal", "MenuPrincipal", "MenuPrincipal" }, Host.LevelRequests);
	}
}
