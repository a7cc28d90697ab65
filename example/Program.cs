// The start. The engine would load the first scene and call its scripts; this program does the
// host's part and no more: it builds that scene in code (CargadorJuego, Calibrador with its
// calibration-note prefab, a CALIBRADO Sensor), runs the loop, sends the trigger that the physics
// would send when the note reaches the sensor, and ends when the game asks for its next scene.
using StandIn;
using UnityEngine;

public static class PrimeraEscena
{
	public const string Siguiente = "0.LoadingAssests";

	/// <summary>Registers and loads the first scene.</summary>
	public static void Cargar()
	{
		Host.RegisterScene("Calibrado", () => {
			GameObject nota = new GameObject("NotaCalibracion");
			nota.tag = "CALIBRACION";
			nota.AddComponent<Collider>();
			Nota n = nota.AddComponent<Nota>();
			GameObject rayo = new GameObject("rayo");
			rayo.transform.parent = nota.transform;
			rayo.SetActive(false);
			n.rayo = rayo.transform;
			nota.transform.position = new Vector3(0f, 2f, 0f);
			Host.Prefab(nota);

			Calibrador calibrador = new GameObject("Calibrador").AddComponent<Calibrador>();
			calibrador.pbNotaCalibracion = nota.transform;
			new GameObject("SensorCalibrado").AddComponent<Sensor>().tipo = Sensor.TipoSensor.CALIBRADO;
			new GameObject("CargadorJuego").AddComponent<CargadorJuego>().calibrador = calibrador;
		});
		Host.LoadLevel("Calibrado");
	}

	/// <summary>The physics' part: the trigger when a calibration note reaches the sensor's height.</summary>
	public static void Fisica()
	{
		GameObject sensor = GameObject.Find("SensorCalibrado");
		foreach (Nota nota in Object.FindObjectsOfType(typeof(Nota)))
			if (nota.tag == "CALIBRACION" && nota.estado != Nota.Estado_Nota.NO_DISPONIBLE && nota.transform.position.y <= sensor.transform.position.y)
			{
				nota.estado = Nota.Estado_Nota.NO_DISPONIBLE;
				Host.TriggerEnter(sensor, nota.GetComponent<Collider>());
			}
	}

	public static void Main()
	{
		Host.Reset();
		Cargar();
		bool pedida = Host.RunUntil(() => { Fisica(); return Host.LevelRequests.Contains(Siguiente); }, 60f);
		System.Console.WriteLine(pedida ? "Next scene asked for: " + Siguiente : "The game never asked for " + Siguiente);
		System.Environment.Exit(pedida ? 0 : 1);
	}
}
