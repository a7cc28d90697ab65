/*
 * Persistent singleton that calls ShowAdMob on a repeating timer and sends interstitial requests
 * to StartAdMobInterstitial.
 */
using UnityEngine;

public class PubliMngr : Singletone<PubliMngr> {

	[HideInInspector]
	private GoogleMobileAdBanner bannerInstance;
	private bool IsInterstisialsAdReady;
	
	public TextAnchor posicion = TextAnchor.LowerCenter;
	[SerializeField]
	public GADBannerSize tipo = GADBannerSize.SMART_BANNER;

	public float time = 1.0f;



	void Start () {

		// With time = 1, ShowAdMob first runs after 2 seconds and then every 242 seconds. The
		// object also survives scene loads, so the timer keeps running across scenes.
		InvokeRepeating ("ShowAdMob", time + 1.0f, time + 241.0f);
		DontDestroyOnLoad (this.gameObject);
	}

	void CreateAdMob(){
		return;
	}

	public void HideAdMob(){
		return;
	}

	
	public void ShowAdMob(){
		return;
	}
	
	public void RefreshAdMob(){


		return;
	}

	public void DestroyAdMob(){

		return;
	}

	public void StartAdMobInterstitial(){

		return; 
	}

	public void LoadAdMobInterstitial(){
		return; 
	}

	public void ShowAdMobInterstitial(){
		return; 

	}

	public void ShowInterstitialPubli(){
		StartAdMobInterstitial ();
	}
}
