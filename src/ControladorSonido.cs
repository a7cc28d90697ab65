/*
 * Singleton that plays clips on caller-supplied AudioSources with fixed distance settings. It
 * keeps a list of the sources it started so it can later stop them or change their pitch. Each
 * frame, the list drops entries whose AudioSource has been destroyed.
 */
using UnityEngine;
using System.Collections.Generic;

public class ControladorSonido : Singletone<ControladorSonido> {

    //variables
    private List<Clip> audioActivo;



    //getters & setters

    //constructores
    void Awake(){

        audioActivo = new List<Clip>();

        try{
            // Parented to the main camera at its origin; if no object has that tag, the null
            // access throws and only a message is logged.
            transform.parent = GameObject.FindGameObjectWithTag("MainCamera").transform;
            transform.localPosition = new Vector3(0f,0f,0f);
        }catch{
            Debug.Log("No se puede encontrar la Main camara para poner el controlador de sonido");
        }
        
    }

    void Update(){ 
        updateAudioActivo();
    }

    //métodos

    public void Play(AudioSource sourcePlay, AudioClip clip){
        Play(sourcePlay, clip, 1);
    }

    public void Play(AudioSource sourcePlay, AudioClip clip, float volumen){
        // Keeps the source's current loop setting when no loop flag is given; the shortest
        // overload uses volume 1.
        Play(sourcePlay, clip, volumen, sourcePlay.loop);
    }

    public void Play(AudioSource sourcePlay, AudioClip clip, float volumen, bool loop){
        setSource(ref sourcePlay, clip, volumen);
        sourcePlay.loop = loop;
        sourcePlay.Play();
        // Every call adds an entry, even for a source already listed; lookups then match the first
        // entry.
        audioActivo.Add(new Clip{audioSource = sourcePlay, volumenPorDefecto = volumen});
    }

    public void stopSound(AudioSource clipParar){
        try{
            // For a source not in the list, Find returns null, so the access throws and is logged
            // instead.
            audioActivo.Find(s => s.audioSource == clipParar).audioSource.Stop();
        }catch{
            Debug.LogError("Error intentando parar el clip de sonido "+clipParar);
        }
    }

    public void pitch(AudioSource clipPitch, float pitch){
        try{    
            audioActivo.Find(s => s.audioSource == clipPitch).audioSource.pitch = pitch;
        }catch{
            Debug.LogError("Error intentando realizar un Pitch en el clip de sonido "+clipPitch);
        }
    }

    private void setSource(ref AudioSource source, AudioClip clip, float volumen){
        source.rolloffMode = AudioRolloffMode.Linear;

        source.dopplerLevel = .2f;
        source.minDistance = 150;
        source.maxDistance = 1500;
        source.clip = clip;
        source.volume = volumen;
    }

    private void updateAudioActivo(){
        List<Clip> aux = new List<Clip>();
        try{
            foreach(Clip c in audioActivo){
                // Unity's overloaded comparison treats a destroyed AudioSource as false. Matches
                // are collected first and removed afterwards, because removing during a foreach
                // throws.
                if(c.audioSource == false){
                    aux.Add(c);
                }
            }
        }catch{
            Debug.LogError("Error actualizando clips de audio activos");
            return;
        }


        foreach(Clip c in aux){
            audioActivo.Remove(c);
        }



    }

    //clases
    private class Clip{

        public AudioSource audioSource{get; set;}
        public float volumenPorDefecto{ get; set; }
    }
}
