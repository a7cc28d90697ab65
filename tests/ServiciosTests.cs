/*
 * Checks the Google Play connection, interstitial timing, the ad listener's end panels, the
 * banner, the video hook on one level, the rate popup and several menu effects. Each test builds a
 * small scene through Host.Build or a registered scene. Results are read from host-side state: the
 * log, ad wrapper flags, PlayerPrefs, the list of shown popups and object counts.
 */
using System;
using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>Jobs 20 to 23: Google Play, ads, the rate popup and the effects.</summary>
public class ServiciosTests : Escena
{
	[Fact]
	public void GooglePlayConnectsKeepsTheNameAndLetsGoAtQuit()
	{
		ConnectGooglePlay c = null;
		// Expects a connection on the first step and the player's name on the label, and that the
		// object survives loading the main menu.
		Host.Build(() => c = Nuevo<ConnectGooglePlay>("ConnectGooglePlay"));
		Host.Step();
		Assert.True(GooglePlayConnection.CheckState());
		Assert.Equal(SA_Singleton<GooglePlayManager>.instance.player.name, Campo(c, "playerLabel"));
		Host.LoadLevel("MenuPrincipal");
		Assert.True(c);

		// At quit the test expects a disconnect, the label set to "Player disconnected", and no
		// listener left on either event.
		Host.ApplicationQuit();
		Assert.False(GooglePlayConnection.CheckState());
		Assert.Equal("Player disconnected", Campo(c, "playerLabel"));
		GooglePlayConnection g = SA_Singleton<GooglePlayConnection>.instance;
		Assert.Equal(0, g.ListenerCount("player_connected") + g.ListenerCount("player_disconnected"));
	}

	[Theory]
	[InlineData(false, false, 2)]
	[InlineData(true, false, 3)]
	[InlineData(false, true, 0)]
	public void InterstitialsAreGatedByTime(bool independiente, bool desactivado, int mostrados)
	{
		PubliMngr_Neatplug p = null;
		Host.Build(() => {
			p = Nuevo<PubliMngr_Neatplug>("PubliMngr");
			p.timeIndependent = independiente;
			p.disableAll = desactivado;
			p.showDebug = true;
		});
		Host.Step();
		// Three calls at 0, 5 and 21 simulated seconds. By default two are shown, with
		// timeIndependent all three, and with disableAll none, counted from the debug log.
		p.ShowInterstitialPubli();
		Host.Run(5f);
		p.ShowInterstitialPubli();
		Host.Run(16f);
		p.ShowInterstitialPubli();
		Assert.Equal(mostrados, Host.Log.Count(l => l == "Showing AdMob Intertitial."));
	}

