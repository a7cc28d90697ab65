/*
 * Runs the multiplayer menu buttons. Each button is set to one action. When it is released, it
 * switches which of the three panels is visible, sets the static Juego mode flags, starts a random
 * join, or leaves the menu. Any message it produces is sent as ShowError to every object under the
 * button's grandparent.
 */
using UnityEngine;

public class BotonesMP : Photon.MonoBehaviour
{
    public GameObject Panel_Multiplayer;
    public GameObject Panel_Create;
    public GameObject Panel_Join;

    public enum TipoBotonMP
    {
        CREATE,
        JOIN,
        JOIN_RANDOM,
        BACK
    }
    /// <summary>
    /// Set on each button instance; it picks the branch that OnPress takes.
    /// </summary>
    public TipoBotonMP tipo;

	// Variables to control mesagges on screen
    string failConnectMesage = string.Empty;
	
	void Start()
	{
	}
	
	/// <summary>
	/// Acts only on release (isPressed false) and only while the component is enabled, so one tap
	/// runs the action once.
	/// </summary>
	void OnPress(bool isPressed)
	{
		if (!enabled || isPressed)
			return;
		
	    // Cleared on each press, so only a message set during this press reaches the broadcast at
	    // the end.
	    failConnectMesage = string.Empty;
			
		// Every action but BACK stops here while not connected, with its message shown.
		if(!PhotonNetwork.connected && tipo != TipoBotonMP.BACK)
		{
			failConnectMesage = "Not conected to MasterServer";
            Debug.Log("Can't connect to MasterServer.");
            transform.parent.parent.BroadcastMessage("ShowError", failConnectMesage);
            return;
		}
				
		switch (tipo)
		{
		case TipoBotonMP.CREATE:
			
			if(!PhotonNetwork.connected)
			{
	            failConnectMesage = "Not conected to MasterServer";
	            Debug.Log("Not conected to MasterServer.");
			}
			// isMultiplayer2 marks the networked mode; BACK clears it on leaving the menu.
			Juego.isMultiplayer=false;
			Juego.isMultiplayer2=true;
			Panel_Multiplayer.SetActive(false);
			Panel_Create.SetActive(true);
			Panel_Join.SetActive(false);
			break;
			
		case TipoBotonMP.JOIN:
            if(!PhotonNetwork.connected)
            {
                failConnectMesage = "Not conected to MasterServer";
                Debug.Log("Not conected to MasterServer.");
            }
			Juego.isMultiplayer=false;
			Juego.isMultiplayer2=true;
            Panel_Multiplayer.SetActive(false);
			Panel_Create.SetActive(false);
			Panel_Join.SetActive(true);
			break;
		// An empty room list is checked before the connection. JoinRandomRoom is called only when
		// rooms are listed and the client is connected, and its result is not handled here.
		case TipoBotonMP.JOIN_RANDOM:
			Juego.isMultiplayer=false;
			Juego.isMultiplayer2=true;
			
            if (PhotonNetwork.GetRoomList().Length == 0)
            {
                failConnectMesage = "...no rooms available..";
                Debug.Log("...no rooms available..");
            }

            else if (!PhotonNetwork.connected)
            {
                failConnectMesage = "Not conected to MasterServer";
                Debug.Log("Not conected to MasterServer");
            }

			else
			{
	            failConnectMesage = "Joining a random room";
	            PhotonNetwork.JoinRandomRoom();
			}
			break;
		case TipoBotonMP.BACK:
			Juego.isMultiplayer=false;
			// BACK from the top-level panel disconnects and loads the MenuPrincipal scene. BACK
			// from the create or join panel only returns to the top-level panel.
			if (Panel_Multiplayer.activeSelf)
			{
				Juego.isMultiplayer2=false;
                PhotonNetwork.Disconnect();
				Application.LoadLevel("MenuPrincipal");
			}
			else
			{
				Panel_Multiplayer.SetActive(true);
	            Panel_Create.SetActive(false);
	            Panel_Join.SetActive(false);
			}
			break;
		}
		
        // Every text set above goes through ShowError, including the progress text "Joining a
        // random room", not just errors.
        if(failConnectMesage!=string.Empty)
        {
            transform.parent.parent.BroadcastMessage("ShowError", failConnectMesage);
        }
	}
}
