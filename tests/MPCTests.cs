/*
 * Builds the MPC scene by hand and drives it with EasyTouch touches and Host taps. It tests the
 * pads, the loop and pitch controls with the pitch wheel, the sample window, mix and microphone
 * recording to WAV, and the share panel. The constructor resets static fields and saves a sample
 * list, Construir runs inside Host.Build, and one step lets the scripts start. Fields keep the
 * built objects for the tests and helpers, with control buttons, grids and tabs keyed by type and
 * category. Recordings are checked both as files under Application.persistentDataPath and as
 * entries in the saved "samples" list.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using MiniJSON;
using StandIn;
using UnityEngine;
using Xunit;
using T = BotonControlMPC.TipoControl;
using C = Sample.CategoriaSample;

/// <summary>Jobs 12-16: the MPC scene as its scene file joins it, driven by touches and taps.</summary>
public class MPCTests : Escena
{
	MPC mpc;
	BotonMPC pad, padPitch;
	RuedaPitch rueda;
	BotonAtras atras;
	GameObject ok, okShare, fb, tw, exitShare, fbClose;
	UILabel lblShare;
	readonly Dictionary<T, BotonControlMPC> ctl = new Dictionary<T, BotonControlMPC>();
	readonly Dictionary<C, UIGrid> grid = new Dictionary<C, UIGrid>();
	readonly Dictionary<C, BotonTituloTabSamples> tab = new Dictionary<C, BotonTituloTabSamples>();
	/// <summary>
	/// LED child names, indexed by the control type's numeric value. An empty string means that
	/// control gets no LED child, and LedOn works only for controls that have one.
	/// </summary>
	static readonly string[] leds = { "ledPitch", "", "", "ledLoop", "ledLoad", "", "ledMic", "BotonRojoREC", "" };

	public MPCTests()
	{
		// These private statics would otherwise carry microphone and share state from one test
		// into the next.
		const BindingFlags S = BindingFlags.Static | BindingFlags.NonPublic;
		typeof(BotonControlMPC).GetField("grabandoMIC", S).SetValue(null, false);
		typeof(BotonShare).GetField("shareOnFB", S).SetValue(null, true);
		typeof(BotonShare).GetField("shareOnTwitter", S).SetValue(null, true);
		BotonControlMPC.nombreDispositivoMIC = null;
		Juego.versionPRO = false;
		// Saved list: one BASS sample and one DRUMS sample of 0.25 s, plus a TRACKS entry
		// "Mia.wav" of 1 s that Job13 writes to disk.
		PlayerPrefs.SetString("samples", "{\"samples\":[{\"categoria\":\"BASS\",\"titulo\":\"BajoSilencioCorto\",\"duracion\":0.25},"
			+ "{\"categoria\":\"DRUMS\",\"titulo\":\"BateriaSilencio\",\"duracion\":0.25},{\"categoria\":\"TRACKS\",\"titulo\":\"Mia.wav\",\"duracion\":1}]}");
		Host.Build(Construir);
		Host.Step();
	}

	void Construir()
	{
		mpc = Nuevo<MPC>("MPC");
		mpc.materialLEDS = new Material("led");
		mpc.materialNormal = new Material("normal");
		mpc.botonesEnPitch = new List<BotonMPC>();
		mpc.botonesCargados = new List<BotonMPC>();
		mpc.microfono = Nuevo<AudioSource>("microfono");
		mpc.backButton = Nuevo<AndroidBackButton>("AndroidBackButton");
		mpc.ventana = Nuevo<UIPanel>("ventana");
		mpc.ventana.gameObject.AddComponent<Animation>();
		mpc.panelShare = Nuevo<UIPanel>("panelShare");
		mpc.panelPostREC = Nuevo<UIPanel>("panelPostREC");
		mpc.tbNombreGrabacion = Nuevo<UIInput>("tbNombreGrabacion", mpc.panelPostREC.transform);
		// The OK button sits inside the post-recording panel. Guardar taps it after filling in the
		// name box.
		ok = Nuevo<BotonesPostREC>("OK", mpc.panelPostREC.transform).gameObject;

		// One item prefab is shared by all five category grids.
		Sample item = Host.Prefab(Nuevo<Sample>("pbItemSample"));
		item.gameObject.AddComponent<ItemSample>();
		Nuevo<UILabel>("titulo", item.transform);
		Nuevo<UILabel>("tiempo", item.transform);
		Nuevo<Preescucha>("preescucha", item.transform);
		foreach (C c in new[] { C.BASS, C.DRUMS, C.LOOPS, C.SYNTHS, C.TRACKS })
		{
			grid[c] = Nuevo<UIGrid>("gridSamples" + c, mpc.ventana.transform);
			grid[c].gameObject.AddComponent<AudioSource>();
			CargarSamplesGUI cs = grid[c].gameObject.AddComponent<CargarSamplesGUI>();
			cs.categoria = c;
			cs.pbItemSample = item.transform;
			// Each grid goes into MPC's private gridSamples field for its category, as the scene
			// file would set it.
			Campo(mpc, "gridSamples" + c, grid[c]);
			tab[c] = Nuevo<BotonTituloTabSamples>("tab" + c, mpc.ventana.transform);
			tab[c].categoria = c;
			// Only the BASS tab's background starts shown, which matches botonTabActivo.
			Nuevo<Transform>("fondo", tab[c].transform).gameObject.SetActive(c == C.BASS);
		}
		mpc.botonTabActivo = tab[C.BASS];
		atras = Nuevo<BotonAtras>("BotonAtras", mpc.ventana.transform);
		mpc.ventana.gameObject.SetActive(false);

		AudioClip tono = AudioClip.Create("tono", 44100, 1, 44100, false, false);
		// A constant 0.5 tone lasting 1 s, so a recording of it has a known first sample.
		tono.SetData(Enumerable.Repeat(0.5f, 44100).ToArray(), 0);
		pad = Pad("pad", false, tono);
		padPitch = Pad("padPitch", true, tono);
		foreach (T t in new[] { T.PITCH, T.LOOP, T.LOAD_SAMPLE, T.SHARE, T.MIC, T.REC, T.MENU })
		{
			ctl[t] = Nuevo<BotonControlMPC>(t.ToString());
			ctl[t].tipoControl = t;
			ctl[t].gameObject.AddComponent<AudioSource>();
			if (leds[(int)t] != "") Nuevo<Transform>(leds[(int)t], ctl[t].transform).gameObject.SetActive(false);
		}
		rueda = Nuevo<RuedaPitch>("RuedaPitch");
		Nuevo<Grabador>("Grabador").gameObject.AddComponent<AudioSource>();
		Nuevo<GuardarSamples>("GuardarSamples");
		Nuevo<ControladorSonido>("ControladorSonido");

		Transform share = mpc.panelShare.transform;
		fb = Toggle(Nuevo<BotonShare>("FB", share), BotonShare.TipoShare.FACEBOOK);
		tw = Toggle(Nuevo<BotonShare>("TW", share), BotonShare.TipoShare.TWITTER);
		BotonShare bOk = Nuevo<BotonShare>("OKShare", share);
		bOk.tipo = BotonShare.TipoShare.OK;
		okShare = bOk.gameObject;
		lblShare = bOk.lblShare = Nuevo<UILabel>("lblShare", share);
		exitShare = Nuevo<PanelExitShare>("PanelExitShare", share).gameObject;
		fbClose = Nuevo<BotonFBPanelClose>("close", Nuevo<UIPanel>("panelFB", share).transform).gameObject;
		// The share and post-recording panels start hidden, like the window, until a control opens
		// them.
		mpc.panelShare.gameObject.SetActive(false);
		mpc.panelPostREC.gameObject.SetActive(false);
	}

	static BotonMPC Pad(string n, bool pitch, AudioClip clip)
	{
		BotonMPC p = Nuevo<BotonMPC>(n);
		p.gameObject.AddComponent<AudioSource>();
		p.led = Nuevo<Renderer>("led", p.transform).transform;
		p.admitePitch = pitch;
		p.sample = clip;
		return p;
	}

	static GameObject Toggle(BotonShare b, BotonShare.TipoShare tipo)
	{
		b.tipo = tipo;
		// Both share targets start chosen.
		b.gameObject.AddComponent<UIToggle>().value = true;
		return b.gameObject;
	}

	static void Toca(Component c)
	{
		// Press and release in one go, with no frames between them.
		EasyTouch.RaiseTouchDown(c.gameObject);
		EasyTouch.RaiseTouchUp(c.gameObject);
	}

	static Material Led(BotonMPC p) { return p.led.renderer.sharedMaterial; }

	/// <summary>
	/// The LED is the control's first child, and it is made only where leds has a name.
	/// </summary>
	static bool LedOn(T t, MPCTests m) { return m.ctl[t].transform.GetChild(0).gameObject.activeSelf; }

	static string[] Muestras()
	{
		var l = (List<object>)((Dictionary<string, object>)Json.Deserialize(PlayerPrefs.GetString("samples")))["samples"];
		// Entries come out as "CATEGORY/title", such as "TRACKS/MiToma.wav".
		return l.Cast<Dictionary<string, object>>().Select(s => s["categoria"] + "/" + s["titulo"]).ToArray();
	}

	static byte[] Wav(string nombre) { return File.ReadAllBytes(Path.Combine(Application.persistentDataPath, nombre)); }

	void Guardar(string nombre)
	{
		mpc.tbNombreGrabacion.value = nombre;
		Host.Tap(ok);
	}

	[Fact]
	public void Job12_PadsLoopPitchWheelMenuAndSoundController()
	{
		// Pressing lights the pad and plays it, releasing leaves it playing, and a new touch
		// restarts it from 0.
		EasyTouch.RaiseTouchDown(pad.gameObject);
		Assert.True(pad.audio.isPlaying);
		Assert.Same(mpc.materialLEDS, Led(pad));
		EasyTouch.RaiseTouchUp(pad.gameObject);
		Host.Run(0.1f);
		Assert.True(pad.audio.time > 0f);
		Toca(pad);
		Assert.True(pad.audio.isPlaying);
		Assert.Equal(0f, pad.audio.time);

		// With LOOP on, a touched pad loops.
		Toca(ctl[T.LOOP]);
		Assert.True(LedOn(T.LOOP, this));
		Toca(pad);
		Assert.True(pad.audio.loop);

		// Choosing PITCH turns LOOP's LED off. A pitch pad touched then joins botonesEnPitch,
		// loops and lights up.
		Toca(ctl[T.PITCH]);
		Assert.False(LedOn(T.LOOP, this));
		Toca(padPitch);
		Assert.Equal(new[] { padPitch }, mpc.botonesEnPitch);
		Assert.True(padPitch.audio.loop);
		Assert.Same(mpc.materialLEDS, Led(padPitch));
		// Dragging right raises the pitch. Dragging left and waiting takes the wheel to its lower
		// limit, which eulerAngles reports within 0 to 360, hence 360 plus minRotZ. Ending the
		// drag resets the pitch to 1.
		EasyTouch.RaiseDrag(rueda.gameObject, new Vector2(10f, 0f));
		Assert.True(padPitch.audio.pitch > 1f);
		EasyTouch.RaiseDrag(rueda.gameObject, new Vector2(-10f, 0f));
		Host.Run(0.5f);
		Assert.Equal(360f + rueda.minRotZ, rueda.transform.eulerAngles.z, 2);
		EasyTouch.RaiseDragEnd(rueda.gameObject, new Vector2(0f, 0f));
		Assert.Equal(1f, padPitch.audio.pitch);

		Toca(ctl[T.MENU]);
		Assert.Equal(new[] { "MenuPrincipal" }, Host.LevelRequests);

		// ControladorSonido, reached through its singleton, plays, sets the pitch of and stops any
		// AudioSource passed to it.
		AudioSource fuente = Nuevo<AudioSource>("fuente");
		ControladorSonido cs = Singletone<ControladorSonido>.instance;
		cs.Play(fuente, pad.sample);
		cs.pitch(fuente, 2f);
		Assert.True(fuente.isPlaying);
		Assert.Equal(2f, fuente.pitch);
		cs.stopSound(fuente);
		Assert.False(fuente.isPlaying);
	}

	[Fact]
	public void PadRules_LoopingPadStopsOnTouch_LoopSkipsPitchPads_PitchTwiceLeavesPool_ControlOffPlaysAgain()
	{
		// LOOP does not make a pitch pad loop.
		Toca(ctl[T.LOOP]);
		Toca(pad);
		Toca(padPitch);
		Assert.False(padPitch.audio.loop);
		// A pitch pad touched twice leaves the pool and stops looping, and touching PITCH again
		// leaves no control active.
		Toca(ctl[T.PITCH]);
		Toca(pad);
		Toca(padPitch);
		Toca(padPitch);
		Assert.Empty(mpc.botonesEnPitch);
		Assert.False(padPitch.audio.loop);
		Toca(ctl[T.PITCH]);
		Assert.Null(mpc.BotonControlActivo);
		// With no control active, a second touch on a playing pad stops it and restores the normal
		// LED material.
		Toca(pad);
		Assert.True(pad.audio.isPlaying);
		Toca(pad);
		Assert.False(pad.audio.isPlaying);
		Assert.Same(mpc.materialNormal, Led(pad));
	}

	[Fact]
	public void Job13_SampleWindowTabsPreviewAndLoadingBuiltInAndOwnTracks()
	{
		// With LOAD_SAMPLE on, touching a pad opens the sample window on BASS and hides the back
		// button.
		Toca(ctl[T.LOAD_SAMPLE]);
		Toca(pad);
		Assert.True(mpc.ventana.gameObject.activeSelf);
		Assert.False(mpc.backButton.gameObject.activeSelf);
		Assert.Equal(C.BASS, mpc.categoriaActiva);
		// A step lets the grid fill its rows.
		Host.Step();
		Transform item = grid[C.BASS].transform.GetChild(0);
		// Long titles are cut to 12 characters plus "...", and 0.25 s shows as "00:00:250".
		Assert.Equal(new[] { "BajoSilencio...", "00:00:250" }, item.GetComponentsInChildren<UILabel>().Select(l => l.text));

		// Switching tabs hides the old grid and its background and shows the new tab's, with the
		// single DRUMS sample.
		Host.Tap(tab[C.DRUMS].gameObject);
		Host.Step();
		Assert.False(grid[C.BASS].gameObject.activeSelf);
		Assert.False(tab[C.BASS].transform.GetChild(0).gameObject.activeSelf);
		Assert.True(tab[C.DRUMS].transform.GetChild(0).gameObject.activeSelf);
		item = grid[C.DRUMS].transform.GetChild(0);
		Assert.Single(grid[C.DRUMS].transform);
		AudioSource previa = grid[C.DRUMS].audio;
		// The preview plays through the grid's own AudioSource, and a second tap stops it.
		Host.Tap(item.GetComponentInChildren<Preescucha>().gameObject);
		Assert.Equal("BateriaSilencio", previa.clip.name);
		Assert.True(previa.isPlaying);
		Host.Tap(item.GetComponentInChildren<Preescucha>().gameObject);
		Assert.False(previa.isPlaying);

		// Tapping the item loads its sample on the pad, closes the window with the exit animation
		// and shows the back button again.
		Host.Tap(item.gameObject);
		Assert.Equal("BateriaSilencio", pad.sample.name);
		Assert.Equal(TabSample.EstadoTab.CERRADA, mpc.estadoVentanaSamples);
		Assert.Equal("TabSamplesExit", mpc.ventana.animation.lastPlayed);
		Assert.True(mpc.backButton.gameObject.activeSelf);

		// A 1 s recording saved as Mia matches the listed "Mia.wav", and loading it from the
		// TRACKS tab gives that length.
		SavWav.Save("Mia", AudioClip.Create("mia", 44100, 1, 44100, false, false));
		Toca(pad);
		Host.Tap(tab[C.TRACKS].gameObject);
		Host.Step();
		Host.Tap(grid[C.TRACKS].transform.GetChild(0).gameObject);
		Assert.Equal(1f, pad.sample.length);
		Toca(pad);
		// The back button inside the window also closes it.
		Host.Tap(atras.gameObject);
		Assert.Equal(TabSample.EstadoTab.CERRADA, mpc.estadoVentanaSamples);
	}

	[Fact]
	public void Job14_RecordsTheMixToAValidWavAndSavesItUnderTracks()
	{
		// A non-WAV file in the folder must not reach the track list.
		File.WriteAllText(Path.Combine(Application.persistentDataPath, "notas_wav.txt"), "hola");
		// A culture whose decimal separator is a comma makes recording and saving run under
		// non-invariant formatting.
		CultureInfo.CurrentCulture = new CultureInfo("es-ES");
		Toca(ctl[T.REC]);
		Toca(pad);
		Host.Run(0.5f);
		Toca(ctl[T.REC]);
		Assert.True(mpc.panelPostREC.gameObject.activeSelf);
		byte[] w = Wav("mezcla.wav");
		// The file must hold more than the 44-byte header plus 40000 bytes of samples.
		Assert.True(w.Length > 44 + 40000);
		// Standard WAV header fields: the RIFF size at byte 4 is the file length minus 8, the data
		// size at byte 40 is the length minus 44, and bits per sample sit at byte 34.
		Assert.Equal(w.Length - 8, BitConverter.ToInt32(w, 4));
		Assert.Equal(w.Length - 44, BitConverter.ToInt32(w, 40));
		Assert.Equal(16, BitConverter.ToInt16(w, 34));
		// The first sample is the 0.5 tone at 16 bits: 0.5 × 32767 = 16383.5, stored as 16383.
		Assert.Equal(16383, BitConverter.ToInt16(w, 44));

		Guardar("MiToma");
		Assert.True(Host.RunUntil(() => Muestras().Contains("TRACKS/MiToma.wav"), 5f));
		// The saved copy has the same audio data length as the mix, and the list keeps the earlier
		// samples.
		Assert.Equal(w.Length - 44, Wav("MiToma.wav").Length - 44);
		Assert.Contains("BASS/BajoSilencioCorto", Muestras());
		Assert.DoesNotContain("TRACKS/notas_wav.txt", Muestras());
		Assert.False(mpc.panelPostREC.gameObject.activeSelf);
	}

	[Theory]
	[InlineData("")]
	[InlineData("|")]
	public void RecSaveWithoutANameSavesNothing(string nombre)
	{
		// An empty name or "|" saves no file beyond the mix and leaves the panel open.
		Toca(ctl[T.REC]);
		Host.Step();
		Toca(ctl[T.REC]);
		Guardar(nombre);
		Host.Run(0.5f);
		Assert.Equal(new[] { "mezcla.wav" }, Directory.GetFiles(Application.persistentDataPath).Select(Path.GetFileName));
		Assert.True(mpc.panelPostREC.gameObject.activeSelf);
	}

	[Fact]
	public void Job15_MicrophoneTakeStopsOnPressOrAt30sAndSaves_ThenMicAndRecStillRecord()
	{
		// Microphone input is a constant 0.25, so the saved take's first sample is 0.25 × 32767 =
		// 8191.75, stored as 8191.
		Host.FeedMicrophone(Enumerable.Repeat(0.25f, 44100).ToArray());
		Toca(ctl[T.MIC]);
		Assert.True(LedOn(T.MIC, this));
		// The microphone clip is created 30 s long.
		Assert.Equal(30f, mpc.microfono.clip.length);
		Host.Run(1.5f);
		Toca(ctl[T.MIC]);
		Assert.True(mpc.panelPostREC.gameObject.activeSelf);
		Guardar("Voz");
		Assert.True(Host.RunUntil(() => Muestras().Contains("TRACKS/Voz.wav"), 5f));
		Assert.Equal(8191, BitConverter.ToInt16(Wav("Voz.wav"), 44));
		// Saving clears the microphone clip.
		Assert.Null(mpc.microfono.clip);
		Assert.False(mpc.panelPostREC.gameObject.activeSelf);

		// Started while the first take's wait still runs: this take gets its full 30 s.
		Toca(ctl[T.MIC]);
		// Twenty-nine seconds pass without the take stopping. It then stops by itself within two
		// more seconds and turns its LED off.
		Host.Run(29f, 0.25f);
		Assert.False(mpc.panelPostREC.gameObject.activeSelf);
		Assert.True(Host.RunUntil(() => mpc.panelPostREC.gameObject.activeSelf, 2f, 0.25f));
		Assert.False(LedOn(T.MIC, this));
		Guardar("Voz2");
		Assert.True(Host.RunUntil(() => Muestras().Contains("TRACKS/Voz2.wav"), 5f));
		// A third take starts a clip and stops on a press, as the first one did.
		Toca(ctl[T.MIC]);
		Assert.NotNull(mpc.microfono.clip);
		Host.Run(1f);
		Toca(ctl[T.MIC]);
		Assert.True(mpc.panelPostREC.gameObject.activeSelf);

		// After the microphone takes, REC still records. Byte 22 of the header is the channel
		// count, which is 2 for the mix.
		Toca(ctl[T.REC]);
		Host.Step();
		Toca(ctl[T.REC]);
		Guardar("Mezcla");
		Assert.True(Host.RunUntil(() => Muestras().Contains("TRACKS/Mezcla.wav"), 5f));
		Assert.Equal(2, BitConverter.ToInt16(Wav("Mezcla.wav"), 22));
	}

	[Fact]
	public void Job16_ShareWindowTogglesOkExitAndFbPanelClose()
	{
		// SHARE opens the panel and hides the back button. OK with an empty label leaves the panel
		// open, and OK with text closes it.
		Toca(ctl[T.SHARE]);
		Assert.True(mpc.panelShare.gameObject.activeSelf);
		Assert.False(mpc.backButton.gameObject.activeSelf);
		Host.Tap(okShare);
		Assert.True(mpc.panelShare.gameObject.activeSelf);
		lblShare.text = "hola";
		Host.Tap(okShare);
		Assert.False(mpc.panelShare.gameObject.activeSelf);
		Assert.True(mpc.backButton.gameObject.activeSelf);

		Toca(ctl[T.SHARE]);
		// The exit panel closes the share window, and the Facebook close button hides its own
		// parent panel.
		Host.Tap(exitShare);
		Assert.False(mpc.panelShare.gameObject.activeSelf);
		Host.Tap(fbClose);
		Assert.False(fbClose.transform.parent.gameObject.activeSelf);
	}

	[Theory]
	[InlineData(true, false, true)]
	[InlineData(false, true, true)]
	[InlineData(false, false, false)]
	public void ShareOkClosesOnlyWithATargetChosen(bool enFB, bool enTwitter, bool cierra)
	{
		Toca(ctl[T.SHARE]);
		// Each tap clears one target, and OK closes the panel only if at least one target is still
		// chosen.
		if (!enFB) Host.Tap(fb);
		if (!enTwitter) Host.Tap(tw);
		Assert.Equal(enFB, fb.GetComponent<UIToggle>().value);
		lblShare.text = "hola";
		Host.Tap(okShare);
		Assert.Equal(!cierra, mpc.panelShare.gameObject.activeSelf);
	}
}
