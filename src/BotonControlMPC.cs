/*
 * Handles taps on the MPC's control buttons. EasyTouch touch-up events reach touchUp, which checks
 * the tapped object. For mode buttons it also claims the MPC singleton's active-control slot and
 * toggles this button's lit state, and then it runs the per-type action in operacionSegunTipo. The
 * microphone device name and on/off flag are static, so every control instance shares them. A
 * coroutine counts seconds in MPC.tiempoGrabando until the take is stopped or reaches its length
 * limit. Both recording paths end by calling MPC.finGrabacion, which opens the post-recording
 * panel.
 */
using UnityEngine;
using System.Collections;

public class BotonControlMPC : MonoBehaviour {
    
    public enum TipoControl {PITCH,MENOS_TEMPO,MAS_TEMPO, LOOP, LOAD_SAMPLE, SHARE,MIC,REC,MENU}
    public TipoControl tipoControl;

    /// <summary>
    /// Lit state of this button; toggled on each mode press in touchUp and read by activarBoton to
    /// show or hide the LED child.
    /// </summary>
    private bool activado;

    /// <summary>
    /// Shared by every control button; flipped on each MIC press and cleared when the time limit is
    /// reached.
    /// </summary>
    private static bool grabandoMIC;

    public static string nombreDispositivoMIC = null;
  
    void OnEnable() {
		EasyTouch.On_TouchUp += touchUp;
	}

	void OnDisable() {
		UnsubscribeEvent();
	}

	void OnDestroy() {
		UnsubscribeEvent();
	}

    void UnsubscribeEvent() {
		EasyTouch.On_TouchUp -= touchUp;
	}

    // Use this for initialization
	void Start () {}

    
    void touchUp(Gesture gesture)
    {
        

        // Every subscribed button receives every touch-up, so only the one whose object is under
        // that finger reacts.
        if(EasyTouch.GetCurrentPickedObject(gesture.fingerIndex) == gameObject)
        {

            audio.Play();

            // Only these mode types take the active-control slot and toggle their lit state; the
            // remaining types go straight to their action.
            if(tipoControl == TipoControl.LOAD_SAMPLE || tipoControl == TipoControl.LOOP || tipoControl == TipoControl.PITCH || tipoControl == TipoControl.MIC || tipoControl == TipoControl.REC){
                // The previous mode button is switched off only when it differs from this one,
                // neither of them is REC, and no recording is running. So REC stays lit alongside
                // another mode, and modes are not swapped mid-recording.
                if(Singletone<MPC>.instance.BotonControlActivo != null && Singletone<MPC>.instance.BotonControlActivo != this && tipoControl != TipoControl.REC && Singletone<MPC>.instance.BotonControlActivo.tipoControl != BotonControlMPC.TipoControl.REC && Singletone<MPC>.instance.grabando == false)
                {
                    Singletone<MPC>.instance.BotonControlActivo.desactivar();
                }
                Singletone<MPC>.instance.BotonControlActivo = this;

                // The toggle runs before the action so activarBoton shows the new state. The first
                // press lights the LED; the second turns it off and clears both the active control
                // and the selected pad.
                activado = activado ? false : true;
                if(activado == false){
                    Singletone<MPC>.instance.resetearControlesActivos();
                }
                
            }
            operacionSegunTipo();
        }
    }

    /*------------
        MÉTODOS
    --------------*/
    

    private void apagarBotonActivoPrevio(){
        activado = false;
        switch (tipoControl) {
            case TipoControl.PITCH:
                activarBoton("ledPitch");
                break;
            case TipoControl.LOAD_SAMPLE:
                activarBoton("ledLoad");
                break;
            case TipoControl.LOOP:
                activarBoton("ledLoop");
                break;
            case TipoControl.REC:
                activarBoton("BotonRojoREC");
                break;
            case TipoControl.MIC:
                activarBoton("ledMic");
                break;
            case TipoControl.SHARE:
                break;
            case TipoControl.MENU:
                Application.LoadLevel("MenuPrincipal");
                break;
        }
    }

    /// <summary>
    /// Used on the way to the menu: if REC is the active control, its LED is turned off and
    /// Grabador.activar is called again.
    /// </summary>
    private void desactivarREC(){
         if(Singletone<MPC>.instance.BotonControlActivo != null && Singletone<MPC>.instance.BotonControlActivo.tipoControl == TipoControl.REC){
            Singletone<MPC>.instance.BotonControlActivo.desactivar();
            Singletone<Grabador>.instance.activar();
        }
    }

