/*
 * Syncs a checkbox with the `Juego.lowPerformance` setting and stops or resumes the speaker
 * animations when the setting changes.
 */
using UnityEngine;

public class LowPerformance : MonoBehaviour {

    private UIToggle check;

    public SpriteSheetNGUI SpeakerLeft;
    public SpriteSheetNGUI SpeakerRight;

    void Start()
    {
        check = GetComponent<UIToggle>();
        check.value = Juego.lowPerformance;
    }

    void OnPress(bool isPressed)
    {
        if (enabled && !isPressed)
        {
            // The setting becomes the negation of the checkbox value read at release. For example,
            // with the setting false and the box showing false, a release sets it to true.
            if (Juego.lowPerformance != !check.value)
            {
                PlayerPrefs.SetString("low_performance", check.value.ToString());
                Juego.lowPerformance = !check.value;

                // Either speaker may be unassigned, so each is checked on its own.
                if (SpeakerLeft != null)
                {
                    SpeakerLeft.StopAnimation(Juego.lowPerformance);
                }
                if (SpeakerRight != null)
                {
                    SpeakerRight.StopAnimation(Juego.lowPerformance);
                }
            }
        }
    }
}
