using UnityEngine;
using System;

/// <summary>
/// The game's gateway to video ads. With no ad network here the interstitial is handed on to
/// PubliMngr and a video ends at once, raising OnVideoEnd.
/// </summary>
public class AdManager : Singletone<AdManager> {

	/// <summary>
	/// Purchase check: stays false in the free version.
	/// </summary>
	public bool PRO_VERSION = false;
	public bool admob_is_ready = false;

	public static event Action OnVideoEnd;

	public void mostrar_video(bool saltable) {
		Debug.Log("AdManager - video no disponible");
		if (OnVideoEnd != null)
			OnVideoEnd();
	}

	public void mostrar_interstitial() {
		Singletone<PubliMngr>.instance.ShowInterstitialPubli();
	}
}
