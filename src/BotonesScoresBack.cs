/*
 * Acts as the back button of the scores screen. From the main panel it loads the main menu; from
 * the amateur or pro panel it returns to the main panel.
 */
using UnityEngine;

public class BotonesScoresBack : MonoBehaviour {
		public GameObject Panel_Ppal;
		public GameObject Panel_Amateur;
		public GameObject Panel_Pro;
		

		private void OnPress (bool isPressed)
	{	
				
		
				if (enabled && !isPressed) {
					// The main panel is checked first, so it decides whether this press leaves the
					// scene or only switches panels.
					if(Panel_Ppal.activeSelf)
					{
						Application.LoadLevel("MenuPrincipal");
					}
					else if(Panel_Amateur.activeSelf){
						
						Panel_Ppal.SetActive(true);
						Panel_Amateur.SetActive(false);
					}
					else if(Panel_Pro.activeSelf){
						
						Panel_Ppal.SetActive(true);
						Panel_Pro.SetActive(false);
					}


				}
		}
}
