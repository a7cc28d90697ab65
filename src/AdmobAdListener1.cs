/*
 * Logs the banner and interstitial events raised by the static AdmobAdAgent events, but only while
 * this component is enabled and debug is true. Awake hands the agent this GameObject along with a
 * flag shared by every instance, then calls AdmobAd.Instance(). OnEnable subscribes each handler
 * and OnDisable removes the same set. The interstitial-presented handler also opens a game-end or
 * player-gone panel, and it does this whether or not debug is set.
 */
using UnityEngine;

// This script listens for AdmobAdAgent events and logs them to the console.
// This script should be attached to a GameObject if you wish to listen for Admob banner/interstitial events.

public class AdmobAdListener1 : MonoBehaviour {
	public bool debug = true;
	/// <summary>
	/// Static, so one value is shared by all instances of this class. It is passed by ref so the
	/// agent call can read it and set it.
	/// </summary>
	private static bool _instanceFound = false;
	void Awake() {
		AdmobAdAgent.RetainGameObject (ref _instanceFound, gameObject);
		AdmobAd.Instance ();
	}
    void OnEnable()
    {
        // Each += here has a matching -= in OnDisable. Without it the handler would stay on the
        // static event after the component is disabled, and enabling it again would add the
        // handler a second time.
        AdmobAdAgent.OnReceiveAd += OnReceiveAd;
        AdmobAdAgent.OnFailedToReceiveAd += OnFailedToReceiveAd;
        AdmobAdAgent.OnPresentScreen += OnPresentScreen;
        AdmobAdAgent.OnDismissScreen += OnDismissScreen;
        AdmobAdAgent.OnLeaveApplication += OnLeaveApplication;
        AdmobAdAgent.OnReceiveAdInterstitial += OnReceiveAdInterstitial;
        AdmobAdAgent.OnFailedToReceiveAdInterstitial += OnFailedToReceiveAdInterstitial;
        AdmobAdAgent.OnPresentScreenInterstitial += OnPresentScreenInterstitial;
        AdmobAdAgent.OnDismissScreenInterstitial += OnDismissScreenInterstitial;
        AdmobAdAgent.OnLeaveApplicationInterstitial += OnLeaveApplicationInterstitial;
		AdmobAdAgent.OnAdShown += OnAdShown;
		AdmobAdAgent.OnAdHidden += OnAdHidden;
    }

	void OnDisable()
    {
		AdmobAdAgent.OnReceiveAd -= OnReceiveAd;
		AdmobAdAgent.OnFailedToReceiveAd -= OnFailedToReceiveAd;
		AdmobAdAgent.OnPresentScreen -= OnPresentScreen;
		AdmobAdAgent.OnDismissScreen -= OnDismissScreen;
		AdmobAdAgent.OnLeaveApplication -= OnLeaveApplication;
		AdmobAdAgent.OnReceiveAdInterstitial -= OnReceiveAdInterstitial;
		AdmobAdAgent.OnFailedToReceiveAdInterstitial -= OnFailedToReceiveAdInterstitial;
		AdmobAdAgent.OnPresentScreenInterstitial -= OnPresentScreenInterstitial;
		AdmobAdAgent.OnDismissScreenInterstitial -= OnDismissScreenInterstitial;
		AdmobAdAgent.OnLeaveApplicationInterstitial -= OnLeaveApplicationInterstitial;	
		AdmobAdAgent.OnAdShown -= OnAdShown;
		AdmobAdAgent.OnAdHidden -= OnAdHidden;	
    }

	void OnReceiveAd()
    {
        if (debug)
        {
            Debug.Log(GetType() + " - OnReceiveAd() Fired.");
        }
    }

	/// <summary>
	/// The error text is appended to the log exactly as the agent passes it.
	/// </summary>
	void OnFailedToReceiveAd(string err)
    {
        if (debug)
        {
			Debug.Log ( GetType() + " - OnFailedToReceiveAd() Fired. Error: " + err );
        }
    }

	void OnPresentScreen()
    {
        if (debug)
        {
            Debug.Log(GetType() + " - OnPresentScreen() Fired.");
        }
    }

	void OnDismissScreen()
    {
        if (debug)
        {
            Debug.Log(GetType() + " - OnDismissScreen() Fired.");
        }
    }

	void OnLeaveApplication()
    {
        if (debug)
        {
            Debug.Log(GetType() + " - OnLeaveApplication() Fired.");
        }
    }

	void OnReceiveAdInterstitial()
    {
        if (debug)
        {
            Debug.Log(GetType() + " - OnReceiveAdInterstitial() Fired.");
        }
    }

	void OnFailedToReceiveAdInterstitial( string err )
    {
        if (debug)
        {
			Debug.Log ( GetType() + " - OnFailedToReceiveAdInterstitial() Fired. Error: " + err );
        }
    }

	void OnPresentScreenInterstitial()
    {
        if (debug)
        {
            Debug.Log(GetType() + " - OnPresentScreenInterstitial() Fired.");
        }

        // The panel is chosen as follows. Game over in mode 2 shows PopupPlayerGone, and game over
        // otherwise shows pnlGameOver. If the game is not over, mode 2 shows PopupPlayerGone and
        // non-multiplayer shows pnlFinPartida. If the game is not over and only isMultiplayer is
        // set, nothing is shown.
        if (Singletone<Juego>.instance.esGameOver()) { 
            if (Juego.isMultiplayer2) { 
                Singletone<Juego>.instance.MP_GameMngr.PopupPlayerGone.gameObject.SetActive(true); } 
            else { Singletone<Hero>.instance.pnlGameOver.gameObject.SetActive(true); } 
        }
        else if (Juego.isMultiplayer2) { 
            Singletone<Juego>.instance.MP_GameMngr.PopupPlayerGone.gameObject.SetActive(true); }
        else if (!Juego.isMultiplayer) { Singletone<Hero>.instance.pnlFinPartida.gameObject.SetActive(true); }

    }

	void OnDismissScreenInterstitial()
    {
        if (debug)
        {
            Debug.Log(GetType() + " - OnDismissScreenInterstitial() Fired.");
        }
    }

    void OnLeaveApplicationInterstitial()
    {
        if (debug)
        {
            Debug.Log(GetType() + " - OnLeaveApplicationInterstitial() Fired.");
        }
    }

	void OnAdShown()
	{
		if ( debug )
		{
			Debug.Log ( GetType() + " - OnAdShown() Fired." );
		}
	}

	void OnAdHidden()
	{
		if ( debug )
		{
			Debug.Log ( GetType() + " - OnAdHidden() Fired." );
		}
	}
}
