/*
 * Handles touches on one lane button and scores the note under it. On touch start it checks its
 * sensors in a fixed order (pre-good, post-good, perfect, pre-fail, post-fail) and judges only the
 * first note found in the matching state: short notes are scored and destroyed at once, and long
 * notes are kept in notaMantenida. On touch up the held note is judged by comparing how long the
 * button was held with the note's duration. The states it reads are written by Sensor as notes
 * cross each trigger. Results go to the shared static counters in Juego, and in two-player mode
 * also to GameMP_Manager.
 */
using UnityEngine;
using System.Collections;

public class Boton : MonoBehaviour {
	
	public Transform particulasNotaBuena;
	/// <summary>
	/// Latest particle instance made by emitirParticulas; releasing a held note reads it again to
	/// end that note's particles.
	/// </summary>
	private Transform particulasEnEmision;
	
	public Sensor sensorPreFallo;
	public Sensor sensorPostFallo;
	public Sensor sensorPreBueno;
	public Sensor sensorPostBueno;
	public Sensor sensorPerfect;
	public Sensor sensorDestruccion;
	
	/// <summary>
	/// Set when a long note is pressed in a good or perfect zone and read on release. Sensor also
	/// reads it, so a long note's beam leaving the destruction sensor counts as a miss only while
	/// nothing is held. After Destroy, Unity's equality override makes the reference compare equal
	/// to null, so later releases skip it.
	/// </summary>
	public Nota notaMantenida;
	private float zPosInicial;
	public float margenErrorDuracionNotaPulsada = 0.1f;
	private float tiempoInicioPulsacion;

	private UISprite infoActiva;
	
	private GameMP_Manager gameManager;
	
	// Use this for initialization
	void Start () {
		zPosInicial = transform.position.z;
		
		if(Juego.isMultiplayer2){
			// gameManager is assigned only in two-player mode, and every use of it below is
			// guarded by the same flag.
			gameManager = GameObject.Find("_Code").GetComponent<GameMP_Manager>();
		}
	}

	void OnEnable() {
		// These EasyTouch events fire for every touch on screen, so each handler filters on
		// gesture.pickObject.
		EasyTouch.On_TouchStart += inicioToque;
		EasyTouch.On_TouchUp += touchUp;			
	}
	
	void OnDisable() {
		// Unsubscribing in both OnDisable and OnDestroy is harmless, because removing a delegate
		// that is no longer attached does nothing.
		UnsubscribeEvent();
	}
	
	void OnDestroy() {
		UnsubscribeEvent();
	}
	
	void UnsubscribeEvent(){
		EasyTouch.On_TouchStart -= inicioToque;
		EasyTouch.On_TouchUp -= touchUp;
	}

