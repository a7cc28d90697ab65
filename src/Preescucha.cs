/*
 * Preview button for one sample. init stores the shared AudioSource and resolves the clip.
 * Non-TRACKS samples load from Resources under MPC's path for the sample. TRACKS samples are found
 * by exact file name in persistentDataPath and loaded asynchronously, so their clip stays null
 * until loading ends. A press stops whatever is playing and starts this clip, unless this clip was
 * the one playing, so a second press stops it.
 */
using UnityEngine;
using System.Collections;

public class Preescucha : MonoBehaviour
{
    AudioSource fuenteAudio;
    AudioClip clip;
    private bool sampleCargado = false;

    public void init(AudioSource fuente, Sample samp)
    {
        fuenteAudio = fuente;
        string ruta = Singletone<MPC>.instance.getRutaSample(samp);
        if (samp.Categoria != Sample.CategoriaSample.TRACKS)
        {
            clip = Resources.Load(ruta + "/" + samp.Titulo) as AudioClip;
        }
        else
        { 
            buscarArchivoTrackPropioDelJuegador(samp.Titulo);
        }
    }

    void OnPress(bool isPressed)
    {
        if (this.enabled)
        {
            if (!isPressed)
            {
                if (fuenteAudio.isPlaying)
                {
                    fuenteAudio.Stop();
                    // If the same clip was playing, this press only stops it; if a different clip
                    // was playing, the source switches to this one.
                    if (fuenteAudio.clip != clip)
                    {
                        fuenteAudio.clip = clip;
                        fuenteAudio.Play();
                    }
                }
                else
                {
                    fuenteAudio.clip = clip;
                    fuenteAudio.Play();
                }

            }
        }
    }
    private void buscarArchivoTrackPropioDelJuegador(string nombre)
    {
        var info = new System.IO.DirectoryInfo(Application.persistentDataPath);
        var fileInfo = info.GetFiles();
        foreach (System.IO.FileInfo file in fileInfo)
        {
            // Exact, case-sensitive match on top-level files only. The first match wins, and no
            // match leaves clip null.
            if (file.Name == nombre)
            {
                StartCoroutine(cargarArchivoSamplePropioDelJugador(file.FullName, file.Name));
                break;
            }
        }
    }

    private IEnumerator cargarArchivoSamplePropioDelJugador(string path, string nombreFichero)
    {
        WWW www = new WWW("file://" + path);
        AudioClip myAudioClip = www.audioClip;
        // Keeps yielding the WWW request until the clip reports that it is ready to play.
        while (!myAudioClip.isReadyToPlay)
            yield return www;
        AudioClip clip = www.GetAudioClip(false);
        string[] parts = path.Split(new char[] { '\\' });
        clip.name = nombreFichero;
        // Sets the field, not the local of the same name, so later presses play the loaded clip.
        this.clip = clip;
    }
}
