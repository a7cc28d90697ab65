/*
 * On release, hides this button's parent object, which closes the panel.
 */
using UnityEngine;

public class BotonFBPanelClose : MonoBehaviour {

	void OnPress(bool isPressed) {
        if (enabled && !isPressed) {
            transform.parent.gameObject.SetActive(false);
        }
	}
}
