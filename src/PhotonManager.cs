using UnityEngine;

/// <summary>
/// Lives on "_PhotonMngr" in the multiplayer menu: keeps the room name typed by the player, restores
/// the names JoinServerMP saved, connects on Start and opens the match once a room is joined.
/// </summary>
public class PhotonManager : Photon.MonoBehaviour {

	public string roomName = string.Empty;

	void Awake() {
		if (PlayerPrefs.HasKey("playerName"))
			PhotonNetwork.playerName = PlayerPrefs.GetString("playerName");
		if (PlayerPrefs.HasKey("roomName"))
			roomName = PlayerPrefs.GetString("roomName");
	}

	void Start() {
		PhotonNetwork.ConnectUsingSettings("1.0");
	}

	void OnJoinedRoom() {
		Debug.Log("PhotonManager: sala " + PhotonNetwork.room.name);
		PhotonNetwork.LoadLevel("HeroMultiplayer");
	}
}