	void inicioToque(Gesture gesture){		
		if (gesture.pickObject == gameObject){
			iluminarBoton(true);
			Debug.Log("tocando boton: " + gameObject);
			
			// Stored so that touchUp can work out how long the button was held.
			tiempoInicioPulsacion = Time.time;
			
			// caso: NOTA BUENA NO MANTENIDA EN sensorPrevio
			if (sensorPreBueno.nota != null && sensorPreBueno.nota.estado != Nota.Estado_Nota.NO_DISPONIBLE &&
				sensorPreBueno.nota.estado == Nota.Estado_Nota.BUENA){

				// A good hit breaks the streak; only perfect hits build combos.
				Juego.combos = 0;
				// Short notes score 50 at once. Long notes are only marked as held here and are
				// scored on release.
				if (!sensorPreBueno.nota.esPulsacionLarga){
					emitirParticulas(true);
					mostrarLabelInfo(TipoInfo.GOOD);
					Juego.puntuacion += 50;
					if(Juego.isMultiplayer2){
						if(gameManager.numPlayer == 1){
							gameManager.scorePlayer1 += 50;
						} else {
							gameManager.scorePlayer2 += 50;
						}
					}
					// The state is set before Destroy because Destroy takes effect at the end of
					// the frame; until then, other checks must see the note as spent.
					sensorPreBueno.nota.estado = Nota.Estado_Nota.NO_DISPONIBLE;
					Destroy(sensorPreBueno.nota.gameObject);
				}
				else {
					emitirParticulas(false);
					sensorPreBueno.nota.estado = Nota.Estado_Nota.MANTENIDA_EN_BUENA;
					notaMantenida = sensorPreBueno.nota;
					iluminaNota();
				}
			}
			// caso: NOTA BUENA NO MANTENIDA EN sensorPosterior
			else if (sensorPostBueno.nota != null && sensorPostBueno.nota.estado != Nota.Estado_Nota.NO_DISPONIBLE &&
				sensorPostBueno.nota.estado == Nota.Estado_Nota.BUENA) {
				
				// This branch is reached only when the pre-good sensor has no eligible note, so a
				// single touch judges at most one note.
				Juego.combos = 0;
				if (!sensorPostBueno.nota.esPulsacionLarga){
					emitirParticulas(true);
					mostrarLabelInfo(TipoInfo.GOOD);
					Juego.puntuacion += 50;
					if(Juego.isMultiplayer2){
						if(gameManager.numPlayer == 1){
							gameManager.scorePlayer1 += 50;
						} else {
							gameManager.scorePlayer2 += 50;
						}
					}
					sensorPostBueno.nota.estado = Nota.Estado_Nota.NO_DISPONIBLE;
					Destroy(sensorPostBueno.nota. gameObject);
				}
				else {
					emitirParticulas(false);
					sensorPostBueno.nota.estado = Nota.Estado_Nota.MANTENIDA_EN_BUENA;
					notaMantenida = sensorPostBueno.nota;
					iluminaNota();
				}
			}
			// caso: NOTA PERFECT
			else if (sensorPerfect.nota != null && sensorPerfect.nota.estado != Nota.Estado_Nota.NO_DISPONIBLE &&
				sensorPerfect.nota.estado == Nota.Estado_Nota.EN_PERFECT) {
				
				// combos is raised before the milestone checks, and it also counts perfect
				// long-note presses.
				Juego.combos ++;
				Juego.perfects ++;
				
				if (!sensorPerfect.nota.esPulsacionLarga){
					emitirParticulas(true);
					// ptosCombo is a long and is cast to int for the per-player scores. Worked
					// example: the 5th perfect in a row gives COMBO_X2 and 1000 points, the 16th
					// gives COMBO_X10 and 16000, and every other perfect gives 100.
					long ptosCombo = 1;
					if (Juego.combos == 5){
						mostrarLabelInfo(TipoInfo.COMBO_X2);
						ptosCombo = 1000;
						Juego.puntuacion += ptosCombo;
						if(Juego.isMultiplayer2){
							if(gameManager.numPlayer == 1){
								gameManager.scorePlayer1 += (int) ptosCombo;
							} else {
								gameManager.scorePlayer2 += (int) ptosCombo;
							}
						}
					}
					else if (Juego.combos == 16){
						mostrarLabelInfo(TipoInfo.COMBO_X10);
						ptosCombo = 16000;
						Juego.puntuacion += ptosCombo;
						if(Juego.isMultiplayer2){
							if(gameManager.numPlayer == 1){
								gameManager.scorePlayer1 += (int) ptosCombo;
							} else {
								gameManager.scorePlayer2 += (int) ptosCombo;
							}
						}
					}
					else{
						mostrarLabelInfo(TipoInfo.PERFECT);
						ptosCombo = 100;
						Juego.puntuacion += ptosCombo;
						if(Juego.isMultiplayer2){
							if(gameManager.numPlayer == 1){
								gameManager.scorePlayer1 += (int) ptosCombo;
							} else {
								gameManager.scorePlayer2 += (int) ptosCombo;
							}
						}
					}
					sensorPerfect.nota.estado = Nota.Estado_Nota.NO_DISPONIBLE;
					Destroy(sensorPerfect.nota.gameObject);
				}
				else {
					emitirParticulas(false);
					sensorPerfect.nota.estado = Nota.Estado_Nota.MANTENIDA_EN_PERFECT;
					notaMantenida = sensorPerfect.nota;
					iluminaNota();
				}
			}
			// caso FALLO PRÉVIO
			else if (sensorPreFallo.nota != null && sensorPreFallo.nota.estado != Nota.Estado_Nota.NO_DISPONIBLE &&
				sensorPreFallo.nota.estado == Nota.Estado_Nota.FALLO) {
				// A press in a fail zone breaks the combo and marks the note as spent, but it does
				// not destroy it, so the note keeps falling through the remaining sensors.
				mostrarLabelInfo(TipoInfo.BAD);
				Juego.combos = 0;
				sensorPreFallo.nota.estado = Nota.Estado_Nota.NO_DISPONIBLE;
				Debug.Log("nota previa: " + Sensor.estadoPrimeraNota);
				// The error sound plays only when the shared first-note state is not BUENA.
				if (Sensor.estadoPrimeraNota != Nota.Estado_Nota.BUENA){
					GameObject.Find("Reproductor").GetComponent<Reproductor>().reproducirError();
				}
			}
			else if (sensorPostFallo.nota != null && sensorPostFallo.nota.estado != Nota.Estado_Nota.NO_DISPONIBLE &&
				sensorPostFallo.nota.estado == Nota.Estado_Nota.FALLO) {
				mostrarLabelInfo(TipoInfo.BAD);
				Juego.combos = 0;
				sensorPostFallo.nota.estado = Nota.Estado_Nota.NO_DISPONIBLE;
				// The post-fail branch also skips the error sound when the first-note state is
				// FALLO.
				if (Sensor.estadoPrimeraNota != Nota.Estado_Nota.BUENA && Sensor.estadoPrimeraNota != Nota.Estado_Nota.FALLO){
					GameObject.Find("Reproductor").GetComponent<Reproductor>().reproducirError();
				}
			}
		}
	}
	
