// Scene-building helpers shared by the tests: a fresh engine, culture and game state for each test, and
// small builders for the objects that scenes hold.
using System;
using System.Reflection;
using StandIn;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class Escena : IDisposable
{
	protected Escena()
	{
		Host.Reset();
		System.Globalization.CultureInfo.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
		Juego.isMultiplayer = Juego.isMultiplayer2 = false;
		Juego.iLeaveRoom = true;
		Juego.turn = Juego.numPlayer = 0;
		Juego.puntuacion = Juego.scorePlayer1 = Juego.scorePlayer2 = 0;
		Juego.notasFalladas = Juego.combos = Juego.perfects = 0;
		Juego.volumen = 1f;
		Juego.vibrate = true;
		Juego.lowPerformance = false;
		Juego.skin = InfoSkin.Skin.Green;
		Juego.cancionSeleccionada = null;
		Juego.scores = new[] { "0", "0", "0", "0", "0" };
		Reproductor.esFinalPartida = false;
		Sensor.estadoPrimeraNota = Nota.Estado_Nota.NO_DISPONIBLE;
		RateMeApp.showedRate = false;
		GameMP_Manager.MyScore = GameMP_Manager.MyFailsPanel = null;
	}

	public virtual void Dispose()
	{
		Assert.Empty(Host.Errors);
	}

	/// <summary>A new object with a component, under an optional parent.</summary>
	protected static T Nuevo<T>(string nombre, Transform padre = null) where T : Component
	{
		GameObject go = new GameObject(nombre);
		if (padre != null) go.transform.parent = padre;
		return go.GetComponent<T>() ?? go.AddComponent<T>();
	}

	/// <summary>Sets a private field, as the Inspector sets serialized ones.</summary>
	protected static void Campo(object o, string nombre, object valor)
	{
		o.GetType().GetField(nombre, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(o, valor);
	}

	protected static object Campo(object o, string nombre)
	{
		return o.GetType().GetField(nombre, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(o);
	}
}
