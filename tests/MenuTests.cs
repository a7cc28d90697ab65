/*
 * Drives the main menu scene through the test host. Menu registers a builder for "MenuPrincipal"
 * and then loads it; the builder wires the menu music and radio audio sources, the lost-connection
 * popup, a loading spinner, the three panels, the radio's meter, error message and link, the
 * Android back button, and one Botones per TipoBoton value. The tests tap buttons by type through
 * the botones map and press Escape through Atras. They then check panel visibility, audio state
 * and the scenes the host was asked to load. Emisora serves an endless HTTP stream on loopback, so
 * the radio plays without reaching outside the machine.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using StandIn;
using UnityEngine;
using Xunit;
using B = Botones.TipoBoton;

/// <summary>Jobs 3 and 4: the main menu and its radio, as the "MenuPrincipal" scene joins them.</summary>
public class MenuTests : Escena
{
	/// <summary>
	/// Set by the scene builder; each Menu call replaces them with the objects of the newly built
	/// scene.
	/// </summary>
	GameObject mpal, multi, radio, error, spinner, popup, back, link;
	AudioSource musica, radioAS;
	UISlider medidor;
	/// <summary>
	/// Filled through the indexer, so a second Menu call overwrites each entry with the new scene's
	/// button instead of throwing on a duplicate key.
	/// </summary>
	readonly Dictionary<B, Botones> botones = new Dictionary<B, Botones>();

	/// <summary>
	/// A non-null url replaces every button's url; null keeps whatever each button already holds,
	/// through the ?? in the loop.
	/// </summary>
	void Menu(string url = null)
	{
		Host.RegisterScene("MenuPrincipal", () => {
			musica = Nuevo<AudioSource>("SonidoMenu");
			// 44100 samples at 44100 Hz make a one-second stereo clip, so the music source has
			// something to play and loop.
			musica.clip = AudioClip.Create("menu", 44100, 2, 44100, false, false);
			musica.loop = true;
			radioAS = Nuevo<AudioSource>("RadioAS");
			popup = Nuevo<UIPanel>("PopupLostConnection").gameObject;
			// Starts hidden; the first test expects the menu to show it on the first load and to
			// leave it hidden on the second.
			popup.SetActive(false);
			Nuevo<MenuPpal>("MenuPpal").PopupLostConnection = popup.GetComponent<UIPanel>();
			GameObject loading = Nuevo<popupLoading>("Loading").gameObject;
			// The first test checks the Loading tag and the spinner child, which starts inactive,
			// after the taps that change scene.
			loading.tag = "Loading";
			spinner = new GameObject("Spinner");
			spinner.transform.parent = loading.transform;
			spinner.SetActive(false);
			mpal = new GameObject("PanelMPpal");
			multi = new GameObject("PanelMultiplayer");
			multi.SetActive(false);
			radio = new GameObject("PanelRadio");
			// The radio's children are all created while the panel is active; the panel is
			// deactivated only once they exist.
			Nuevo<RadioBackButton>("RadioBack", radio.transform);
			RadioErrorMsg err = Nuevo<RadioErrorMsg>("ErrorPanel", radio.transform);
			err.ErrorMsg = error = new GameObject("ErrorMsg");
			error.transform.parent = err.transform;
			medidor = Nuevo<UISlider>("Medidor", radio.transform);
			medidor.gameObject.AddComponent<SliderRandomizer>();
			Nuevo<UISprite>("Foreground", medidor.transform);
			link = Nuevo<RadioLink>("RadioLink", radio.transform).gameObject;
			radio.SetActive(false);
			AndroidBackButton abb = Nuevo<AndroidBackButton>("AndroidBackButton");
			abb.Panel_MPpal = mpal;
			abb.Panel_Multiplayer_MPpal = multi;
			back = abb.gameObject;
			foreach (B t in Enum.GetValues(typeof(B)))
			{
				// The CREATE_SOUND button is named "Button3Radio"; every other button takes its
				// enum value's name.
				Botones b = botones[t] = Nuevo<Botones>(t == B.CREATE_SOUND ? "Button3Radio" : t.ToString());
				b.tipo = t;
				b.Panel_MPpal = mpal;
				b.Panel_Multiplayer = multi;
				b.Panel_Radio = radio;
				// Copies the url on each button, but only the CREATE_SOUND taps in these tests
				// make use of it.
				b.url = url ?? b.url;
			}
		});
		Host.LoadLevel("MenuPrincipal");
		Host.Step();
	}

	void Toca(B t) { Host.Tap(botones[t].gameObject); }

	static void Atras() { Host.PressKey(KeyCode.Escape); Host.Step(); }

	[Fact]
	public void MenuResetsModesButtonsNavigateAndBackKeyQuits()
	{
		// Leftover match state from before the load. The menu is expected to clear it:
		// isMultiplayer ends false, and turn plus scorePlayer1 must sum to 0.
		Juego.isMultiplayer = true;
		Juego.turn = 1;
		Juego.scorePlayer1 = 5;
		Juego.iLeaveRoom = false;
		Menu();
		Assert.False(Juego.isMultiplayer);
		Assert.Equal(0, Juego.turn + Juego.scorePlayer1);
		Assert.True(popup.activeSelf);
		Assert.True(musica.isPlaying);

		Toca(B.MULTIPLAYER_MPPAL);
		Assert.True(multi.activeSelf && !mpal.activeSelf);
		Toca(B.BACK);
		Assert.True(mpal.activeSelf && !multi.activeSelf);
		Toca(B.MULTIPLAYER_MPPAL);
		// Escape on the multiplayer panel goes back to the main panel without quitting; only the
		// second Escape, on the main panel, requests a quit.
		Atras();
		Assert.True(mpal.activeSelf && !multi.activeSelf);
		Assert.False(Host.QuitRequested);
		Atras();
		Assert.True(Host.QuitRequested);

		Assert.False(spinner.activeSelf);
		// The eleven taps match the eleven expected scene names in order, e.g. PLAY_MENU_PPAL to
		// "SeleccionCancion" and MULTIPLAYER_PHOTON to "MenuMultiplayer".
		B[] tipos = { B.PLAY_MENU_PPAL, B.OPCIONES, B.SCORES, B.CREDITS, B.PLAY, B.MENU_PPAL, B.RETRY, B.BACK_TO_MPC, B.IR_A_INSTRUCCIONES_MPC, B.MULTIPLAYER_LOCAL, B.MULTIPLAYER_PHOTON };
		foreach (B t in tipos) Toca(t);
		Assert.Equal(new[] { "SeleccionCancion", "Settings", "ScoresGooglePlay", "Credits", "Hero", "MenuPrincipal", "Hero", "MPC", "InstruccionesMPC", "SeleccionCancion", "MenuMultiplayer" }, Host.LevelRequests);
		Assert.True(spinner.activeSelf);
		// After the final MULTIPLAYER_PHOTON tap, isMultiplayer2 is set while isMultiplayer stays
		// false.
		Assert.True(!Juego.isMultiplayer && Juego.isMultiplayer2);

		// This second load starts from isMultiplayer false and isMultiplayer2 true. Both flags end
		// false, and unlike the first load the popup stays hidden.
		Menu();
		Assert.False(Juego.isMultiplayer || Juego.isMultiplayer2);
		Assert.False(popup.activeSelf);
	}

	[Theory]
	[InlineData(AndroidBackButton.TipoAccion.MENU_PPAL, "MenuPrincipal")]
	[InlineData(AndroidBackButton.TipoAccion.MPC, "MPC")]
	[InlineData(AndroidBackButton.TipoAccion.BACK, "MenuPrincipal")]
	public void BackKeyAsksForItsScene(AndroidBackButton.TipoAccion tipo, string escena)
	{
		// Builds only a back button with the given action, so a single Escape should produce
		// exactly one scene request.
		Host.Build(() => Nuevo<AndroidBackButton>("AndroidBackButton").tipo = tipo);
		Atras();
		Assert.Equal(new[] { escena }, Host.LevelRequests);
	}

	[Fact]
	public void RadioPlaysTheStreamMovesTheMeterAndStops()
	{
		using (Emisora emisora = new Emisora())
		{
			Menu(emisora.url);
			Toca(B.CREATE_SOUND);
			Assert.True(radio.activeSelf);
			Assert.False(musica.isPlaying);
			// Runs 2.1 seconds of simulated time before expecting exactly one request to the
			// stream.
			Host.Run(2.1f);
			Assert.Equal(1, emisora.peticiones);
			Assert.True(radioAS.isPlaying);
			Assert.False(error.activeSelf || back.activeSelf);
			Assert.True(Host.RunUntil(() => medidor.value > 0.05f, 5f));

			// A second tap on the same button stops the radio and resumes the menu music. Five
			// seconds later the meter is expected back between 0 and 0.01.
			Toca(B.CREATE_SOUND);
			Assert.False(radioAS.isPlaying);
			Assert.True(musica.isPlaying);
			Host.Run(5f);
			Assert.InRange(medidor.value, 0f, 0.01f);

			Host.Tap(link);
			Assert.Equal(new[] { link.GetComponent<RadioLink>().url }, Host.OpenedUrls);
			// Escape inside the radio closes it and reactivates the back-button object without
			// requesting a quit.
			Atras();
			Assert.False(radio.activeSelf);
			Assert.True(back.activeSelf);
			Assert.False(Host.QuitRequested);
		}
	}

	[Fact]
	public void FailingAddressShowsTheErrorAndBackButtonClosesTheRadio()
	{
		// Puerto releases its port before returning, and nothing listens on it here, so the stream
		// request fails.
		Menu("http://127.0.0.1:" + Emisora.Puerto() + "/");
		Toca(B.CREATE_SOUND);
		Host.Run(2.1f);
		Assert.True(error.activeSelf);
		Assert.False(radioAS.isPlaying);

		Toca(B.BACK);
		Assert.False(radio.activeSelf);
		Assert.True(back.activeSelf && musica.isPlaying);
		// Reopening the radio is expected to clear the earlier error.
		Toca(B.CREATE_SOUND);
		Assert.True(radio.activeSelf);
		Assert.False(error.activeSelf);
	}
}

/// <summary>A radio on this machine: every request gets a stream that never ends.</summary>
sealed class Emisora : IDisposable
{
	readonly HttpListener oyente = new HttpListener();
	/// <summary>
	/// Each Emisora takes a fresh free loopback port at construction.
	/// </summary>
	public readonly string url = "http://127.0.0.1:" + Puerto() + "/";
	/// <summary>
	/// Written on the listener thread and read on the test thread; volatile keeps those reads
	/// current.
	/// </summary>
	public volatile int peticiones;

	public Emisora()
	{
		oyente.Prefixes.Add(url);
		oyente.Start();
		// Background thread, so it cannot keep the test process alive.
		new Thread(() => {
			try
			{
				// Each request gets 4096 zero bytes, chunked and flushed, and the response is
				// never closed, so the stream stays open. Dispose's Close makes GetContext throw,
				// which ends the loop inside the empty catch.
				for (;;)
				{
					HttpListenerResponse r = oyente.GetContext().Response;
					peticiones++;
					r.SendChunked = true;
					r.OutputStream.Write(new byte[4096]);
					r.OutputStream.Flush();
				}
			}
			catch (Exception) { }
		}) { IsBackground = true }.Start();
	}

	public static int Puerto()
	{
		// Port 0 lets the OS choose a free loopback port; the port is read back and the listener
		// is stopped so the caller can bind it.
		TcpListener l = new TcpListener(IPAddress.Loopback, 0);
		l.Start();
		int p = ((IPEndPoint)l.LocalEndpoint).Port;
		l.Stop();
		return p;
	}

	public void Dispose() { oyente.Close(); }
}
