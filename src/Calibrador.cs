/*
 * Runs a calibration pass. Awake clears the stored "calibrado" value and, when the value it then
 * reads is 0, starts iniciar, which spawns a calibration note and a stopwatch. When that note
 * reaches the CALIBRADO sensor, Sensor calls fin, which stores Time.time at arrival under
 * "calibrado".
 */
using UnityEngine;
using System.Collections;
using System.Diagnostics;
using Debug = UnityEngine.Debug;

public class Calibrador : MonoBehaviour {
	
	public Transform pbNotaCalibracion;
	private double tiempoLlegadaNota;
	private float tiempoInicioCalibracion;
	private bool finCalibrado;
	
	void Awake () {
		
		PlayerPrefs.DeleteKey("calibrado");
		Debug.Log("calibrado guardado: " + PlayerPrefs.GetFloat("calibrado"));
		
		
		if(PlayerPrefs.GetFloat("calibrado") == 0){
			StartCoroutine(iniciar());
		}		
	}
	
	public IEnumerator iniciar (){
		tiempoInicioCalibracion = Time.time;
		Debug.Log("inicio_calibrado: " + tiempoInicioCalibracion);
		
		// This sets up the prefab itself, so the clone copies the null midi and the short-note
		// flag.
		pbNotaCalibracion.GetComponent<Nota>().inicializar(null, false);
		Instantiate(pbNotaCalibracion);

		sw = new Stopwatch();
		sw.Start();

		yield return null;
	}

	static Stopwatch sw = null;
	
	public bool estaCalibrando(){
		return !finCalibrado;
	}
	
	public void fin (){
		tiempoLlegadaNota = Time.time;
		Debug.Log("tiempo_llegada_nota: " + (float)tiempoLlegadaNota);
		PlayerPrefs.SetFloat("calibrado", (float)tiempoLlegadaNota);
		Debug.Log("calibrado: " + PlayerPrefs.GetFloat("calibrado"));
		finCalibrado = true;
	}
}
