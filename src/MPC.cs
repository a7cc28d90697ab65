/*
 * Central MPC singleton holding the scene's UI references, the selected control button and pad,
 * and the recording flags shared with the control buttons. Selecting a pad through BotonMPCActivo
 * runs the active control's action: LOAD_SAMPLE opens the sample window, LOOP toggles looping and
 * PITCH toggles the pad's place in the pitch pool. Samples come from Resources by category folder,
 * or, for TRACKS, from a file in persistentDataPath. One coroutine loads that file and hands it
 * through sampleACargar to a second, which attaches it to the selected pad and closes the window.
 * finGrabacion stops the loaded pads and opens the post-recording panel.
 */
using System.IO;
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MPC : Singletone<MPC> {

    public AndroidBackButton backButton;
    public Material materialLEDS;
    public Material materialNormal;

    public AudioSource microfono;

    public UILabel lblBPM;
    public UIPanel ventana;
    public UIPanel panelShare;
    public UIGrid gridActivo;
    public BotonTituloTabSamples botonTabActivo;
    public Sample.CategoriaSample categoriaActiva;
    public UIGrid gridSamplesBASS,gridSamplesDRUMS,gridSamplesLOOPS,gridSamplesTRACKS,gridSamplesSYNTHS;
    public UIPanel panelPostREC;
    public TabSample.EstadoTab estadoVentanaSamples;
    public bool grabando;
    public bool finGrabacionMIC;
    public int tiempoGrabando;

    public UIInput tbNombreGrabacion;

    private BotonControlMPC botonControlActivo;
    /// <summary>
    /// Reads and writes go through the singleton instance's field, so every MPC reference shares
    /// one active control.
    /// </summary>
    public BotonControlMPC BotonControlActivo {
        get{
            return Singletone<MPC>.instance.botonControlActivo;
        }
        set{
            Singletone<MPC>.instance.botonControlActivo = value;
        }
    }


    //controles activos
    public BotonMPC botonMPCActivo;
    /// <summary>
    /// Assigning a pad triggers the current control's action; without an active control nothing
    /// runs and an error is logged.
    /// </summary>
    public BotonMPC BotonMPCActivo {
        get{
            return botonMPCActivo;
        }
        set{
            Singletone<MPC>.instance.botonMPCActivo = value;
            Debug.Log(Singletone<MPC>.instance.botonMPCActivo);

            if(Singletone<MPC>.instance.botonControlActivo){
                realizarAccionControl();
            }else{
                Debug.LogError("Hay que indicar previamente un boton de control activo a la MPC");
            }

        }
    }
 

    /// <summary>
    /// Writes the backing fields directly, so clearing the pad does not trigger an action.
    /// </summary>
    public void resetearControlesActivos(){
        Debug.Log("reseteando controles activos...");
        Singletone<MPC>.instance.botonControlActivo = null;
        Singletone<MPC>.instance.botonMPCActivo = null;
    }

    /// <summary>
    /// variables de parámetros extra para jugar
    /// </summary>
    public List<BotonMPC> botonesEnPitch;
    /// <summary>
    /// Pads with a sample assigned, each listed once; detenerSamples stops the ones playing.
    /// </summary>
    public List<BotonMPC> botonesCargados;

    void Start(){
        PubliMngr.instance.ShowInterstitialPubli();
    }

    void Update(){
        
    }


    private void realizarAccionControl(){
        Debug.Log("control: "+Singletone<MPC>.instance.botonControlActivo.tipoControl);

        // Other control types do nothing here.
        switch (Singletone<MPC>.instance.botonControlActivo.tipoControl) {
            case BotonControlMPC.TipoControl.LOAD_SAMPLE:
                abrirTabs();
                break;
            case BotonControlMPC.TipoControl.LOOP:
                configurarLoop();
                break;
            case BotonControlMPC.TipoControl.PITCH:
                adjuntarAPoolDePitch();
                break;
        }
    }


    /// <summary>
    /// Hand-off slot between the file-loading coroutine and the one waiting to attach the clip;
    /// null means nothing is ready yet.
    /// </summary>
    AudioClip sampleACargar;
    /// <summary>
    /// Player tracks are looked up by exact file name in persistentDataPath. The wait coroutine
    /// starts only when a match was found.
    /// </summary>
    private void buscarArchivoTrackPropioDelJuegador(string nombre){
        DirectoryInfo dir = new DirectoryInfo(Application.persistentDataPath);

        FileInfo[] info = dir.GetFiles();
        bool encontrado = false;

        foreach (FileInfo f in info){
            Debug.Log("nombre sample propio a cargar: "+f.Name);
            // Only the first exact, case-sensitive match starts a load.
            if(f.Name == nombre){
                Debug.Log("nombre sample propio a cargar: "+f.Name);
                StartCoroutine(cargarArchivoSamplePropioDelJugador(f.FullName));
                encontrado = true;
                break;
            }
                    
            
        }
        if(encontrado)
            StartCoroutine(esperarCargaSamplePropio());
    }

    private IEnumerator cargarArchivoSamplePropioDelJugador(string path){
        WWW www = new WWW ("file://"+path);
        AudioClip myAudioClip = www.audioClip;
        while (!myAudioClip.isReadyToPlay){
            yield return www;
        }

        AudioClip clip = www.GetAudioClip(false); //PARA CARGAR RUTA LOCAL : http://unitygems.com/downloadaudio/

        //nombre del clip cargado
        string[] parts = path.Split('\\', '/');
        clip.name = parts[parts.Length - 1];

        Singletone<MPC>.instance.sampleACargar = clip;
    }
    /// <summary>
    /// Polls once per frame until the loader fills sampleACargar, attaches the clip to the selected
    /// pad, then clears the slot so the next load waits again.
    /// </summary>
    private IEnumerator esperarCargaSamplePropio(){
        while(Singletone<MPC>.instance.sampleACargar == null){
            yield return null;
        }
        adjuntarSampleAboton(Singletone<MPC>.instance.sampleACargar);
        Singletone<MPC>.instance.sampleACargar = null;
    }

    public void cargarSample(Sample sample){

        // An empty path means the category has no folder, as with NONE, and the load is refused.
        string ruta = getRutaSample(sample);

        if(ruta != string.Empty) {

            Debug.Log(ruta+"/" + sample.Titulo);
            Debug.Log(Singletone<MPC>.instance.botonMPCActivo);

            AudioClip clip = null;

            // Other categories resolve synchronously from Resources at folder/title, so a BASS
            // sample titled Kick loads from Samples/Bass/Kick.
            if(sample.Categoria != Sample.CategoriaSample.TRACKS){
                //carga de samples: se realizará in local
                clip = Resources.Load(ruta+"/" + sample.Titulo)as AudioClip;
                adjuntarSampleAboton(clip);
            
            }else{
                //carga de samples: se realizará in local
                buscarArchivoTrackPropioDelJuegador(sample.Titulo);
                
            }

        }else{
            Debug.LogError("La ruta del sample: " + sample.ToString() + " no se ha calculado correctamente");
        }
    }

    /// <summary>
    /// Assigns the clip to the selected pad and adds the pad to the loaded list once. The LED is
    /// lit when the pad is looping or in the pitch pool and normal otherwise. The sample window
    /// then closes.
    /// </summary>
    private void adjuntarSampleAboton(AudioClip clip){
        Debug.Log(clip);

        Singletone<MPC>.instance.botonMPCActivo.sample = clip;

        if(!Singletone<MPC>.instance.botonesCargados.Contains(Singletone<MPC>.instance.botonMPCActivo))
            Singletone<MPC>.instance.botonesCargados.Add(Singletone<MPC>.instance.botonMPCActivo);

        if((Singletone<MPC>.instance.botonMPCActivo.admitePitch && Singletone<MPC>.instance.botonesEnPitch.Contains(Singletone<MPC>.instance.botonMPCActivo)) || Singletone<MPC>.instance.botonMPCActivo.audio.loop){
            
            //actualizo el led
            Singletone<MPC>.instance.botonMPCActivo.led.renderer.sharedMaterial = Singletone<MPC>.instance.materialLEDS;
        }else{
                
            //actualizo el led
            Singletone<MPC>.instance.botonMPCActivo.led.renderer.sharedMaterial = Singletone<MPC>.instance.materialNormal;
        }

        
        cerrarTabs();
            
    }

    /// <summary>
    /// Maps a category to its Resources folder; any category without a case returns string.Empty.
    /// </summary>
    public string getRutaSample(Sample s){
        string ruta = string.Empty;

        switch (s.Categoria) {
            case Sample.CategoriaSample.BASS:
                ruta = "Samples/Bass";
                break;
            case Sample.CategoriaSample.DRUMS:
                ruta = "Samples/Drums";
                break;
            case Sample.CategoriaSample.LOOPS:
                ruta = "Samples/Loops";
                break;
            case Sample.CategoriaSample.SYNTHS:
                ruta = "Samples/Synths";
                break;
            case Sample.CategoriaSample.TRACKS:
                ruta = "Samples/Tracks";
                break;
        }

        return ruta;
    }

    /// <summary>
    /// Hides the back button while the window is open and falls back to the BASS grid when no
    /// category has been chosen.
    /// </summary>
    void abrirTabs(){

        backButton.gameObject.SetActive(false);
        Singletone<MPC>.instance.ventana.gameObject.SetActive(true);
        Singletone<MPC>.instance.estadoVentanaSamples = TabSample.EstadoTab.ABIERTA;

        //por defecto abrimos la tab de BASS
        if(Singletone<MPC>.instance.categoriaActiva == Sample.CategoriaSample.NONE)
            Singletone<MPC>.instance.setCategoriaActiva(Sample.CategoriaSample.BASS);


        if(Singletone<MPC>.instance.ventana){
            animacionOpenCloseVentanaSamples();
        }else{
            Debug.LogError("No se ha adjuntado el UIPaNEL del carga samples a la MPC");
        }
            

    }

    /// <summary>
    /// Plays the open or exit animation matching estadoVentanaSamples; only opening waits for the
    /// animation to finish and then asks the active grid to reposition.
    /// </summary>
    private void animacionOpenCloseVentanaSamples(){
        string nombreAnim = string.Empty;
        switch (Singletone<MPC>.instance.estadoVentanaSamples) {
            case TabSample.EstadoTab.ABIERTA:
                nombreAnim = "TabSamplesOpen";
                Singletone<MPC>.instance.ventana.animation.Play(nombreAnim);
                StartCoroutine(esperarFinAnimacion());
                break;
            case TabSample.EstadoTab.CERRADA:
                nombreAnim = "TabSamplesExit";
                Singletone<MPC>.instance.ventana.animation.Play(nombreAnim);
                break;
        }
    }
    private IEnumerator esperarFinAnimacion(){

        while(Singletone<MPC>.instance.ventana.animation.isPlaying){
            yield return null;
        }

        Singletone<MPC>.instance.gridActivo.repositionNow = true;

    }

    /// <summary>
    /// Hides the previously shown grid before setCategoriaActiva shows and fills the new one.
    /// </summary>
    public void mostrarGridSamplesParaCargar(bool mostrar, Sample.CategoriaSample categoria){

        if(Singletone<MPC>.instance.gridActivo != null){
            Debug.Log("desactivando grid anterior "+Singletone<MPC>.instance.gridActivo);
            Singletone<MPC>.instance.gridActivo.gameObject.SetActive(false);
        }

        Singletone<MPC>.instance.setCategoriaActiva(categoria);
    }
    /// <summary>
    /// The window object stays active; closing only restores the back button, marks the state
    /// closed and plays the exit animation.
    /// </summary>
    public void cerrarTabs(){
        backButton.gameObject.SetActive(true);
        Singletone<MPC>.instance.estadoVentanaSamples = TabSample.EstadoTab.CERRADA;
        animacionOpenCloseVentanaSamples();
    }

    /// <summary>
    /// Only pads without admitePitch toggle looping here; pitch pads get looping through the pitch
    /// pool instead.
    /// </summary>
    private void configurarLoop(){
        if(!Singletone<MPC>.instance.botonMPCActivo.admitePitch){
            Debug.Log("configurando loop en boton: "+Singletone<MPC>.instance.botonMPCActivo.name);
            bool loop = Singletone<MPC>.instance.botonMPCActivo.audio.loop;
            Singletone<MPC>.instance.botonMPCActivo.audio.loop = !loop;
        }
    }

    /// <summary>
    /// For admitePitch pads this flips pool membership. Joining turns looping on and lights the LED
    /// when a sample is loaded; leaving turns looping off and restores the normal LED.
    /// </summary>
    private void adjuntarAPoolDePitch(){

        if(Singletone<MPC>.instance.botonMPCActivo.admitePitch){
            if(Singletone<MPC>.instance.botonesEnPitch.Contains(Singletone<MPC>.instance.BotonMPCActivo)){
                Singletone<MPC>.instance.botonesEnPitch.Remove(Singletone<MPC>.instance.BotonMPCActivo);
                Singletone<MPC>.instance.botonMPCActivo.audio.loop = false;
                Singletone<MPC>.instance.botonMPCActivo.led.renderer.sharedMaterial = Singletone<MPC>.instance.materialNormal;
            }else{
                Singletone<MPC>.instance.botonesEnPitch.Add(Singletone<MPC>.instance.botonMPCActivo);
                Singletone<MPC>.instance.botonMPCActivo.audio.loop = true;
                if(Singletone<MPC>.instance.botonMPCActivo.sample){
                    Singletone<MPC>.instance.botonMPCActivo.led.renderer.sharedMaterial = Singletone<MPC>.instance.materialLEDS;
                }
            }
        }
    }

    private void detenerSamples(){

        foreach(BotonMPC b in botonesCargados){
            if(b.audio.isPlaying){
                b.audio.Stop();
            }
        }

    }
        
    /// <summary>
    /// Ends a REC or MIC session: stops the loaded pads, hides the back button and shows the
    /// post-recording panel, which finGuardadoGrabacion hides again.
    /// </summary>
    public void finGrabacion(){
        detenerSamples();
        backButton.gameObject.SetActive(false);
        Singletone<MPC>.instance.panelPostREC.gameObject.SetActive(true);
    }

    public void finGuardadoGrabacion(){
        backButton.gameObject.SetActive(true);
        Singletone<MPC>.instance.panelPostREC.gameObject.SetActive(false);
    }

    /// <summary>
    /// The back button is hidden while the share panel is shown and restored when it closes.
    /// </summary>
    public void mostrarVentanaShare(bool mostrar){
        backButton.gameObject.SetActive(!mostrar);
        Singletone<MPC>.instance.panelShare.gameObject.SetActive(mostrar);
    }

    //metodos get & sets
    private void setCategoriaActiva(Sample.CategoriaSample cat){
        // Stores the category and picks its grid; a category with no case keeps the previous grid.
        // The chosen grid is then shown, and its CargarSamplesGUI component is asked to fill it,
        // so DRUMS shows and fills gridSamplesDRUMS.
        Singletone<MPC>.instance.categoriaActiva = cat;

        switch (cat) {
            case Sample.CategoriaSample.BASS:
                Singletone<MPC>.instance.gridActivo = Singletone<MPC>.instance.gridSamplesBASS;
                break;
            case Sample.CategoriaSample.DRUMS:
                Singletone<MPC>.instance.gridActivo = Singletone<MPC>.instance.gridSamplesDRUMS;
                break;
            case Sample.CategoriaSample.LOOPS:
                Singletone<MPC>.instance.gridActivo = Singletone<MPC>.instance.gridSamplesLOOPS;
                break;
            case Sample.CategoriaSample.SYNTHS:
                Singletone<MPC>.instance.gridActivo = Singletone<MPC>.instance.gridSamplesSYNTHS;
                break;
            case Sample.CategoriaSample.TRACKS:
                Singletone<MPC>.instance.gridActivo = Singletone<MPC>.instance.gridSamplesTRACKS;
                break;
        }
        Singletone<MPC>.instance.gridActivo.gameObject.SetActive(true);
        Singletone<MPC>.instance.gridActivo.GetComponent<CargarSamplesGUI>().cargar();
    }

}
