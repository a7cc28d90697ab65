/*
 * Builds one grid of sample items for a single categoria from the JSON stored under the "samples"
 * PlayerPrefs key. It clears the current children and keeps each entry whose category matches. For
 * each kept entry it instantiates the item prefab under this transform and fills its title,
 * duration and preview children. Every grid loads in Awake, and each grid other than TRACKS then
 * deactivates itself.
 */
using UnityEngine;
using System.Collections.Generic;
using MiniJSON;

public class CargarSamplesGUI : MonoBehaviour
{
    public Transform pbItemSample;
    private List<Sample> samples = new List<Sample>();

    public Sample.CategoriaSample categoria;

    void Awake()
    {
        cargar();
        if (categoria != Sample.CategoriaSample.TRACKS)
            this.gameObject.SetActive(false);
    }

    public void cargar()
    {
        ///Destruye todos los samples
        foreach (Transform t in transform)
        {
            // Destroy takes effect at the end of the frame, so the old items are still children
            // while the new ones are added.
            Destroy(t.gameObject);
        }
        string txt = PlayerPrefs.GetString("samples");
        if (txt != string.Empty)
        {
            // Expects a top-level object with a "samples" array whose entries each carry a
            // "categoria" string. Another shape or a missing key throws here.
            var dict = Json.Deserialize(txt) as Dictionary<string, object>;
            List<object> samplesJSON = (List<object>)dict["samples"];
            
            ///Por cada sample en el PlayerPrefs
            foreach (object o in samplesJSON)
            {
                Dictionary<string, object> jsonObj = (Dictionary<string, object>)o;
                string cat_temp = (string)jsonObj["categoria"];
                Sample.CategoriaSample cat = Sample.getCategoriaDesdeString(cat_temp);
                // Entries of other categories are skipped; each grid only shows its own.
                if (cat == categoria)
                {
                    Sample sample = new Sample(jsonObj);
                    samples.Add(sample);
                    Transform t = Instantiate(pbItemSample) as Transform;
                    t.parent = this.transform;
                    GameObject instacia = t.gameObject;
                    instacia.transform.localScale = new Vector3(1.00016f, 1.00016f, 1.00016f);
                    instacia.GetComponent<Sample>().inicializar(sample);
                    foreach (Transform t2 in instacia.transform)
                    {
                        if (t2.name == "titulo")
                        {
                            // Titles longer than 12 characters are cut to 12 and gain "...".
                            string titulo = (sample.Titulo.Length > 12) ? sample.Titulo.Substring(0, 12) + "..." : sample.Titulo;
                            t2.GetComponent<UILabel>().text = titulo;
                        }
                        else if (t2.name == "tiempo")
                            t2.GetComponent<UILabel>().text = sample.duracionFormateada();
                        else if (t2.name == "preescucha")
                        {
                            // The preview gets this grid's own AudioSource through the audio
                            // shortcut, so every preview in one grid plays through the same
                            // source.
                            t2.GetComponent<Preescucha>().init(audio, sample);
                        }
                    }
                }
            }
            // Asks UIGrid to lay out the new children on its next update.
            this.GetComponent<UIGrid>().repositionNow = true;
        }
        else
        {
            // With nothing stored, the grid stays empty and only an error is logged.
            Debug.LogError("JSON para samples no disponible en memoria interna del telefono");
        }
    }
}
