/*
 * Buttons shown after a recording, dispatched by tipo. The category buttons only set a static
 * categoria, which guardarGrabacion logs. OK saves either the microphone clip or the sequenced
 * recording, depending on MPC.finGrabacionMIC. BACK ends the save flow through MPC, and both share
 * buttons open MPC's share window.
 */
using UnityEngine;

public class BotonesPostREC : MonoBehaviour
{
    /// <summary>
    /// Static, so every button shares one value. It starts as TRACKS and keeps the last pick for
    /// the rest of the session.
    /// </summary>
    public static Sample.CategoriaSample categoria = Sample.CategoriaSample.TRACKS;
    public enum TipoBoton { OK, FACEBOOK, TWITTER, BACK, TRACK, BASS, DRUMS, LOOPS, SYNTHS }
    public TipoBoton tipo;


    void OnPress(bool isPressed)
    {
        if (this.enabled)
        {
            if (!isPressed)
            {
                switch (tipo)
                {
                    case TipoBoton.BACK:
                        Singletone<MPC>.instance.finGuardadoGrabacion();
                        break;
                    case TipoBoton.OK:
                        // MPC's MIC flag picks which save path runs.
                        if (Singletone<MPC>.instance.finGrabacionMIC)
                            guardarGrabacionMIC();
                        else
                            guardarGrabacion();
                        break;
                    case TipoBoton.FACEBOOK:
                        Singletone<MPC>.instance.mostrarVentanaShare(true);
                        break;
                    case TipoBoton.TWITTER:
                        Singletone<MPC>.instance.mostrarVentanaShare(true);
                        break;
                    case TipoBoton.TRACK:
                        categoria = Sample.CategoriaSample.TRACKS;
                        break;
                    case TipoBoton.BASS:
                        categoria = Sample.CategoriaSample.BASS;
                        break;
                    case TipoBoton.DRUMS:
                        categoria = Sample.CategoriaSample.DRUMS;
                        break;
                    case TipoBoton.LOOPS:
                        categoria = Sample.CategoriaSample.LOOPS;
                        break;
                    case TipoBoton.SYNTHS:
                        categoria = Sample.CategoriaSample.SYNTHS;
                        break;
                }
            }
        }
    }

    private void guardarGrabacion()
    {
        Debug.Log("guardar sample en: " + categoria);
        // The name is read from the name text box's label at the moment OK is released.
        string nombreGrabacion = Singletone<MPC>.instance.tbNombreGrabacion.label.text;
        Debug.Log("nombre grabacion: " + nombreGrabacion);
        // An empty name or a lone "|" is refused with an error log, and nothing is saved.
        if (nombreGrabacion != string.Empty && nombreGrabacion != "|") {
            // After crearClipGrabado this path does nothing more itself, whereas the MIC path
            // below also saves the sample list and ends the save flow.
            Singletone<Grabador>.instance.crearClipGrabado(nombreGrabacion);
        }
        else
            Debug.LogError("No se ha indicado el nombre de la grabacion");
    }
    private void guardarGrabacionMIC()
    {
        // Without a recorded microphone clip, nothing is saved and only an error is logged.
        if (Singletone<MPC>.instance.microfono.clip != null)
        {
            string nombreGrabacion = Singletone<MPC>.instance.tbNombreGrabacion.label.text;
            Debug.Log("nombre grabacion: " + nombreGrabacion);
            if (nombreGrabacion != string.Empty && nombreGrabacion != "|")
            {
                // Order here: write the WAV file, save all samples, end the save flow, then drop
                // the clip. With the clip null, a second OK fails the check above instead of
                // saving again.
                SavWav.Save(nombreGrabacion, Singletone<MPC>.instance.microfono.clip);
                Debug.Log("guardando samples en Playerprefs");
                Singletone<GuardarSamples>.instance.guardarTodosLosSamples();
                Singletone<MPC>.instance.finGuardadoGrabacion();
                Singletone<MPC>.instance.microfono.clip = null;
            }
            else
                Debug.LogError("No se ha indicado el nombre de la grabacion");
        }
        else
        {
            Debug.LogError("no se grabo audio con el micro");
        }
    }
}
