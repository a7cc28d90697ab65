/*
 * Keeps this object alive across scene loads, showing an interstitial ad when pressed down and a
 * video ad whenever the newly loaded scene's index equals idLevel.
 */
using UnityEngine;

public class ShowTest : MonoBehaviour {
	
	public int idLevel=-1;
	
	// Use this for initialization
	void Start () {
		DontDestroyOnLoad(this.gameObject);
	}

	void MostrarVideo(){
		Singletone<AdManager>.instance.mostrar_video(false);
	}
	
	void OnPress( bool isPressed ){
		if(isPressed)
			Singletone<AdManager>.instance.mostrar_interstitial();
	}
	
	void OnEnable(){
		AdManager.OnVideoEnd += imprimir;
	}
	
	void imprimir(){
		
	}
	
	void OnDisable(){
		AdManager.OnVideoEnd -= imprimir;
	}
	
	void OnLevelWasLoaded(int level) {
		
		// The default -1 turns off the scene-load video check.
		if(idLevel==-1){
			return;
		}
		if(Application.loadedLevel==idLevel){
			Singletone<AdManager>.instance.mostrar_video(false);
		}
	}
}
