/*
 * Keeps a Google Play sign-in open for the whole session and tracks the signed-in player's display
 * name in playerLabel. Start keeps the object across scene loads and picks up a connection that
 * already exists. It then subscribes to the connection singleton's player_connected and
 * player_disconnected events and asks it to connect; the two handlers rewrite playerLabel. On quit
 * it disconnects if still connected and removes both listeners. The constants pair achievement and
 * leaderboard names with their IDs for amateur and pro play.
 */
using UnityEngine;

public class ConnectGooglePlay : MonoBehaviour {
	
	//Constantes datas


	public const string ACHIEVEMENT_AMATEUR1_NAME = "achievement_adeste_fideles_completed_amateur";
	/// <summary>
	/// Each achievement has a _NAME and an _ID constant, and the AMATEUR and PRO sets use the same
	/// numbering, so entry N names the same song in both sets.
	/// </summary>
	public const string ACHIEVEMENT_AMATEUR1_ID = "YOUR_ACHIEVEMENT_AMATEUR1_ID";
	public const string ACHIEVEMENT_AMATEUR2_NAME = "achievement_deck_the_hall_completed_amateur";
	public const string ACHIEVEMENT_AMATEUR2_ID = "YOUR_ACHIEVEMENT_AMATEUR2_ID";
	public const string ACHIEVEMENT_AMATEUR3_NAME = "achievement_silent_night_completed_amateur";
	public const string ACHIEVEMENT_AMATEUR3_ID = "YOUR_ACHIEVEMENT_AMATEUR3_ID";
	public const string ACHIEVEMENT_AMATEUR4_NAME = "achievement_jingle_bells_completed_amateur";
	public const string ACHIEVEMENT_AMATEUR4_ID = "YOUR_ACHIEVEMENT_AMATEUR4_ID";
	public const string ACHIEVEMENT_AMATEUR5_NAME = "achievement_el_chiquirritin_completed_amateur";
	public const string ACHIEVEMENT_AMATEUR5_ID = "YOUR_ACHIEVEMENT_AMATEUR5_ID";


	public const string ACHIEVEMENT_PRO1_NAME = "achievement_adeste_fideles_completed_pro";
	public const string ACHIEVEMENT_PRO1_ID = "YOUR_ACHIEVEMENT_PRO1_ID";
	public const string ACHIEVEMENT_PRO2_NAME = "achievement_deck_the_hall_completed_pro";
	public const string ACHIEVEMENT_PRO2_ID = "YOUR_ACHIEVEMENT_PRO2_ID";
	public const string ACHIEVEMENT_PRO3_NAME = "achievement_silent_night_completed_pro";
	public const string ACHIEVEMENT_PRO3_ID = "YOUR_ACHIEVEMENT_PRO3_ID";
	public const string ACHIEVEMENT_PRO4_NAME = "achievement_jingle_bells_completed_pro";
	public const string ACHIEVEMENT_PRO4_ID = "YOUR_ACHIEVEMENT_PRO4_ID";
	public const string ACHIEVEMENT_PRO5_NAME = "achievement_el_chiquirritin_completed_pro";
	public const string ACHIEVEMENT_PRO5_ID = "YOUR_ACHIEVEMENT_PRO5_ID";

	/// <summary>
	/// Leaderboards follow the same _NAME and _ID pairing, numbered 1 to 7 for amateur play, and
	/// the _PRO set below reuses that numbering.
	/// </summary>
	public const string LEADERBOARD1_NAME = "leaderboard_adeste_fideles_amateur";
	public const string LEADERBOARD1_ID = "YOUR_LEADERBOARD1_ID";

	public const string LEADERBOARD2_NAME = "leaderboard_deck_the_hall_amateur";
	public const string LEADERBOARD2_ID = "YOUR_LEADERBOARD2_ID";

	public const string LEADERBOARD3_NAME = "leaderboard_silent_night_amateur";
	public const string LEADERBOARD3_ID = "YOUR_LEADERBOARD3_ID";

	public const string LEADERBOARD4_NAME = "leaderboard_jingle_bells_amateur";
	public const string LEADERBOARD4_ID = "YOUR_LEADERBOARD4_ID";

	public const string LEADERBOARD5_NAME = "leaderboard_el_chiquirritin_amateur";
	public const string LEADERBOARD5_ID = "YOUR_LEADERBOARD5_ID";

	public const string LEADERBOARD6_NAME = "leaderboard_mustang_amateur";
	public const string LEADERBOARD6_ID = "YOUR_LEADERBOARD6_ID";

