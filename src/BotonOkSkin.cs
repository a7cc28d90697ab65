/*
 * On release, reads the skin of the centred carousel item and saves it only if it differs from the
 * current one. It writes the skin to the same key that CargadorJuego reads at startup and to
 * Juego.skin, then loads song selection.
 */
using UnityEngine;

public class BotonOkSkin : MonoBehaviour {

    public UICenterOnChild center;
	
	void OnPress(bool isPressed) {
        if (enabled && !isPressed)
        {
            center.Recenter();
            GameObject actual = center.centeredObject.gameObject;
            InfoSkin info = actual.GetComponent<InfoSkin>();
            if (Juego.skin != info.skinName) {
                PlayerPrefs.SetInt("skinSelected", (int)info.skinName);
                Juego.skin = info.skinName;
            }
            
            Application.LoadLevel("SeleccionCancion");
        }
    }
}
