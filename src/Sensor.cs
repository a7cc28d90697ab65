/*
 * A trigger zone that gives each note entering it a state according to the sensor's type; Boton
 * reads that state when touched. It also keeps the shared first-note state, counts misses at the
 * destruction sensor, and ends calibration at the calibration sensor.
 */
using UnityEngine;

public class Sensor : MonoBehaviour {
	
	public TipoSensor tipo;
	/// <summary>
	/// The note that entered most recently. Each entry overwrites it, and leaving does not clear
	/// it.
	/// </summary>
	public Nota nota;
	/// <summary>
	/// Static, so one value is shared by every sensor in every lane.
	/// </summary>
	public static Nota.Estado_Nota estadoPrimeraNota = Nota.Estado_Nota.NO_DISPONIBLE;
	
	public Boton boton;
	
	private GameMP_Manager gameManager;
	
	void Start () {
		if(Juego.isMultiplayer2){
			gameManager = GameObject.Find("_Code").GetComponent<GameMP_Manager>();
		}
	}
	
	void OnTriggerEnter (Collider notaCollider){
		if (notaCollider.tag == "NOTA" || notaCollider.tag == "CALIBRACION"){
			nota = notaCollider.gameObject.GetComponent<Nota>();
			// Held long notes keep their held state as they pass further sensors.
			if (nota.estado != Nota.Estado_Nota.MANTENIDA_EN_BUENA && 
				nota.estado != Nota.Estado_Nota.MANTENIDA_EN_PERFECT) {
				
				switch (tipo){	
				case TipoSensor.PERFECT:
					if (notaCollider.tag == "NOTA"){
						nota.estado = Nota.Estado_Nota.EN_PERFECT;
						estadoPrimeraNota = Nota.Estado_Nota.EN_PERFECT;
					}
					break;
				case TipoSensor.BUENO:
					if (notaCollider.tag == "NOTA"){
						nota.estado = Nota.Estado_Nota.BUENA;
						// BUENA is recorded only when no first-note state is set, so it never
						// replaces EN_PERFECT.
						if (estadoPrimeraNota == Nota.Estado_Nota.NO_DISPONIBLE){
							estadoPrimeraNota = Nota.Estado_Nota.BUENA;
						}
					}
					break;
				case TipoSensor.PRE_FALLO:		
				case TipoSensor.POST_FALLO:
					if (notaCollider.tag == "NOTA"){
						nota.estado = Nota.Estado_Nota.FALLO;
					}
					break;
				case TipoSensor.DESTRUCCION:
					if (notaCollider.tag == "NOTA"){
						// Long notes are not destroyed here; the exit of their beam decides the
						// outcome below.
						if (!nota.esPulsacionLarga){
							Juego.combos = 0;
							Juego.notasFalladas ++;
							if(Juego.isMultiplayer2){
								if(gameManager.numPlayer == 1){
									gameManager.notesFailCount1++;
								} else {
									gameManager.notesFailCount2++;
								}
							}

							Destroy(nota.gameObject);
						}
						if (estadoPrimeraNota == Nota.Estado_Nota.BUENA){
							estadoPrimeraNota = Nota.Estado_Nota.NO_DISPONIBLE;
						}
					}
					break;
				case TipoSensor.CALIBRADO:
					if (notaCollider.tag == "CALIBRACION"){
						// Both objects are looked up by name, and each step is skipped if its
						// object is absent.
						if (GameObject.Find("Calibrador") != null)
							GameObject.Find("Calibrador").GetComponent<Calibrador>().fin();
						if (GameObject.Find("Reproductor") != null)
							StartCoroutine (GameObject.Find("Reproductor").GetComponent<Reproductor>().actualizarTiempoLlegadaNota());
					}
					break;
				}
			}
		}
	}
	
	void OnTriggerExit (Collider notaCollider) {
		// When a long note's beam leaves the destruction sensor while the button holds nothing,
		// the note counts as missed.
		if (notaCollider.tag == "RAYO_NOTA"){
			switch (tipo){
			case TipoSensor.DESTRUCCION:
				nota = notaCollider.transform.parent.gameObject.GetComponent<Nota>();
				if (boton.notaMantenida == null){
					Destroy(notaCollider.transform.parent.gameObject);
					Juego.notasFalladas ++;
					if(Juego.isMultiplayer2){
						if(gameManager.numPlayer == 1){
							gameManager.notesFailCount1++;
						} else {
							gameManager.notesFailCount2++;
						}
					}
					Juego.combos = 0;
				}
				break;
				
			}
		}
	}
	
	public enum TipoSensor {
		PRE_FALLO,
		POST_FALLO,
		BUENO,
		PERFECT,
		DESTRUCCION,
		CALIBRADO
	}
}
