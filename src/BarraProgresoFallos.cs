using UnityEngine;

public class BarraProgresoFallos : MonoBehaviour {

    UISlider barra;
	// Use this for initialization
	void Start () {
        barra = GetComponent<UISlider>();
        if (Juego.isMultiplayer) { this.gameObject.SetActive(false); return; }
	}
	
	// Update is called once per frame
	void Update () {
        // 42 misses empty the bar; 21 misses leave it at 0.5.
        float fallosProgreso = Juego.notasFalladas * 1.0f / 42f;
        float progreso = 1.0f - fallosProgreso;
        barra.value = progreso;
	}
}
