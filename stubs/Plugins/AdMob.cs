// Stand-in for the Neatplug AdMob plug-in (an ad service): no ad is shown; the events exist and
// the host raises them; RetainGameObject keeps one listener object.
using System;
using UnityEngine;

public static class AdmobAdAgent
{
	public static event Action OnReceiveAd;
	public static event Action<string> OnFailedToReceiveAd;
	public static event Action OnPresentScreen;
	public static event Action OnDismissScreen;
	public static event Action OnLeaveApplication;
	public static event Action OnReceiveAdInterstitial;
	public static event Action<string> OnFailedToReceiveAdInterstitial;
	public static event Action OnPresentScreenInterstitial;
	public static event Action OnDismissScreenInterstitial;
	public static event Action OnLeaveApplicationInterstitial;
	public static event Action OnAdShown;
	public static event Action OnAdHidden;

	// The listener object kept so far.
	private static GameObject retained;

	static AdmobAdAgent()
	{
		StandIn.Host.AtReset += () =>
		{
			retained = null;
			OnReceiveAd = null;
			OnFailedToReceiveAd = null;
			OnPresentScreen = null;
			OnDismissScreen = null;
			OnLeaveApplication = null;
			OnReceiveAdInterstitial = null;
			OnFailedToReceiveAdInterstitial = null;
			OnPresentScreenInterstitial = null;
			OnDismissScreenInterstitial = null;
			OnLeaveApplicationInterstitial = null;
			OnAdShown = null;
			OnAdHidden = null;
		};
	}

	/// <summary>The first listener object is kept across scenes; later ones are destroyed while
	/// the flag is set. Once the kept one is gone (a reset), the next one is kept instead.</summary>
	public static void RetainGameObject(ref bool instanceFound, GameObject go)
	{
		if (!instanceFound || retained == null)
		{
			instanceFound = true;
			retained = go;
			UnityEngine.Object.DontDestroyOnLoad(go);
		}
		else if (go != retained)
		{
			UnityEngine.Object.Destroy(go);
		}
	}

	// Host side: the ad network reports an interstitial on screen.
	public static void RaisePresentScreenInterstitial() { Action h = OnPresentScreenInterstitial; if (h != null) h(); }
}

public class AdmobAd
{
	private static AdmobAd instance;

	static AdmobAd()
	{
		StandIn.Host.AtReset += () => instance = null;
	}

	public static AdmobAd Instance()
	{
		if (instance == null) instance = new AdmobAd();
		return instance;
	}
}

public class GoogleMobileAdBanner
{
}

public enum GADBannerSize
{
	BANNER,
	SMART_BANNER,
}
