/*
 * Links a UIInput to PhotonNetwork.playerName: it starts with the current name and copies each
 * change back, checked once per frame.
 */
using UnityEngine;

public class UserNameInput : MonoBehaviour {

	UIInput MyInput;
	public string currentUser = string.Empty;
	
	void Awake()
	{
		MyInput = GetComponent<UIInput>();
		
		MyInput.value = PhotonNetwork.playerName;
		
        currentUser = MyInput.value;
	}
	
	//Update is called once per frame
	void Update ()
	{
        if (currentUser != MyInput.value)
        {
		    PhotonNetwork.playerName = MyInput.value;
	    	currentUser = MyInput.value;
        }
	}
}
