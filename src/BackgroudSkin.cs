/*
 * Sets the material to skins indexed by the current skin's int value.
 */
using UnityEngine;

public class BackgroudSkin : MonoBehaviour {

    public Material[] skins;

	// Use this for initialization
	void Awake () {
        GetComponent<Renderer>().material = skins[(int)Juego.skin];
    }
	
}
