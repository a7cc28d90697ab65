/*
 * On button release, loads the Skins scene.
 */
using UnityEngine;

public class BotonSkin : MonoBehaviour {

    void OnPress(bool isPressed)
    {
        if (enabled && !isPressed)
        {
            Application.LoadLevel("Skins");
        }
    }
}