    private void operacionSegunTipo()
    {
        switch (tipoControl)
        {
            case TipoControl.PITCH:
                activarBoton("ledPitch");
                detenerMicro();
                break;
            case TipoControl.LOAD_SAMPLE:
                activarBoton("ledLoad");
                detenerMicro();
                break;
            case TipoControl.LOOP:
                activarBoton("ledLoop");
                detenerMicro();
                break;
            case TipoControl.REC:
                detenerMicro();
                activarBoton("BotonRojoREC");
                Debug.Log("grabando: "+Singletone<Grabador>.instance.recOutput);
                Singletone<Grabador>.instance.activar();
                // Each REC press flips the recording flag. The press that turns it off ends the
                // session and opens the post-recording panel; the press that turns it on clears
                // the microphone flag, so this take saves through Grabador.
                Singletone<MPC>.instance.grabando = !Singletone<MPC>.instance.grabando;
                if(Singletone<MPC>.instance.grabando == false)
                    Singletone<MPC>.instance.finGrabacion();
                else
                    Singletone<MPC>.instance.finGrabacionMIC = false;
                break;
            case TipoControl.MIC:
                activarBoton("ledMic");
                // True starts a take. False stops the device and its timer coroutine, and the
                // post-recording panel opens only when a clip was captured.
                grabandoMIC = !grabandoMIC;
                Debug.Log("grabando micro? "+grabandoMIC);
                
                if(!grabandoMIC){
                    detenerMicro();
                    StopAllCoroutines();
                    Singletone<MPC>.instance.finGrabacionMIC = true;

                    if(Singletone<MPC>.instance.microfono.clip != null)
                        Singletone<MPC>.instance.finGrabacion();
                }else{
                    grabarConMicrofono();
                }

                break;
            case TipoControl.SHARE:
                detenerMicro();
                Singletone<MPC>.instance.mostrarVentanaShare(true);
                break;
            case TipoControl.MENU:
                detenerMicro();
                desactivarREC();
                Application.LoadLevel("MenuPrincipal");
                break;
        }
    }

    /// <summary>
    /// Called by touchUp on the previously active button when a new mode is chosen; it clears the
    /// lit flag and hides the LED, and for MIC it also ends the capture device.
    /// </summary>
    private void desactivar()
    {
        activado = false;
        switch (tipoControl)
        {
            case TipoControl.PITCH:
                activarBoton("ledPitch");
                break;
            case TipoControl.LOAD_SAMPLE:
                activarBoton("ledLoad");
                break;
            case TipoControl.LOOP:
                activarBoton("ledLoop");
                break;
            case TipoControl.REC:
                activarBoton("BotonRojoREC");
                break;
            case TipoControl.MIC:
                activarBoton("ledMic");
                if(nombreDispositivoMIC != string.Empty)
                    Microphone.End(nombreDispositivoMIC);
                break;

        }
    }

    /// <summary>
    /// Searches only direct children for the first one with this exact name and sets it active to
    /// match activado; if nothing matches, nothing changes.
    /// </summary>
    private void activarBoton(string nombreLed){
            
            foreach(Transform t in this.transform){
                if(t.name == nombreLed){
                    Debug.Log(t.name +", activado: "+activado);
                    t.gameObject.SetActive(activado);
                    break;
                }
            }
            
        }

    private void grabarConMicrofono(){

        if(Microphone.devices.Length <= 0){
            Debug.LogError("No hay un microfono conectado");
            return;
        }

        // The first listed device is used, and its name is kept so any instance can stop it later.
        string device = nombreDispositivoMIC = Microphone.devices[0];

        int duracionMaxGrab = 30; //maximo 30 segundos

        //pedir premium para ampliar grabacion
        if(Juego.versionPRO)
            duracionMaxGrab = 180; //3min
        

        Singletone<MPC>.instance.microfono.clip = Microphone.Start (device, false, duracionMaxGrab, 44100); // empezamos a grabar (false indica que no queremos que se repita automáticamente)
        Singletone<MPC>.instance.finGrabacionMIC = false;
        Singletone<MPC>.instance.tiempoGrabando = 0;

        StartCoroutine(esperarFinGrabacionMicro(duracionMaxGrab));
    }

    public void detenerMicro(){
        if(nombreDispositivoMIC != string.Empty)
            Microphone.End(nombreDispositivoMIC);

    }

    /// <summary>
    /// Counts whole seconds while the take is live. The loop ends when MIC is pressed off, the clip
    /// is gone or the counter reaches the limit. Only the limit case cleans up here: with a limit
    /// of 30, after the 30th tick the flags are cleared, the device stops, the post-recording panel
    /// opens and the LED goes dark.
    /// </summary>
    private IEnumerator esperarFinGrabacionMicro(int duracion){
        while(Singletone<MPC>.instance.finGrabacionMIC == false && Singletone<MPC>.instance.microfono.clip != null && Singletone<MPC>.instance.tiempoGrabando < duracion){
            yield return new WaitForSeconds(1f);
            Singletone<MPC>.instance.tiempoGrabando++;
        }

        if(Singletone<MPC>.instance.tiempoGrabando >= duracion){
            Singletone<MPC>.instance.finGrabacionMIC = true;
            grabandoMIC = false;
            Microphone.End(nombreDispositivoMIC);
            if(Singletone<MPC>.instance.microfono.clip != null){
                Singletone<MPC>.instance.finGrabacion();
                activado = false;
                activarBoton("ledMic");
            }
        }
    }

}
