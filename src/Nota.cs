/*
 * A falling note. Update moves it down by velocidad units per second, whatever the frame rate, and
 * Start shows the beam only for long notes. Its state is written by Sensor and Boton.
 */
using UnityEngine;

public class Nota : MonoBehaviour {
	
	public Transform rayo;
	public bool esPulsacionLarga;
	public Estado_Nota estado;
	public enum Estado_Nota {
		EN_JUEGO,
		BUENA,
		EN_PERFECT,
		FALLO,
		NO_DISPONIBLE,
		MANTENIDA_EN_BUENA,
		MANTENIDA_EN_PERFECT
	}

	public NotaMidi midi;
	
	public float velocidad = 0.5f;
	
	// Use this for initialization
	void Start () {
		if (esPulsacionLarga){
			rayo.gameObject.SetActive(true);
		}
	}
	
	// Update is called once per frame
	void Update () {
		
		
		float ySpeed = Time.deltaTime * velocidad; 
		transform.Translate (0, -ySpeed, 0);
	}
	
	/// <summary>
	/// Must run before Start for the beam to follow esPulsacionLarga.
	/// </summary>
	public void inicializar (NotaMidi nm, bool pulsacionLarga){
		this.midi = nm;
		this.esPulsacionLarga = pulsacionLarga;
	}
	
}
