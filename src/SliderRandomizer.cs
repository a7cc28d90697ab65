/*
 * Runs a fake level meter. After 3 s, ChangeValue picks a new target every 0.5 s: a random height
 * while the RadioAS source plays, and 0 otherwise. Update eases the slider toward that target and
 * tints its Foreground sprite from blue at 0 to red at 1. OnEnable restarts from zero, and
 * OnDisable cancels the timers.
 */
using UnityEngine;

public class SliderRandomizer : MonoBehaviour
{
    private UISlider mySlider;
    private float sliderValue;
    private float newSliderValue;
    private UISprite Foreground;
    private Color destColor;
    private Color highColor = Color.red;
    private Color lowColor = Color.blue;
    
    /// <summary>
    /// Sets both the timer interval and the easing rate, which is speed * 8 = 4 per second.
    /// </summary>
    private float speed = 0.5f;
    
    void Start()
    {
        GameObject radioAS = GameObject.Find("RadioAS");
        if (radioAS != null) {
        myAS = radioAS.GetComponent<AudioSource> ();
        }

        mySlider = GetComponent <UISlider>();
        mySlider.value = sliderValue;
        Transform _foreground = FindInChildren(gameObject, "Foreground");
        this.Foreground = _foreground.GetComponent<UISprite>();

        InvokeRepeating("ChangeValue", 3, speed);
    }

    void OnEnable()
    {
        // Each enable starts the meter from empty.
        sliderValue = 0f;
        newSliderValue = sliderValue;

        if (mySlider!=null)
            mySlider.value = sliderValue;

        InvokeRepeating("ChangeValue", 3, speed);
    }

    void OnDisable()
    {
        CancelInvoke();
    }

    void Update()
    {
        // With a rate of 4 per second at 60 fps, each frame closes about 6.7% of the gap to the
        // target.
        sliderValue = Mathf.Lerp(sliderValue, newSliderValue, speed * 8 * Time.deltaTime);
        GetComponent <UISlider>().value = sliderValue;

        // The color follows the target, not the current height. For example, a target of 0.5 gives
        // an even blue-red mix.
        destColor = Color.Lerp(lowColor, highColor, newSliderValue);
        Foreground.color = Color.Lerp(Foreground.color, destColor, speed * 8 * Time.deltaTime);
    }

    void ChangeValue()
    {
        // Random heights only while the radio plays; otherwise, or with no RadioAS, the meter falls
        // to zero.
        if (myAS != null && myAS.isPlaying)
        {
            newSliderValue = Random.Range(0.0f, 1.0f);
        }
        else
        {
            newSliderValue = 0f;
        }
    }

    /// <summary>
    /// Returns the last match, or null if there is none. The search includes the object itself, and
    /// GetComponentsInChildren without arguments skips inactive children.
    /// </summary>
    Transform FindInChildren(GameObject go, string name)
    {
        Transform result = null;
        foreach (Transform trans in go.GetComponentsInChildren<Transform>())
        {
            if (trans.gameObject.name == name)
            {
                result = trans;
            }
        }
        return result;
    }

	/// <summary>
	/// Stays null when there is no RadioAS, which ChangeValue treats as silence.
	/// </summary>
	private AudioSource myAS;
}
