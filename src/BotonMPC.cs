/*
 * Drives one sample pad. On touch-down it plays, restarts or stops its AudioSource and swaps the
 * LED material. On touch-up it either hands itself to the MPC singleton as the target of the
 * active control mode or resets a one-shot pad's LED. Playback on touch is skipped while a
 * loading, loop or pitch mode is selected, so in those modes a tap only selects the pad.
 */
using System.Collections;
using UnityEngine;

public class BotonMPC : MonoBehaviour
{
    public AudioClip sample;
    public Transform led;
    public bool admitePitch; //antes se podia hacer pitch, ahora hará toggle pitch


    //control activo
    BotonControlMPC.TipoControl controlActivo;

    //si está pulsado ya
    private bool pulsado;

    // Use this for initialization
    void Start (){
    }

    #region Subscribe
    void OnEnable() {
        EasyTouch.On_TouchUp += touchUP;
        EasyTouch.On_TouchDown += touchDown;
    }
    
    //ondisable suscribed event
    void OnDisable() {
        UnsubscribeEvent();
    }

    //ondestroy 
    void OnDestroy() {
        UnsubscribeEvent();
    }

    //unsubscribe event
    void UnsubscribeEvent() {
        EasyTouch.On_TouchDown -= touchDown;
        EasyTouch.On_TouchUp -= touchUP;
    }
    #endregion

    void touchDown(Gesture gesture){


        if(EasyTouch.GetCurrentPickedObject(gesture.fingerIndex) == this.gameObject && !pulsado){

            // Playback happens only when there is no active control, or when REC or MIC is active.
            if(Singletone<MPC>.instance.BotonControlActivo == null || (Singletone<MPC>.instance.BotonControlActivo != null && (Singletone<MPC>.instance.BotonControlActivo.tipoControl == BotonControlMPC.TipoControl.REC || Singletone<MPC>.instance.BotonControlActivo.tipoControl == BotonControlMPC.TipoControl.MIC))){

                    pulsado = true;

                    if(sample && audio.isPlaying){ 
                        audio.Stop();
                        // A one-shot pad restarts from the beginning and stays lit; a looping or
                        // pitch pad is stopped and its LED turned off.
                        if(!admitePitch && !audio.loop){ //si no está en modo pitch
                            audio.Play();
                            led.renderer.sharedMaterial = Singletone<MPC>.instance.materialLEDS;
                        }else if(admitePitch || audio.loop){
                            led.renderer.sharedMaterial = Singletone<MPC>.instance.materialNormal;
                        }
                    }else if(sample && !audio.isPlaying){
                        play();
                        led.renderer.sharedMaterial = Singletone<MPC>.instance.materialLEDS;
                    }
            }
        }
    }

    void touchUP(Gesture gesture)
    {
        //actualizar desde el controlado la selección del botón
        if(EasyTouch.GetCurrentPickedObject(gesture.fingerIndex) == this.gameObject && Singletone<MPC>.instance.BotonControlActivo != null){
            Singletone<MPC>.instance.BotonMPCActivo = this;
        }else if(EasyTouch.GetCurrentPickedObject(gesture.fingerIndex) == this.gameObject && !audio.loop){
            led.renderer.sharedMaterial = Singletone<MPC>.instance.materialNormal;
        }
        pulsado = false;
    }

    /*------------
        MÉTODOS
    --------------*/
    
    private void play(){
        if(sample){
            audio.clip = sample;
            audio.Play();
        }else{
            Debug.LogError("No se ha adjuntado el sample al boton");
        }
    }

    
    /// <summary>
    /// Waits for the clip's length in seconds, then restores the normal LED material.
    /// </summary>
    private IEnumerator apagarLed(){
        yield return new WaitForSeconds(audio.clip.length);
        led.renderer.sharedMaterial = Singletone<MPC>.instance.materialNormal;
    }
  
}
