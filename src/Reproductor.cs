/*
 * Runs one song of the rhythm game. Awake picks the Cancion, loads it, starts the audio after 0.1
 * s, and launches one spawning coroutine per lane, a recalibration loop and an end-of-song timer.
 * In single player the Cancion comes from Juego; in multiplayer it is found by name from the
 * Photon room's property among ListaCancionesMP's lists. Each lane coroutine waits until a note's
 * start time minus tiempoLlegada, then spawns a short or stretched note. tiempoActual counts from
 * Awake and is refreshed in Update, and each call to actualizarTiempoLlegadaNota replaces
 * tiempoLlegada with a new measurement.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

//REPRODUCTOR_________________________________________________________________________________

public class Reproductor : MonoBehaviour {

	#region VARIABLES
    ///VARIABLES INSPECTOR________________________________
    public AudioClip sonidoError;

    private float inicioRecalibracion;
    public GUIText lblTiempo;
    public GUIText lblTiempoReal;
	public Cancion cancion;
	public Transform pbNotaCarril1;
	public Transform pbNotaCarril2;
    public Transform pbNotaCarril3;
    public Transform pbNotaCarril4;
    public Transform pbNotaCalibracion;
	public bool showDebug = true;
    public static bool esFinalPartida = false;///Indica si se ha acabado de reproducir todas las notas de la canción

    private float retraso_carga_escena;
    private float retraso_inicial;
    /// <summary>
    /// Lead time subtracted from every note's start. This default is replaced by a nonzero saved
    /// "calibrado" value and then by each recalibration.
    /// </summary>
    public float tiempoLlegada = 3.9280498f;
	private float tiempoActual;
    private float tiempoReal;
    /// Gets tiempoActual.
    public float TiempoActual{
		get{return tiempoActual;}
	}
    #endregion
    
    #region METODOS
    void Awake() {
        if (!Juego.isMultiplayer2)
            cancion = Juego.cancionSeleccionada.GetComponent<Cancion>();
        else 
        {
            // The room's "cancion" property holds a Cancion object name. A name containing "Pro"
            // is searched in cPro and any other name in cAmateur. With no match, cancion keeps its
            // Inspector value.
            string nombreCancion = PhotonNetwork.room.customProperties["cancion"].ToString();
            ListaCancionesMP listaCanciones = GameObject.Find("_Code").GetComponent<ListaCancionesMP>();
            if (nombreCancion.Contains("Pro"))
            {
                for (int i = 0; i < listaCanciones.cPro.Length; i++)
                {
                    if (listaCanciones.cPro[i].name == nombreCancion)
                    {
                        cancion = listaCanciones.cPro[i];
                        break;
                    }
                }
            }
            else
            {
                for (int i = 0; i < listaCanciones.cAmateur.Length; i++)
                {
                    if (listaCanciones.cAmateur[i].name == nombreCancion)
                    {
                        cancion = listaCanciones.cAmateur[i];
                        break;
                    }
                }
            }

            // Sets Photon's message queue running once the song has been chosen.
            PhotonNetwork.isMessageQueueRunning = true;
        }
        cancion.cargar();
        this.audio.clip = cancion.clip;
        this.audio.volume = Juego.volumen;
        // retraso_carga_escena is the zero point of tiempoActual; Update subtracts it from
        // Time.time.
        StartCoroutine(empezarPlayCancion());
        retraso_carga_escena = Time.time;//el audio siempre empieza a sonar antes de que el gameplay haya movido a posicion las notas 
        
        //RECALIBRACION_________________________________________________
        float calibrado = PlayerPrefs.GetFloat("calibrado");

        // A stored 0, which is also what GetFloat returns for a missing key, keeps the default
        // lead time.
        if (calibrado != 0)
        {
            tiempoLlegada = calibrado;
        }
        // The lanes start in the same frame, before any Update, so tiempoActual is still 0 and
        // each first wait is the note's start minus the lead time.
        StartCoroutine(reproducirNotasCarril1());
        StartCoroutine(reproducirNotasCarril2());
        StartCoroutine(reproducirNotasCarril3());
        StartCoroutine(reproducirNotasCarril4());
        // recalibrar runs after the lanes start, so their first waits use the stored or default
        // lead time, not a measured one.
        recalibrar();
        esFinalPartida = false;
        StartCoroutine(finPartida());
    }
    private IEnumerator empezarPlayCancion()
    {
        yield return new WaitForSeconds(0.1f);
        this.audio.Play();
    }
	void Update(){
        tiempoActual = Time.time - retraso_carga_escena;
        lblTiempo.text =  tiempoActual.ToString() +"s";
	}
    //Espera a que termine la canción
    private IEnumerator finPartida(){
        // Waits the clip length plus 0.5 s from Awake, not from the delayed Play. It then flags
        // the end, shows an interstitial and, 1 s later, ends the match. Game over is not checked
        // here.
        yield return new WaitForSeconds(this.audio.clip.length+0.5f);
        esFinalPartida = true;
        Singletone<PubliMngr>.instance.ShowInterstitialPubli();
        yield return new WaitForSeconds(1.0f);
        Singletone<Juego>.instance.finPartida();
    }

    ///RECALIBRACION_________________________________________________________________________________
    
    private void recalibrar(){
        inicioRecalibracion = Time.time;
        // inicializar is called on the prefab's Nota before cloning; the calibration note gets no
        // NotaMidi.
        pbNotaCalibracion.GetComponent<Nota>().inicializar(null, false);
        Instantiate(pbNotaCalibracion);
    }
    public IEnumerator actualizarTiempoLlegadaNota(){
        // Measured lead is the seconds from the last recalibrar call to now. A note spawned at
        // 10.0 s and reported at 13.9 s gives 3.9.
        float recalibrado = Time.time - inicioRecalibracion;
        tiempoLlegada = recalibrado;
        if (showDebug)
            Debug.Log("recalibrado: " + recalibrado);
        // Recalibration repeats only while the game isn't over. The one-frame yield puts the next
        // calibration note in the following frame.
        if (!Singletone<Juego>.instance.esGameOver()){
            yield return null;
            recalibrar();
        }
    }

    //El que la duracion sea menor que 120ms -> nota, si no, se imprime un rayo------

    public IEnumerator reproducirNotasCarril1(){
		foreach(NotaMidi nota in cancion.notasCarril1){
			// Game over is checked before each wait, so a note that is already waiting can still
			// spawn after game over.
			if(!Singletone<Juego>.instance.esGameOver()){
				// Wait = start in seconds − elapsed − lead. A note at 8000 ms, with 1.0 s elapsed
				// and a 3.9 s lead, waits 8 − 1 − 3.9 = 3.1 s. Elapsed is read after the previous
				// wait, so the waits stay tied to the song clock.
				float tiempoEspera = nota.TiempoInicio*0.001f - tiempoActual - tiempoLlegada;
				yield return new WaitForSeconds(tiempoEspera);
                // Example: a 1500 ms note is long, so the first child of its prefab is scaled on y
                // to 1.5.
                if (nota.DuracionEnMilisegundos <= 120){
					pbNotaCarril1.GetComponent<Nota>().inicializar(nota, false);
                    Instantiate(pbNotaCarril1);
                }
				else{
					pbNotaCarril1.GetComponent<Nota>().inicializar(nota, true);
					// The scale is written on the prefab, so later short notes cloned in this lane
					// keep it until another long note changes it.
					Vector3 escalaRayo = pbNotaCarril1.GetChild(0).localScale;
					float zEscalaUnidad = 1.0f;
					float zEsc = zEscalaUnidad*(nota.DuracionEnSegundos*(1.0f));//la duracion*escalainicial=escala proporcional
					pbNotaCarril1.GetChild(0).gameObject.transform.localScale = new Vector3(escalaRayo.x, zEsc, escalaRayo.z);
                    Instantiate(pbNotaCarril1);
				}
			}
            else
                break;
		}
	}
    /// <summary>
    /// Same as lane 1, using notasCarril2 and pbNotaCarril2.
    /// </summary>
    public IEnumerator reproducirNotasCarril2()
    {
        foreach (NotaMidi nota in cancion.notasCarril2)
        {
            if (!Singletone<Juego>.instance.esGameOver())
            {
                float tiempoEspera = nota.TiempoInicio * 0.001f - tiempoActual - tiempoLlegada;
                yield return new WaitForSeconds(tiempoEspera);
                if (nota.DuracionEnMilisegundos <= 120)
                {
                    pbNotaCarril2.GetComponent<Nota>().inicializar(nota, false);
                    Instantiate(pbNotaCarril2);
                }
                else
                {
                    pbNotaCarril2.GetComponent<Nota>().inicializar(nota, true);
                    Vector3 escalaRayo = pbNotaCarril2.GetChild(0).localScale;
                    float zEscalaUnidad = 1.0f;
                    float zEsc = zEscalaUnidad * (nota.DuracionEnSegundos * (1.0f));//la duracion*escalainicial=escala proporcional
                    pbNotaCarril2.GetChild(0).gameObject.transform.localScale = new Vector3(escalaRayo.x, zEsc, escalaRayo.z);
                    Instantiate(pbNotaCarril2);
                }
            }
            else
                break;
        }
    }
    /// <summary>
    /// Same as lane 1, using notasCarril3 and pbNotaCarril3.
    /// </summary>
    public IEnumerator reproducirNotasCarril3()
    {
        foreach (NotaMidi nota in cancion.notasCarril3)
        {
            if (!Singletone<Juego>.instance.esGameOver())
            {
                 float tiempoEspera = nota.TiempoInicio * 0.001f - tiempoActual - tiempoLlegada;
                yield return new WaitForSeconds(tiempoEspera);
                if (nota.DuracionEnMilisegundos <= 120)
                {
                    pbNotaCarril3.GetComponent<Nota>().inicializar(nota, false);
                    Instantiate(pbNotaCarril3);
                }
                else
                {
                    pbNotaCarril3.GetComponent<Nota>().inicializar(nota, true);
                    Vector3 escalaRayo = pbNotaCarril3.GetChild(0).localScale;
                    float zEscalaUnidad = 1.0f;
                    float zEsc = zEscalaUnidad * (nota.DuracionEnSegundos * (1.0f));//la duracion*escalainicial=escala proporcional
                    pbNotaCarril3.GetChild(0).gameObject.transform.localScale = new Vector3(escalaRayo.x, zEsc, escalaRayo.z);
                    Instantiate(pbNotaCarril3);
                }
            }
            else
                break;
        }
    }
    /// <summary>
    /// Same as lane 1, using notasCarril4 and pbNotaCarril4, plus a debug print of the elapsed time
    /// at each spawn.
    /// </summary>
    public IEnumerator reproducirNotasCarril4(){
		foreach(NotaMidi nota in cancion.notasCarril4) {
			if(!Singletone<Juego>.instance.esGameOver()){
				float tiempoEspera = nota.TiempoInicio*0.001f - tiempoActual - tiempoLlegada;
				yield return new WaitForSeconds(tiempoEspera);
				if(showDebug)
					print ("tn: "+tiempoActual);
                if (nota.DuracionEnMilisegundos <= 120){
					pbNotaCarril4.GetComponent<Nota>().inicializar(nota, false);
                    Instantiate(pbNotaCarril4);
                }
				else{
					pbNotaCarril4.GetComponent<Nota>().inicializar(nota, true);
					Vector3 escalaRayo = pbNotaCarril4.GetChild(0).localScale;
					float zEscalaUnidad = 1.0f;
					float zEsc = zEscalaUnidad*(nota.DuracionEnSegundos*(1.0f));//la duracion*escalainicial=escala proporcional
					pbNotaCarril4.GetChild(0).gameObject.transform.localScale = new Vector3(escalaRayo.x, zEsc, escalaRayo.z);
                    Instantiate(pbNotaCarril4);
				}
			}
            else
                break;
		}
	}
    #endregion

    #region METODOS_OTROS

    public void reproducirError(){
        // Plays the error sound on top of the song at five times Juego.volumen.
        this.audio.PlayOneShot(sonidoError, Juego.volumen * 5f);
    }

    #endregion
}