	void touchUp(Gesture gesture){
		if (gesture.pickObject == gameObject){
			iluminarBoton(false);
			Debug.Log("soltando boton: " + gameObject);
			float tiempoTranscurrido = Time.time - tiempoInicioPulsacion;
			// Only the release is judged here; notaMantenida holds nothing unless a long note was
			// pressed in time.
			gestionarSensoresEnPulsacionLarga(tiempoTranscurrido);
		}
	}
	
	void gestionarSensoresEnPulsacionLarga(float tiempoTranscurrido){
		// caso: NOTA MANTENIDA
		if (notaMantenida != null){
			if ((notaMantenida.estado == Nota.Estado_Nota.MANTENIDA_EN_BUENA || 
				notaMantenida.estado == Nota.Estado_Nota.MANTENIDA_EN_PERFECT) && notaMantenida.esPulsacionLarga){
					// In low-performance mode emitirParticulas makes no particles, so
					// particulasEnEmision is not touched.
					if(!Juego.lowPerformance){
						particulasEnEmision.GetComponent<ParticleAnimator>().autodestruct = true;
					}

	
				Debug.Log("duracion nota: " + notaMantenida.midi.DuracionEnSegundos);
				Debug.Log("tiempo boton mantenido: " + tiempoTranscurrido);
				Debug.Log("dur nota - margen: " + (notaMantenida.midi.DuracionEnSegundos - 0.3f));
				// A long note succeeds if held for at least its duration minus 0.3 s. Example: a
				// note of 1000 ms lasts 1.0 s, so holding it for 0.7 s or more succeeds.
				if (tiempoTranscurrido >= notaMantenida.midi.DuracionEnSegundos - 0.3f){
					// Points are 1, doubled for notes of 0.5 s or longer, then multiplied by 50
					// for good or 100 for perfect. Example: a 1.0 s perfect gives 1×2×100 = 200,
					// and a 0.4 s good gives 50.
					int puntos = 1;
					
					if (notaMantenida.midi.DuracionEnSegundos >= 0.5f){
						puntos *= 2;
					}

					switch (notaMantenida.estado){
					case Nota.Estado_Nota.MANTENIDA_EN_BUENA:
						puntos *= 50;
						mostrarLabelInfo(TipoInfo.GOOD);
						break;
					case Nota.Estado_Nota.MANTENIDA_EN_PERFECT:
						puntos *= 100;
						mostrarLabelInfo(TipoInfo.PERFECT);
						break;
					}

					Juego.puntuacion += puntos;
					if(Juego.isMultiplayer2){
						if(gameManager.numPlayer == 1){
							gameManager.scorePlayer1 += (int)puntos;
						} else {
							gameManager.scorePlayer2 += (int)puntos;
						}
					}
				}
				else {
					// Releasing too early counts as a miss and resets the combo.
					mostrarLabelInfo(TipoInfo.BAD);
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
				// The note is retired and destroyed whether it scored or missed.
				notaMantenida.estado = Nota.Estado_Nota.NO_DISPONIBLE;
				Destroy(notaMantenida.gameObject);
			}
		}
	}

	/// <summary>
	/// Shows one judgement label at a time. It hides the previous label, picks the shared label
	/// from Hero.instance, and starts a coroutine that hides the label once its animation stops.
	/// </summary>
	private void mostrarLabelInfo (TipoInfo tipoInfoNota){
		
		if (infoActiva != null){
			infoActiva.gameObject.SetActive(false);
		}
		
		switch (tipoInfoNota){
		case TipoInfo.GOOD:
			infoActiva = Hero.instance.lblGood;
			break;
		case TipoInfo.BAD:
			infoActiva = Hero.instance.lblBad;
			break;
		case TipoInfo.PERFECT:
			infoActiva = Hero.instance.lblPerfect;
			break;
		case TipoInfo.COMBO_X2:
			infoActiva = Hero.instance.lblComboX2;
			break;
		case TipoInfo.COMBO_X10:
			infoActiva = Hero.instance.lblComboX10;
			break;
		}
		
		infoActiva.gameObject.SetActive(true);
		StartCoroutine(esperarFinAnimacion(infoActiva.gameObject));
	}
	
	/// <summary>
	/// Polls every frame. The coroutine's first check runs inside StartCoroutine, so if no
	/// animation is playing the label is hidden straight away.
	/// </summary>
	IEnumerator esperarFinAnimacion (GameObject go){
		while (go.animation.isPlaying){
			yield return null;
		}
		go.SetActive(false);
	}
	
	/// <summary>
	/// Only direct children tagged LED are changed. Assigning sharedMaterial avoids creating a copy
	/// of the material for each renderer.
	/// </summary>
	void iluminarBoton(bool iluminar){
		Material ledIluminado = null;
		if (iluminar){
			ledIluminado = Hero.instance.materialLedIluminado;
		}
		else{
			ledIluminado= Hero.instance.materialLedNormal;
		}
		
		foreach (Transform child in transform){
			if (child.tag == "LED"){
				child.renderer.sharedMaterial = ledIluminado;
			}
		}
	}
	
	/// <summary>
	/// Spawns the hit particles as a child of the button. It creates nothing in low-performance
	/// mode and logs an error when no prefab is assigned.
	/// </summary>
	void emitirParticulas(bool pulsacionLarga){
		if (particulasNotaBuena != null  && !Juego.lowPerformance){

			particulasEnEmision = Instantiate(particulasNotaBuena) as Transform;
			particulasEnEmision.parent = transform;
			if (pulsacionLarga){
				particulasEnEmision.GetComponent<ParticleAnimator>().autodestruct = true;
			} else {
				particulasEnEmision.GetComponent<ParticleAnimator>().autodestruct = true;
			}
		}
		else if (particulasNotaBuena == null){
			Debug.LogError("No se ha adjuntado particulas para notas buenas o perfectas");
		}
	}
	/// <summary>
	/// Switches the held note's beam colour to its ON state.
	/// </summary>
	void iluminaNota () {
		notaMantenida.rayo.gameObject.GetComponent<ColorRayo>().changeValue(ColorRayo.Estado.ON);
		notaMantenida.rayo.gameObject.GetComponent<ColorRayo>().actualizaColor();
	}

	public enum TipoInfo {
		GOOD,
		BAD,
		PERFECT,
		COMBO_X2,
		COMBO_X10
	}
}
