/*
 * Shows or hides the loading popup by activating or deactivating its own GameObject.
 */
using UnityEngine;

public class popupLoading : MonoBehaviour {

	public void Show(){
		this.gameObject.SetActive(true);
	}

	public void Hidden(){
		this.gameObject.SetActive(false);
	}

}
