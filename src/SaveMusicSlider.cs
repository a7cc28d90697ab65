/*
 * Binds a slider to the global volume, saving the value to PlayerPrefs under volumen_general only
 * when it differs.
 */
using UnityEngine;

public class SaveMusicSlider : MonoBehaviour {

	private UISlider slider;
	
	private void Start()
	{
		slider = GetComponent<UISlider>();
		EventDelegate.Add(slider.onChange, valueChange);
		// Set after the handler is registered; if this fires onChange, the equality check skips
		// saving an unchanged value.
		slider.value = Juego.volumen;
	}

    public void valueChange()
    {
		Debug.Log("Volume: "+Juego.volumen);
        if (Juego.volumen != slider.value)
        {
            PlayerPrefs.SetFloat("volumen_general", slider.value);
            Juego.volumen = slider.value;

			Debug.Log("Volume1: "+Juego.volumen);
        }
    }
}
