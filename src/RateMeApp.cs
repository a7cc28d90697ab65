/*
 * Shows a rate-this-app popup at most once per run until the player has rated. The static
 * showedRate flag stops a second popup in the same run. A PlayerPrefs string under KEY_RATED
 * records the answer: Rated after rating, empty after remind or decline. Because remind and
 * decline leave it empty, the popup appears again on a later run.
 */
using UnityEngine;

public class RateMeApp : MonoBehaviour {

	private string rateUrl = "market://details?id=net.mitato.steelstreetfighter";
	private string rateText = "If you enjoy Steel Street Fighter, give me five stars please!"; 
	public const string KEY_RATED = "clickRated";

	public static bool showedRate = false;

	void Awake()
	{

	}

	void Start () {

		//Si ya he mostrado la ventanita de Rate, no vuelvo a hacerlo
		if (showedRate)
			return;


		//Se mostraria la ventanita de ratear si no has clickado antes
		if (PlayerPrefs.GetString (KEY_RATED) == string.Empty) 
		{

			// The popup reports its result through its COMPLETE event, which is handled by
			// OnRatePopUpClose.
			AndroidRateUsPopUp popup = AndroidRateUsPopUp.Create("Rate this app!", rateText, rateUrl);
			popup.addEventListener(UnionAssets.FLE.BaseEvent.COMPLETE, OnRatePopUpClose);
				

			showedRate = true;
		}

		DontDestroyOnLoad(this.gameObject);


	}

	void _rateMe(){
	}

	
	void OnRatePopUpClose(UnionAssets.FLE.CEvent e) {
		
		// The event carries the pressed button as boxed data, cast first to int and then to
		// AndroidDialogResult.
		AndroidDialogResult result = (AndroidDialogResult) (int) e.data;
		
		if(result == AndroidDialogResult.RATED) {
			OnRateClicked();
		}
		
		if(result == AndroidDialogResult.REMIND) {
			OnRemindMeClicked();
		}
		
		if(result == AndroidDialogResult.DECLINED) {
			OnCancelClicked();
		}
		
	}

	void OnRateClicked() {
		Debug.Log ("RateMePluginExample - Rate button clicked");
		PlayerPrefs.SetString (KEY_RATED, "Rated");
	}
	
	void OnRemindMeClicked() {
		Debug.Log ("RateMePluginExample - RemindMe button clicked");
		PlayerPrefs.SetString (KEY_RATED, string.Empty);
	}
	
	void OnCancelClicked() {
		Debug.Log ("RateMePluginExample - Cancel button clicked");
		PlayerPrefs.SetString (KEY_RATED, string.Empty);
	}
}
