/*
 * Opens the leaderboards on the scores screen. Each song value of `tipo` maps to a fixed pair of
 * leaderboard ids, and `isProSong` chooses between the pair. A leaderboard is only shown when
 * `GooglePlayConnection.CheckState()` returns true; otherwise the press does nothing, and no retry
 * follows. BACK returns to the main menu.
 */
using UnityEngine;

public class BotonesScores : MonoBehaviour {

	public enum TipoBoton{
		OBLIVION, SITTIGHT, SMASHBROS, ALLBLUE ,ICE, FUCKUP, POWERSWITCH, BACK
	}

	public TipoBoton tipo;

	/// <summary>
	/// Chooses the pro id when true and the amateur id when false.
	/// </summary>
	public bool isProSong = true;
	/// <summary>
	/// When set, the connection state is logged before each leaderboard request.
	/// </summary>
	public bool showDebug = true;

	private void OnPress (bool isPressed)
	{	
		// Acts on release and only while enabled.
		if (enabled && !isPressed) {
			
			switch(tipo)
			{
				case TipoBoton.OBLIVION:
					if(showDebug)
						Debug.Log("Scores State  -> "+GooglePlayConnection.state.ToString());

					// If the connection check fails, nothing is shown and no retry is made.
					if (GooglePlayConnection.CheckState()){
						if(isProSong){
							SA_Singleton<GooglePlayManager>.instance.ShowLeaderBoard("leaderboard_adeste_fideles_pro");	
						}else{
							SA_Singleton<GooglePlayManager>.instance.ShowLeaderBoard("leaderboard_adeste_fideles_amateur");	
						}


					}
				break;
				case TipoBoton.SITTIGHT:
				
				if(showDebug)
					Debug.Log("Scores State  -> "+GooglePlayConnection.state.ToString());
				
				if (GooglePlayConnection.CheckState()){
					if(isProSong){
						SA_Singleton<GooglePlayManager>.instance.ShowLeaderBoard("leaderboard_deck_the_hall_pro");	
					}else{
						SA_Singleton<GooglePlayManager>.instance.ShowLeaderBoard("leaderboard_deck_the_hall_amateur");
					}

				}
				break;
				case TipoBoton.SMASHBROS:
				
				if(showDebug)
					Debug.Log("Scores State  -> "+GooglePlayConnection.state.ToString());
				
				if (GooglePlayConnection.CheckState()){
					if(isProSong){
						SA_Singleton<GooglePlayManager>.instance.ShowLeaderBoard("leaderboard_silent_night_pro");	
					}else{
						SA_Singleton<GooglePlayManager>.instance.ShowLeaderBoard("leaderboard_silent_night_amateur");
					}
				}
				break;
				case TipoBoton.ALLBLUE:
				
				if(showDebug)
					Debug.Log("Scores State  -> "+GooglePlayConnection.state.ToString());
				
				if (GooglePlayConnection.CheckState()){
					if(isProSong){
						SA_Singleton<GooglePlayManager>.instance.ShowLeaderBoard("leaderboard_jingle_bells_pro");	
					}else{
						SA_Singleton<GooglePlayManager>.instance.ShowLeaderBoard("leaderboard_jingle_bells_amateur");
					}
				}
				break;
				case TipoBoton.ICE:
				
				if(showDebug)
					Debug.Log("Scores State  -> "+GooglePlayConnection.state.ToString());
				
				if (GooglePlayConnection.CheckState()){
					if(isProSong){
						SA_Singleton<GooglePlayManager>.instance.ShowLeaderBoard("leaderboard_el_chiquirritin_pro");	
					}else{
						SA_Singleton<GooglePlayManager>.instance.ShowLeaderBoard("leaderboard_el_chiquirritin_amateur");
					}
				}
				break;
				case TipoBoton.FUCKUP:
				
				if(showDebug)
					Debug.Log("Scores State  -> "+GooglePlayConnection.state.ToString());
				
				if (GooglePlayConnection.CheckState()){
					if(isProSong){
						SA_Singleton<GooglePlayManager>.instance.ShowLeaderBoard("leaderboard_mustang_amateur");	
					}else{
						SA_Singleton<GooglePlayManager>.instance.ShowLeaderBoard("leaderboard_mustang_amateur");
					}
				}
				break;
				case TipoBoton.POWERSWITCH:
				
				if(showDebug)
					Debug.Log("Scores State  -> "+GooglePlayConnection.state.ToString());
				if (GooglePlayConnection.CheckState()){
					if(isProSong){
						SA_Singleton<GooglePlayManager>.instance.ShowLeaderBoard("leaderboard_sit_down_amateur");	
					}else{
						SA_Singleton<GooglePlayManager>.instance.ShowLeaderBoard("leaderboard_sit_down_amateur");
					}
				}
				break;
				// BACK leaves the scores scene without any connection check.
				case TipoBoton.BACK:
					Application.LoadLevel("MenuPrincipal");
				break;
			}
		}
	}
}
