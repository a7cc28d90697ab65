/*
 * Groups four Sensor references with a Nota that all instances share through a static field.
 */
using UnityEngine;

public class GestorSensores : MonoBehaviour {

	public Sensor sensorMedio1;
	public Sensor sensorMedio2;
	public Sensor sensorFallo;
	public Sensor sensorPerfect;
	public static Nota nota;
	
	public void actualizar (Nota.Estado_Nota estado){
	}
}
