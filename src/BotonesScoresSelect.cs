/*
 * Switches the scores screen from its main panel to the amateur or pro panel. Both target panels
 * start hidden, and the main panel is always taken as this button's parent.
 */
using UnityEngine;

public class BotonesScoresSelect : MonoBehaviour {

	public enum TipoBoton{
		AMATEUR, PRO
	}
	
	public TipoBoton tipo;

	public GameObject panelAmateur;
	public GameObject panelPro;
	public GameObject panelMain;

	public bool showDebug = true;

	void Start () {
		// Overwrites any value set in the inspector, so the button must sit directly under the
		// main panel it hides.
		panelMain = this.transform.parent.gameObject;

		panelAmateur.SetActive(false);
		panelPro.SetActive(false);
	}
	
	private void OnPress (bool isPressed)
	{	
		// Acts on release and only while enabled.
		if (enabled && !isPressed) {
			
			switch(tipo)
			{
				case TipoBoton.AMATEUR:
				if(showDebug)
					Debug.Log("BotonesScores  -> Pulsado Amateur");
				panelAmateur.SetActive(true);
				panelMain.SetActive(false);
				break;
				case TipoBoton.PRO:
				if(showDebug)
					Debug.Log("BotonesScores  -> Pulsado Pro");
				panelPro.SetActive(true);
				panelMain.SetActive(false);
				break;
				
			}
		}
	}
}
