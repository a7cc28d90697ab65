/*
 * While the radio panel is open, keeps the main-menu back button hidden and handles Escape itself.
 * Escape stops the radio on Button3Radio, resets its toggle, closes the panel and shows the main
 * back button again.
 */
using UnityEngine;

public class RadioBackButton : MonoBehaviour {
	
	private GameObject Boton_Radio;
	private GameObject mainMenuBackButton;

	void Start(){
		Boton_Radio = GameObject.Find("Button3Radio");
		mainMenuBackButton = GameObject.Find("AndroidBackButton");
	}
	
	private void LateUpdate() {
		// Checked every frame in LateUpdate, so the main back button stays off even if something
		// re-enables it while this panel is open.
		if (mainMenuBackButton.activeSelf) {
			mainMenuBackButton.SetActive(false);
		}
		if (Input.GetKeyDown (KeyCode.Escape)) {
						Boton_Radio.SendMessage("StopListening");
						Boton_Radio.SendMessage("ResetListening");
						(this.transform.parent).gameObject.SetActive(false);
			mainMenuBackButton.SetActive(true);
				}
	}
		
}