	public const string LEADERBOARD7_NAME = "leaderboard_sit_down_amateur";
	public const string LEADERBOARD7_ID = "YOUR_LEADERBOARD7_ID";


	public const string LEADERBOARD1_NAME_PRO = "leaderboard_adeste_fideles_pro";
	public const string LEADERBOARD1_ID_PRO = "YOUR_LEADERBOARD1_ID_PRO";
	
	public const string LEADERBOARD2_NAME_PRO = "leaderboard_deck_the_hall_pro";
	public const string LEADERBOARD2_ID_PRO = "YOUR_LEADERBOARD2_ID_PRO";
	
	public const string LEADERBOARD3_NAME_PRO = "leaderboard_silent_night_pro";
	public const string LEADERBOARD3_ID_PRO = "YOUR_LEADERBOARD3_ID_PRO";
	
	public const string LEADERBOARD4_NAME_PRO = "leaderboard_jingle_bells_pro";
	public const string LEADERBOARD4_ID_PRO = "YOUR_LEADERBOARD4_ID_PRO";
	
	public const string LEADERBOARD5_NAME_PRO = "leaderboard_el_chiquirritin_pro";
	public const string LEADERBOARD5_ID_PRO = "YOUR_LEADERBOARD5_ID_PRO";

	public const string LEADERBOARD6_NAME_PRO = "leaderboard_mustang_amateur";
	public const string LEADERBOARD6_ID_PRO = "YOUR_LEADERBOARD6_ID";
	
	public const string LEADERBOARD7_NAME_PRO = "leaderboard_sit_down_amateur";
	public const string LEADERBOARD7_ID_PRO = "YOUR_LEADERBOARD7_ID";
	

	// Na local variable to store a reference to the current player
	private string playerLabel = "Player disconnected";

	// Use this for initialization
	void Start () {
		// Surviving scene loads lets the event subscriptions made below, and playerLabel, last for
		// the session instead of ending at the next scene change.
		DontDestroyOnLoad (this.gameObject);

			// If a connection already exists when this component starts, the player name is read
			// right away instead of waiting for an event.
			if( GooglePlayConnection.state == GPConnectionState.STATE_CONNECTED ) {
				OnPlayerConnected();
			}
		
		// Listeners are added before connect() is called, so a player_connected event raised by
		// that call reaches OnPlayerConnected.
		SA_Singleton<GooglePlayConnection>.instance.addEventListener("player_connected", OnPlayerConnected);
		SA_Singleton<GooglePlayConnection>.instance.addEventListener("player_disconnected", OnPlayerDisconnected);

		SA_Singleton<GooglePlayConnection>.instance.connect();

		Debug.Log ("ACABANDO CONNECT GOOGLE PLAY" );
	}
	

	
	/// <summary>
	/// Logs the current connection state and then asks GooglePlayConnection to check it again.
	/// </summary>
	private void ConnectPlayer() {

		Debug.Log("GooglePlayManager State  -> " + GooglePlayConnection.state);

		GooglePlayConnection.CheckState();

	}
	
	
	private void OnPlayerConnected() {
		
		// Takes the name from the GooglePlayManager singleton, so the manager must already hold
		// the player when the connected event is handled.
		playerLabel = SA_Singleton<GooglePlayManager>.instance.player.name;
		
	}
	
	private void OnPlayerDisconnected() {
		
		// Restores the same text playerLabel starts with, so a player who disconnected shows the
		// same label as one who never connected.
		playerLabel = "Player disconnected";
		
	}
	
	
	void OnApplicationQuit() {
		
		Debug.Log ("Connect Googleplay ... destruyendo");
		//If we are still connected, we disconnect the player
		if(GooglePlayConnection.state == GPConnectionState.STATE_CONNECTED) {    
			// Disconnects only from the connected state, so quitting while offline or
			// mid-connection makes no disconnect call.
			SA_Singleton<GooglePlayConnection>.instance.disconnect();
		}

		
		
		//remove all the listeners on quit
		if (!SA_Singleton<GooglePlayConnection>.IsDestroyed) {
			// These removals are skipped when the singleton reports IsDestroyed, which can happen
			// while the application shuts down. Each handler removed here must be the same one
			// added in Start.
			SA_Singleton<GooglePlayConnection>.instance.removeEventListener("player_connected", OnPlayerConnected);
			SA_Singleton<GooglePlayConnection>.instance.removeEventListener("player_disconnected", OnPlayerDisconnected);
		}
	}
	

}
