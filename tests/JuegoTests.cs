/*
 * Drives the game scene built by EscenaHero, and a hand-built song list, through Host's simulated
 * frames, physics triggers and EasyTouch touches. It checks score, misses, stars, saved progress
 * and scene requests. Jugar makes the songs, selects one and loads "Hero". Proxima then waits for
 * each new note and checks its spawn time, and Tocar or Pasar feed that note to its lane's
 * sensors. The vistas set ensures that Proxima never hands out the same note twice within a test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using StandIn;
using UnityEngine;
using Object = UnityEngine.Object;
using Xunit;

/// <summary>Jobs 2 and 5 to 9: the song list and the game scene, as the scenes join their scripts.</summary>
public class JuegoTests : Escena
{
	/// <summary>
	/// Looked up by name on each use rather than stored, so it finds the Reproductor of the scene
	/// that is loaded now.
	/// </summary>
	Reproductor rep { get { return GameObject.Find("Reproductor").GetComponent<Reproductor>(); } }

	/// <summary>
	/// Makes two songs per difficulty of the given length, selects the first song of the chosen
	/// difficulty, then loads the scene.
	/// </summary>
	void Jugar(float segundos, bool pro = false)
	{
		EscenaHero.Canciones(segundos);
		Juego.cancionSeleccionada = (pro ? EscenaHero.Pro : EscenaHero.Amateur)[0];
		EscenaHero.Registrar();
		Host.LoadLevel("Hero");
	}

	readonly HashSet<Nota> vistas = new HashSet<Nota>();

	/// <summary>The next note to appear (held or not), checked to have appeared (by the way it fell) at its chart time less the travel time.</summary>
	Nota Proxima(bool larga = false)
	{
		Nota n = null;
		do
		{
			// Runs frames until a NOTA-tagged note not yet in vistas exists. HashSet.Add returns
			// false for a note already seen, so returned notes and calibration notes are both
			// skipped.
			Assert.True(Host.RunUntil(() => (n = Object.FindObjectsOfType(typeof(Nota)).Cast<Nota>().FirstOrDefault(x => x.tag == "NOTA" && vistas.Add(x))) != null));
			// Spawn time is the current time minus how long the note has fallen from height 2 at
			// its speed. It must lie between 0 and 50 ms after the chart start (milliseconds
			// turned into seconds) minus the travel time. Notes of the unwanted kind are checked
			// too, and then the loop passes them by.
			Assert.InRange(rep.TiempoActual - (2f - n.transform.position.y) / n.velocidad - n.midi.TiempoInicio * 0.001f + rep.tiempoLlegada, 0f, 0.05f);
		} while (n.esPulsacionLarga != larga);
		return n;
	}

	/// <summary>
	/// Note names are "Nota" followed by a lane digit, so name[4] picks the matching button.
	/// </summary>
	static Boton B(Nota n) { return GameObject.Find("Boton" + n.name[4]).GetComponent<Boton>(); }

	/// <summary>The physics puts the note in a sensor of its lane; the finger touches the lane's button, holds, releases.</summary>
	static void Tocar(Nota n, Func<Boton, Sensor> zona, float mantener = 0f)
	{
		GameObject b = B(n).gameObject;
		// The note enters the chosen sensor before the touch starts, so the touch finds it in that
		// zone. With mantener at 0, no time passes between press and release.
		Host.TriggerEnter(zona(B(n)).gameObject, n.collider);
		EasyTouch.RaiseTouchStart(b);
		Host.Run(mantener);
		EasyTouch.RaiseTouchUp(b);
	}

	static void Pasar(Nota n)
	{
		GameObject d = B(n).sensorDestruccion.gameObject;
		Host.TriggerEnter(d, n.collider);
		// A held note counts as missed only once its beam has also left the destruction sensor.
		if (n.esPulsacionLarga) Host.TriggerExit(d, n.rayo.collider);
	}

	[Fact]
	public void NotesAppearOnTimeAndTouchesScoreAndMissesCount()
	{
		Jugar(30f);
		Tocar(Proxima(), b => b.sensorPreBueno);
		long puntos = 50;
		Assert.Equal(puntos, Juego.puntuacion);
		for (int combo = 1; combo <= 16; combo++)
		{
			Tocar(Proxima(), b => b.sensorPerfect);
			// The expected score grows by 100 per perfect, except the fifth and sixteenth in the
			// streak, which add 1000 and 16000. The earlier touch in a good zone gave 50.
			Assert.Equal(puntos += combo == 5 ? 1000 : combo == 16 ? 16000 : 100, Juego.puntuacion);
		}
		Nota larga = Proxima(true);
		// The beam of a held note is expected to have length 0.8 before it is touched.
		Assert.Equal(0.8f, larga.rayo.localScale.y, 3);
		Tocar(larga, b => b.sensorPerfect, 0.6f);
		// Holding 0.6 s on a perfect adds 200, and the beam switches to the second of its two
		// materials.
		Assert.Equal(puntos += 200, Juego.puntuacion);
		Assert.Equal("azul", larga.rayo.renderer.material.name);
		Pasar(Proxima());
		Pasar(Proxima(true));
		Host.Step();
		// One plain note and one held note went past, giving 2 misses.
		Assert.Equal(2, Juego.notasFalladas);
		Assert.Equal(puntos.ToString(), GameObject.Find("lbPuntos").GetComponent<UILabel>().text);
		// The fails label shows the misses and then the limit of 42. The fails bar shows what is
		// left, 40 of 42.
		Assert.Equal("2 | 42", GameObject.Find("lbFails").GetComponent<UILabel>().text);
		Assert.Equal(puntos.ToString(), GameObject.Find("lblPuntuacion").GetComponent<UILabel>().text);
		Assert.Equal("2", GameObject.Find("gtNotasFalladas").GetComponent<GUIText>().text);
		Assert.Equal("17", GameObject.Find("gtPerfects").GetComponent<GUIText>().text);
		Assert.Equal(40f / 42, GameObject.Find("pbFallos").GetComponent<UISlider>().value, 3);
		// The song bar is elapsed time over the 30 s clip.
		Assert.Equal(rep.TiempoActual / 30f, GameObject.Find("pbCancion").GetComponent<UISlider>().value, 3);
	}

	[Fact]
	public void CalibrationNoteReachingItsSensorSetsTravelTime()
	{
		PlayerPrefs.SetFloat("calibrado", 2f);
		Jugar(30f);
		// The saved calibration becomes the travel time at start. The calibration note reaching
		// its sensor after 1 s replaces it with about that second.
		Assert.Equal(2f, rep.tiempoLlegada);
		Host.Run(1f);
		Nota nota = Object.FindObjectsOfType(typeof(Nota)).Cast<Nota>().Single(n => n.tag == "CALIBRACION");
		Host.TriggerEnter(GameObject.Find("SensorCalibrado"), nota.collider);
		Assert.InRange(rep.tiempoLlegada, 0.98f, 1.02f);
	}

	[Theory]
	[InlineData("", 2)]
	[InlineData(":Jingle Bells", 3)]
	[InlineData(":Jingle Bells:Jingle Bells 2", 4)]
	public void SongListShowsTitlesUnlocksAndStarsAndPlaysTheChosenSong(string terminadas, int abiertas)
	{
		// lockedSongs lists finished titles, each after a colon. Each finished title opens one
		// more row beyond the first two: "" gives 2 open rows, one title gives 3, two titles give
		// 4.
		PlayerPrefs.SetString("lockedSongs", terminadas);
		// Two stars saved on the amateur Jingle Bells must show as sprite "estrellas 02" on the
		// first row only.
		PlayerPrefs.SetString("savedSongJingle BellsA", "*.*");
		EscenaHero.Canciones(1f, 5);
		GenerarListaCanciones lista = null;
		Host.Build(() => {
			Transform item = new GameObject("itemCancion").transform;
			EscenaHero.N<UILabel>("titulo", item);
			EscenaHero.N<BotonDificultadCancion>("btnAmateur", item);
			EscenaHero.N<BotonDificultadCancion>("btnPro", item);
			EscenaHero.N<SongLocked>("candado", item);
			foreach (string d in new[] { "A", "P" })
			{
				StarsScore e = EscenaHero.N<StarsScore>("estrellas" + d, item);
				e.difficult = d;
				e.gameObject.AddComponent<UISprite>();
			}
			lista = EscenaHero.N<GenerarListaCanciones>("Grid");
			lista.gameObject.AddComponent<UIGrid>();
			lista.itemCancion = Host.Prefab(item);
			lista.cAmateur = EscenaHero.Amateur;
			lista.cPro = EscenaHero.Pro;
		});
		Host.Step();
		Transform[] filas = lista.transform.Cast<Transform>().ToArray();
		Assert.Equal(EscenaHero.Amateur.Select(c => c.titulo), filas.Select(f => f.GetComponentInChildren<UILabel>().text));
		Assert.Equal(filas.Select((f, i) => i >= abiertas), filas.Select(f => f.GetComponentInChildren<SongLocked>() != null));
		Assert.Equal(new[] { "estrellas 02" }, filas[0].GetComponentsInChildren<StarsScore>().Select(e => e.GetComponent<UISprite>().spriteName));
		// A row with no saved stars keeps no StarsScore at all.
		Assert.Empty(filas[1].GetComponentsInChildren<StarsScore>());
		// Tapping Pro on the second row selects Pro[1] and requests "Hero".
		Host.Tap(filas[1].Find("btnPro").gameObject);
		Assert.Equal(EscenaHero.Pro[1], Juego.cancionSeleccionada);
		Assert.Equal(new[] { "Hero" }, Host.LevelRequests);
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void FinishedSongSavesStarsUnlocksAndSendsScoreOnItsBoard(bool pro)
	{
		// One star is saved beforehand. Finishing with no misses must save three stars and add the
		// song to lockedSongs.
		PlayerPrefs.SetString("savedSongJingle Bells" + (pro ? "P" : "A"), "*");
		GooglePlayConnection.instance.connect();
		Jugar(1f, pro);
		Tocar(Proxima(), b => b.sensorPerfect);
		Assert.True(Host.RunUntil(() => Hero.instance.pnlFinPartida.gameObject.activeSelf));
		Assert.False(Hero.instance.pnlGameOver.gameObject.activeSelf);
		Assert.Equal("100", GameObject.Find("lbScorePlayer1").GetComponent<UILabel>().text);
		Assert.Equal("*.*.*", PlayerPrefs.GetString("savedSongJingle Bells" + (pro ? "P" : "A")));
		Assert.Equal(":Jingle Bells", PlayerPrefs.GetString("lockedSongs"));
		string nivel = pro ? "pro" : "amateur";
		var enviado = Assert.Single(GooglePlayManager.submittedScores);
		// The board and achievement ids are built from the title and the difficulty, and the score
		// sent is the final 100.
		Assert.Equal(("leaderboard_jingle_bells_" + nivel, 100), (enviado.boardId, enviado.score));
		Assert.Equal(new[] { "achievement_jingle_bells_completed_" + nivel }, GooglePlayManager.reportedAchievements);
	}

	[Fact]
	public void FortyTwoMissesEndTheRunWithGameOverAndMusicPaused()
	{
		Jugar(40f);
		for (int i = 0; i < 42; i++)
		{
			// Every sixth note is a held one, 7 of the 42, and the music must keep playing after
			// each miss up to the last.
			Pasar(Proxima(i % 6 == 5));
			Assert.True(rep.audio.isPlaying);
		}
		Assert.True(Host.RunUntil(() => Hero.instance.pnlGameOver.gameObject.activeSelf));
		Assert.False(Hero.instance.pnlFinPartida.gameObject.activeSelf);
		// The 42nd miss shows game over, stops both time and music, and the back-button object can
		// no longer be found.
		Assert.False(rep.audio.isPlaying);
		Assert.Equal(0f, Time.timeScale);
		Assert.Null(GameObject.Find("AndroidBackButton"));
	}

	[Fact]
	public void PauseResumeBackKeyRetryMenuAndNextSong()
	{
		Jugar(30f);
		Tocar(Proxima(), b => b.sensorPerfect);
		Host.Tap(GameObject.Find("btnPAUSA"));
		// Retrying mid-song restarts the run. The four perfects that follow give 400 and a perfect
		// count of 4, so the first touch's 100 points are gone.
		Host.Tap(GameObject.Find("btnRETRY"));
		Host.Step();
		for (int i = 0; i < 4; i++) Tocar(Proxima(), b => b.sensorPerfect);
		Host.Step();
		Assert.Equal(400, Juego.puntuacion);
		Assert.Equal("4", GameObject.Find("gtPerfects").GetComponent<GUIText>().text);
		AudioSource musica = rep.audio;
		GameObject pausa = Hero.instance.pnlPausa.gameObject;
		// The pause button, Escape and the app losing focus must each freeze time, pause the music
		// and show the pause panel, and RESUME must undo all three.
		foreach (Action pausar in new Action[] { () => Host.Tap(GameObject.Find("btnPAUSA")), () => Host.PressKey(KeyCode.Escape), () => Host.ApplicationPause(true) })
		{
			Assert.True(musica.isPlaying);
			pausar();
			Host.Run(0.5f);
			Assert.Equal(0f, Time.timeScale);
			Assert.False(musica.isPlaying);
			Assert.True(pausa.activeSelf);
			// The TiempoReal label shows the real-time clock followed by "s".
			Assert.Equal(RealTime.time + "s", GameObject.Find("TiempoReal").GetComponent<GUIText>().text);
			Host.Tap(GameObject.Find("btnRESUME"));
			Host.Step();
			Assert.Equal(1f, Time.timeScale);
			Assert.False(pausa.activeSelf);
			Assert.NotNull(GameObject.Find("AndroidBackButton"));
		}
		Host.Tap(GameObject.Find("btnPAUSA"));
		Host.Tap(GameObject.Find("btnRETRY"));
		Host.Tap(GameObject.Find("btnMENU_PPAL"));
		// Leaving for the menu from the pause panel restores normal time.
		Assert.Equal(1f, Time.timeScale);
		Host.Tap(GameObject.Find("btnNextSong"));
		Assert.Equal(EscenaHero.Amateur[1], Juego.cancionSeleccionada);
		// The two retries, the menu and the next-song tap each add one request.
		Assert.Equal(new[] { "Hero", "Hero", "MenuPrincipal", "Hero" }, Host.LevelRequests);
		// With the amateur list cut to one song, next song from Pro[0] still gives Pro[1]. It
		// therefore moves within the selected song's own difficulty list.
		GameObject.Find("_ListaCanciones").GetComponent<ListaCancionesMP>().cAmateur = new[] { EscenaHero.Amateur[0] };
		Juego.cancionSeleccionada = EscenaHero.Pro[0];
		Host.Tap(GameObject.Find("btnNextSong"));
		Assert.Equal(EscenaHero.Pro[1], Juego.cancionSeleccionada);
	}

	[Fact]
	public void PassAndPlayKeepsFirstScoreThenShowsBoth()
	{
		Juego.isMultiplayer = true;
		Jugar(2f);
		for (int i = 0; i < 2; i++) Tocar(Proxima(), b => b.sensorPerfect);
		Assert.True(Host.RunUntil(() => Hero.instance.pnlPlayer2.gameObject.activeSelf));
		// In pass-and-play, player 1's 200 is kept when the player 2 panel appears. PLAY starts
		// player 2's turn, and at the end player 2's 300 is shown beside it.
		Assert.Equal(200, Juego.scorePlayer1);
		Host.Tap(GameObject.Find("btnPLAY"));
		Host.Step();
		for (int i = 0; i < 3; i++) Tocar(Proxima(), b => b.sensorPerfect);
		Assert.Equal("Player 2", GameObject.Find("lbPlayer").GetComponent<UILabel>().text);
		Assert.True(Host.RunUntil(() => Hero.instance.pnlFinPartida.gameObject.activeSelf));
		Assert.Equal("200", GameObject.Find("lbScorePlayer1").GetComponent<UILabel>().text);
		Assert.Equal("300", GameObject.Find("lbScorePlayer2").GetComponent<UILabel>().text);
	}

	[Theory]
	[InlineData("JingleBells", 12, 8)]
	[InlineData("JingleBells_Pro", 16, 12)]
	public void ChartSplitsIntoLanesByLetter(string fichero, int porCarril, int largas)
	{
		MidiToText mtt = new MidiToText(fichero);
		NotaMidi[][] carriles = { mtt.NotasCarril1, mtt.NotasCarril2, mtt.NotasCarril3, mtt.NotasCarril4 };
		// Each lane holds a single MIDI key number, listed here in lane order.
		int[] teclas = { 60, 64, 62, 65 };
		for (int i = 0; i < 4; i++)
		{
			Assert.Equal(porCarril, carriles[i].Length);
			Assert.All(carriles[i], n => Assert.Equal(teclas[i], n.Key));
		}
		// Notes longer than 120 ms count as held notes.
		Assert.Equal(largas, carriles.Sum(c => c.Count(n => n.DuracionEnMilisegundos > 120)));
	}

	/// <summary>
	/// Expected stars by misses: 13 gives 3, 14 and 27 give 2, 28 gives 1. The saved string changes
	/// only when the new count beats the old one, and the title is added to lockedSongs only when
	/// it is not already there.
	/// </summary>
	[Theory]
	[InlineData(13, null, "", 3, "*.*.*")]
	[InlineData(14, null, ":Jingle Bells", 2, "*.*")]
	[InlineData(27, "*", "", 2, "*.*")]
	[InlineData(28, "*.*", ":Jingle Bells", 1, "*.*")]
	public void StarsByMissesSavedOnlyWhenBetterAndSongUnlockedOnce(int fallos, string antes, string terminadas, int estrellas, string guardado)
	{
		if (antes != null) PlayerPrefs.SetString("savedSongJingle BellsA", antes);
		PlayerPrefs.SetString("lockedSongs", terminadas);
		Jugar(30f);
		Host.Step();
		Juego.notasFalladas = fallos;
		// finPartida is called directly with the miss count forced, skipping play.
		GameObject.Find("Juego").GetComponent<Juego>().finPartida();
		Assert.Equal(estrellas, new[] { "lbEstrella1", "lbEstrella2", "lbEstrella3" }.Count(e => GameObject.Find(e) != null));
		Assert.Equal(guardado, PlayerPrefs.GetString("savedSongJingle BellsA"));
		Assert.Equal(":Jingle Bells", PlayerPrefs.GetString("lockedSongs"));
	}
}
