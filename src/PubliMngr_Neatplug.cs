/*
 * Schedules banner and interstitial ad calls for the session and limits how often interstitials
 * appear. Unless disableAll is set, Start preloads an interstitial after one second, creates the
 * banner after timeToShow and refreshes it every timeToRefresh seconds. ShowInterstitialPubli goes
 * ahead only when timeIndependent is set or the cooldown has passed; ForceShowInterstitialPubli
 * skips that check. Both then restart the cooldown and a ten-second preload.
 */
using UnityEngine;
using System.Collections;

public class PubliMngr_Neatplug : Singletone<PubliMngr_Neatplug> {
	
	public bool disableAll;
	public bool timeIndependent;

	/// <summary>
	/// Time.time after which the next interstitial may be shown; it starts at 0, so the first
	/// request always passes.
	/// </summary>
	private float interstitialTimeInternal;
	private bool isPubliPreloaded;
	
	public float timeToShow = 1.0f;
	public float timeToRefresh = 240;
	public float interstitialTime = 20.0f;

	public bool showDebug = false;
	
	void Start () {
		
		DontDestroyOnLoad (this.gameObject);
		
		if (disableAll)
			return;

		StartCoroutine("PreloadAdMobInterstitial", 1.0f);


		//Registro para que solo lo pueda mostrar cuando llegue al temporizador
		interstitialTimeInternal = 0;

		Invoke ("CreateAdMob", timeToShow);
		InvokeRepeating ("RefreshAdMob", timeToRefresh, timeToRefresh);

		if (showDebug){
			Debug.Log("PubliMngr_Neatplug Inicialized.");
		}

	}
	
	void CreateAdMob(){

		if (disableAll)
			return;

		if (showDebug) {
			Debug.Log("CreateAdMob: Cargando banner pr primera vez.");
		}
	}
	
	public void HideAdMob(){


	}
	
	public void ShowAdMob(){
		if (disableAll)
			return;

		if (showDebug) {
			Debug.Log("ShowAdMob: Mostrando banner.");
		}
	}
	
	void RefreshAdMob(){
		if (disableAll)
			return;

		if (showDebug) {
			Debug.Log("RefreshAdMob: Refrescando banner.");
		}
	
	}
	
	public void DestroyAdMob(){
		if (disableAll)
			return;

	}
	
	private void StartAdMobInterstitial(){
		if (disableAll)
			return;

	}

	private void LoadAdMobInterstitial(){
		if (disableAll)
			return;

	}

	/// <summary>
	/// Sets isPubliPreloaded after the given delay. It is started by name through StartCoroutine,
	/// so the float passed there becomes the wait.
	/// </summary>
	private IEnumerator PreloadAdMobInterstitial(float _timetoWait){

		yield return new WaitForSeconds(_timetoWait);


		isPubliPreloaded = true;

	}
	
	private void ShowAdMobInterstitial(){
		if (disableAll)
			return;
	}
	
	public void ShowInterstitialPubli(){

		if (disableAll)
			return;
		
		// Example: with interstitialTime 20, a show at Time.time 30 sets the cooldown to 50, so
		// requests before 50 only log the refusal.
		if ( timeIndependent  || Time.time > interstitialTimeInternal) {

			if (showDebug){
				Debug.Log ("Showing AdMob Intertitial.");
			}

			if (isPubliPreloaded)
				ShowAdMobInterstitial ();
			else
				StartAdMobInterstitial ();



			interstitialTimeInternal = Time.time + interstitialTime;
			
			// Clearing the flag makes the next show go through StartAdMobInterstitial until the
			// ten-second coroutine below sets it again.
			isPubliPreloaded = false;
			StartCoroutine("PreloadAdMobInterstitial", 10.0f);
		} else {
			if (showDebug){
				Debug.Log ("NOT Showing AdMob Intertitial. You have to wait more seconds.");
			}
		}
	
	}
	
	public void ForceShowInterstitialPubli()
	{
		if (disableAll)
			return;
		
		if (showDebug){
			Debug.Log ("Showing AdMob Intertitial.");
		}
		
		if (isPubliPreloaded)
			ShowAdMobInterstitial ();
		else
			StartAdMobInterstitial ();
		
		
		
		interstitialTimeInternal = Time.time + interstitialTime;
		
		isPubliPreloaded = false;
		StartCoroutine("PreloadAdMobInterstitial", 10.0f);
		
	}
	
}
