/*
 * Tests the first scene. Saved preferences must land in Juego's static settings, a sample list
 * must be written when none was saved, and after calibration has run exactly one request for the
 * next scene must be made.
 */
using System.Collections.Generic;
using System.Linq;
using MiniJSON;
using StandIn;
using UnityEngine;
using Xunit;

/// <summary>Job 1: the start, through CargadorJuego and Calibrador as the first scene joins them.</summary>
public class InicioTests : Escena
{
	[Fact]
	public void LoadsSettingsAndSamplesThenAsksForLoadingSceneOnceCalibrated()
	{
		PlayerPrefs.SetInt("skinSelected", 2);
		PlayerPrefs.SetFloat("volumen_general", 0.4f);
		PlayerPrefs.SetString("vibrate", "True");
		PlayerPrefs.SetString("low_performance", "False");
		PlayerPrefs.SetString("score1", "500");

		PrimeraEscena.Cargar();
		Host.Run(3f);
		// No scene change is requested in the first 3 s, before any calibration physics runs.
		Assert.Empty(Host.LevelRequests);

		Assert.Equal(InfoSkin.Skin.Blue, Juego.skin);
		Assert.Equal(0.4f, Juego.volumen);
		// With these saved strings, the asserts expect vibrate off and low performance on.
		Assert.False(Juego.vibrate);
		Assert.True(Juego.lowPerformance);
		Assert.Equal(new[] { "500", "0", "0", "0", "0" }, Juego.scores);

		var samples = (List<object>)((Dictionary<string, object>)Json.Deserialize(PlayerPrefs.GetString("samples")))["samples"];
		var porCategoria = samples.Cast<Dictionary<string, object>>().ToDictionary(s => (string)s["titulo"], s => (string)s["categoria"]);
		Assert.Equal("BASS", porCategoria["BajoSilencioCorto"]);
		Assert.Equal("DRUMS", porCategoria["BateriaSilencio"]);
		Assert.Equal("LOOPS", porCategoria["LoopSilencio"]);
		Assert.Equal("SYNTHS", porCategoria["SinteSilencio"]);

		// Each step drives the calibration physics until a level request appears, for at most 10
		// s. The stored calibration must then be about 4.
		Assert.True(Host.RunUntil(() => { PrimeraEscena.Fisica(); return Host.LevelRequests.Count > 0; }, 10f));
		Assert.Equal(new[] { PrimeraEscena.Siguiente }, Host.LevelRequests);
		Assert.InRange(PlayerPrefs.GetFloat("calibrado"), 3.9f, 4.1f);
	}

	[Fact]
	public void SavedSampleListIsKeptAndAbsentSettingsKeepDefaults()
	{
		PlayerPrefs.SetString("samples", "{\"samples\":[]}");
		PrimeraEscena.Cargar();
		// After one step the saved list is unchanged, and unset keys leave the defaults that
		// Escena's constructor set.
		Host.Step();
		Assert.Equal("{\"samples\":[]}", PlayerPrefs.GetString("samples"));
		Assert.Equal(InfoSkin.Skin.Green, Juego.skin);
		Assert.False(Juego.lowPerformance);
		Assert.True(Juego.vibrate);
	}
}
