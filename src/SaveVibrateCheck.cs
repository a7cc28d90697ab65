/*
 * Asks PubliMngr for an interstitial when shown, then syncs a checkbox with `Juego.vibrate` in the
 * same inverted way as the low-performance toggle.
 */
using UnityEngine;

public class SaveVibrateCheck : MonoBehaviour {

	private UIToggle check;

	private void Start()
	{
		Singletone<PubliMngr>.instance.ShowInterstitialPubli();
		check = GetComponent<UIToggle>();
		check.value = Juego.vibrate;
	}

    private void OnPress(bool isPressed)
    {
        if (enabled && !isPressed)
        {
            // The new setting is the negation of the value read at release, and it is only saved
            // when it differs.
            if (Juego.vibrate != !check.value)
            {
                PlayerPrefs.SetString("vibrate", check.value.ToString());
                Juego.vibrate = !check.value;
            }
        }
    }
}
