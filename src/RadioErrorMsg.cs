/*
 * Shows and hides the radio error message; other code reaches these methods by name through
 * SendMessage.
 */
using UnityEngine;

public class RadioErrorMsg : MonoBehaviour {
	
	public GameObject ErrorMsg;


	/// <summary>
	/// The message is hidden both in Awake and in Start.
	/// </summary>
	void Start(){
		Hidden();
	}

	void Awake(){
		Hidden();
	}
	
	public void Show(){
			ErrorMsg.SetActive(true);
	}

	public void Hidden(){
		ErrorMsg.SetActive(false);
	}

}
