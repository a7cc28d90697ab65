/*
 * Sets the renderer's material from colores according to estado, in Awake and whenever
 * actualizaColor is called.
 */
using UnityEngine;

public class ColorRayo : MonoBehaviour {

    public enum Colores {
        ROJO = 0, AZUL = 1, AMARILLO = 2, VERDE = 3
    }

    public enum Estado {
        OFF = 0, ON = 1
    }

    public int estado;
    public Material[] colores;

	// Use this for initialization
	void Awake () {
        actualizaColor();
    }

    public void actualizaColor() {
        Material mat = null;
        // estado 0 gives colores[0] and 1 gives colores[1], so through changeValue OFF maps to the
        // first material and ON to the second. Other values leave mat null.
        switch (estado) {
            case (int)Colores.ROJO:
                mat = colores[0];
                break;
            case (int)Colores.AZUL:
                mat = colores[1];
                break;
        }
        GetComponent<Renderer>().material = mat;
    }

    /// <summary>
    /// Only stores the value. Call actualizaColor afterwards to change the material.
    /// </summary>
    public void changeValue(Estado e) {
        estado = (int) e;
    }
}
