/*
 * On release of the join button, it shows loading, stops the menu music and checks the connection.
 * It then saves the player and room names to PlayerPrefs and looks for the room named in
 * PhotonManager.roomName, joining it only if that room holds one player. The outcome text is sent
 * as ShowError to every object under the grandparent.
 */
using UnityEngine;

public class JoinServerMP : MonoBehaviour
{
	PhotonManager PhotonMngr;
	bool hasErrorMsg = false;
	
	// Variables to control mesagges on screen
    string failConnectMesage = string.Empty;
	
	
	void Awake()
	{
		PhotonMngr = GameObject.Find ("_PhotonMngr").GetComponent<PhotonManager>();
	}
	
	void OnPress(bool isPressed)
	{
		if (!enabled || isPressed)
			return;

        Juego.showLoading();
		
		// Parar sonido del menu
		GameObject ObjCanciones = GameObject.Find("SonidoMenu");
		if (ObjCanciones!=null && ObjCanciones.audio.isPlaying)
			ObjCanciones.audio.Stop();

       
	    failConnectMesage = string.Empty;
	
	    
        if(!PhotonNetwork.connected)
        {
            failConnectMesage = "Not conected to MasterServer";
            Debug.Log("Not conected to MasterServer");
            transform.parent.parent.BroadcastMessage("ShowError", failConnectMesage);
            return;
        }
	
	    PlayerPrefs.SetString("playerName",PhotonNetwork.playerName); 
        // Saved before the lookup, so the names are stored even when no join happens.
        PlayerPrefs.SetString("roomName",PhotonMngr.roomName);

        if (PhotonNetwork.GetRoomList().Length == 0)
        {
            failConnectMesage = "...no room available..";
            Debug.Log("...no room available..");
        }
	    else
	    {
			//JoinRoom
			hasErrorMsg = false;
			// Names are compared exactly; ServerNameInput stores roomName in lowercase.
			foreach(RoomInfo player in PhotonNetwork.GetRoomList())
			{
				Debug.Log(player.name+" - "+PhotonMngr.roomName);
				if(player.name==PhotonMngr.roomName)
				{
					// Only a room with one player is joined; a count of zero or above two matches
					// neither branch and gets the message below.
					if(player.playerCount==1)
					{
						PhotonNetwork.JoinRoom(PhotonMngr.roomName);	
						failConnectMesage = "joining room...";
            			Debug.Log("joining room...");
					}
					else if(player.playerCount==2)
					{
			            failConnectMesage = "...no free room, two players are playing..";
			            Debug.Log("...no free room, two players are playing..");
						hasErrorMsg = true;
						break;
					}
				}
			}
			
			// Reached when no listed room has the requested name, or when the match holds an
			// unexpected player count.
			if(failConnectMesage == string.Empty)
				failConnectMesage = "...no room available..";
	    }
		
        if(failConnectMesage!=string.Empty)
        {
            transform.parent.parent.BroadcastMessage("ShowError", failConnectMesage);
        }
	}
}
