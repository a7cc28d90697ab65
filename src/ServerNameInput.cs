/*
 * Links a UIInput to PhotonManager.roomName. The field starts with the stored name in lowercase,
 * and each edit is written back in lowercase when Update sees that the field changed.
 */
using UnityEngine;

public class ServerNameInput : MonoBehaviour
{
	UIInput MyInput;
	PhotonManager PhotonMngr;
	public string currentRoom = string.Empty;
	
	void Awake()
	{
		PhotonMngr = GameObject.Find ("_PhotonMngr").GetComponent<PhotonManager>();
		
		MyInput = GetComponent<UIInput>();
		
		MyInput.value = PhotonMngr.roomName.ToLower();
		currentRoom = MyInput.value.ToLower();
	}
	
	//Update is called once per frame
	void Update ()
	{
		if (currentRoom != MyInput.value)
		{
			PhotonMngr.roomName = MyInput.value.ToLower();
			currentRoom = MyInput.value.ToLower();
		}
	}
}