	[Theory]
	[InlineData(false, 0, "FinPartida")]
	[InlineData(false, Juego.NOTAS_MAX_FALLO, "GameOver")]
	[InlineData(true, 0, null)]
	public void PresentedInterstitialOpensTheEndPanel(bool local, int fallos, string abierto)
	{
		Hero hero = null;
		Host.Build(() => {
			// Two listeners are created; only one may remain after the first step.
			Nuevo<AdmobAdListener1>("AdmobListener");
			Nuevo<AdmobAdListener1>("AdmobListener");
			hero = Nuevo<Hero>("Hero");
			hero.pnlPausa = Nuevo<UIPanel>("Pausa");
			hero.pnlFinPartida = Nuevo<UIPanel>("FinPartida");
			hero.pnlGameOver = Nuevo<UIPanel>("GameOver");
			Juego j = Nuevo<Juego>("Juego");
			// One label serves both the fails and the points fields.
			j.lbFails = j.lbPuntos = Nuevo<UILabel>("Etiqueta");
		});
		Host.Step();
		Assert.Single(Object.FindObjectsOfType(typeof(AdmobAdListener1)));
		Juego.isMultiplayer = local;
		Juego.notasFalladas = fallos;
		AdmobAdAgent.RaisePresentScreenInterstitial();
		// Local multiplayer opens no panel; otherwise FinPartida, or GameOver when failures reach
		// NOTAS_MAX_FALLO. SingleOrDefault also fails the test if more than one panel is open.
		Assert.Equal(abierto, new[] { hero.pnlFinPartida, hero.pnlGameOver, hero.pnlPausa }.Where(x => x.gameObject.activeSelf).Select(x => x.name).SingleOrDefault());
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void BannerIsRemovedWhileTheObjectLivesExceptInPro(bool pro)
	{
		AdManager.instance.PRO_VERSION = pro;
		Host.Build(() => Nuevo<HiddenBannerPlsv2>("HiddenBanner"));
		Host.Step();
		Assert.Equal(pro, StartApp.StartAppWrapper.bannerShown);
		// Cleared so the next check reflects only the destruction: the banner is expected shown
		// again after the object is destroyed, except in Pro.
		StartApp.StartAppWrapper.bannerShown = false;
		Object.Destroy(GameObject.Find("HiddenBanner"));
		Host.Step();
		Assert.Equal(!pro, StartApp.StartAppWrapper.bannerShown);
	}

	[Fact]
	public void ShowTestPlaysItsVideoOnItsLevel()
	{
		int videos = 0;
		Action fin = () => videos++;
		AdManager.OnVideoEnd += fin;
		Host.RegisterScene("Menu", () => Nuevo<ShowTest>("ShowTest").idLevel = 1);
		Host.RegisterScene("Hero", () => { });
		Host.RegisterScene("Otra", () => { });
		Host.LoadLevel("Menu");
		Host.Step();
		Host.LoadLevel("Otra");
		Assert.Equal(0, videos);
		Host.LoadLevel("Hero");
		// The handler is removed before counting so later tests do not see it. Only loading "Hero"
		// should end a video, not loading "Otra".
		AdManager.OnVideoEnd -= fin;
		Assert.Equal(1, videos);
		Host.Tap(GameObject.Find("ShowTest"));
		// Tapping ShowTest is expected to leave a PubliMngr in the scene.
		Assert.True(Object.FindObjectOfType(typeof(PubliMngr)));
	}

	[Theory]
	[InlineData(AndroidDialogResult.RATED, "Rated")]
	[InlineData(AndroidDialogResult.REMIND, "")]
	[InlineData(AndroidDialogResult.DECLINED, "")]
	public void RatePopupShowsOnceARunAndKeepsTheAnswer(AndroidDialogResult respuesta, string guardado)
	{
		Host.RegisterScene("MenuPrincipal", () => Nuevo<RateMeApp>("RateMeApp"));
		Host.LoadLevel("MenuPrincipal");
		Host.Step();
		Host.LoadLevel("MenuPrincipal");
		Host.Step();
		// Two loads show the popup once. Only RATED stores "Rated"; the other answers leave the
		// key empty.
		Assert.Single(AndroidRateUsPopUp.shown).Answer(respuesta);
		Assert.Equal(guardado, PlayerPrefs.GetString("clickRated"));

		// After showedRate is reset, another load shows the popup again unless the app was rated,
		// so the count is 2 or 1.
		RateMeApp.showedRate = false;
		Host.LoadLevel("MenuPrincipal");
		Host.Step();
		Assert.Equal(guardado == "" ? 2 : 1, AndroidRateUsPopUp.shown.Count);
	}

	[Fact]
	public void EffectsTurnStepStopDestroyAndSpawn()
	{
		AnimacionRuedaMenu rueda = null;
		SpriteSheetNGUI hoja = null;
		GameObject chispa = null;
		Host.Build(() => {
			rueda = Nuevo<AnimacionRuedaMenu>("Rueda");
			hoja = Nuevo<UISprite>("Altavoz").gameObject.AddComponent<SpriteSheetNGUI>();
			hoja.IsLoop = true;
			chispa = Nuevo<DestroyMeIn>("Chispa").gameObject;
			NotaPrueba n = Nuevo<NotaPrueba>("NotaPrueba");
			n.bpm = 60;
			n.tabla = new[] { 1, 0, 1 };
			n.prefab = Host.Prefab(new GameObject("Nota")).transform;
			n = Nuevo<NotaPrueba>("NotaLenta");
			n.bpm = 30;
			n.tabla = new[] { 1 };
			n.prefab = Host.Prefab(new GameObject("NotaLenta")).transform;
			Nuevo<UISprite>("Foreground", Nuevo<UISlider>("Medidor").transform).transform.parent.gameObject.AddComponent<SliderRandomizer>();
		});
		UISprite sprite = hoja.GetComponent<UISprite>();
		var vistos = new System.Collections.Generic.HashSet<string>();
		// Thirty steps of the looping sheet are expected to pass through sprites 1 to 4.
		for (int i = 0; i < 30; i++) { Host.Step(); vistos.Add(sprite.spriteName); }
		Assert.Equal(new[] { "1", "2", "3", "4" }, vistos.OrderBy(x => x));
		Assert.True(chispa);

		// After the stop the sprite holds at "4", and Chispa is destroyed within 2 s.
		hoja.StopAnimation(true);
		Host.Run(1f);
		Assert.Equal("4", sprite.spriteName);
		Host.Run(1f);
		Assert.Equal("4", sprite.spriteName);
		Assert.False(chispa);

		// Over 200 s, the 60 bpm note with table {1,0,1} leaves 2 clones and the 30 bpm note with
		// table {1} leaves 3.
		Host.Run(200f, 0.5f);
		Assert.Equal(2, Object.FindObjectsOfType(typeof(GameObject)).Count(g => g.name == "Nota(Clone)"));
		Assert.Equal(3, Object.FindObjectsOfType(typeof(GameObject)).Count(g => g.name == "NotaLenta(Clone)"));
		// The wheel's z angle follows 5 × Time.time mod 360 within 0.1 degree; at Time.time 80
		// that is 400 mod 360 = 40.
		Assert.InRange(rueda.transform.eulerAngles.z, 5 * Time.time % 360f - 0.1f, 5 * Time.time % 360f + 0.1f);
	}
}
