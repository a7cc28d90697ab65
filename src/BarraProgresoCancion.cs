using UnityEngine;

public class BarraProgresoCancion : MonoBehaviour {

    Reproductor reproductor;
    UISlider barra;

	// Use this for initialization
	void Start () {
        reproductor = GameObject.Find("Reproductor").GetComponent<Reproductor>();
        barra = GetComponent<UISlider>();
	}
	
	// Update is called once per frame
	void Update () {
        // Fraction of the clip played: 30 into a 120-long clip gives 0.25.
        barra.value = reproductor.TiempoActual * 1.0f / reproductor.cancion.clip.length;
	}
}
