/*
 * Hides the StartApp banner while this object exists and restores it when the object is destroyed,
 * unless the pro version is active or AdMob is ready.
 */
using UnityEngine;

public class HiddenBannerPlsv2 : MonoBehaviour {

	
	
	void Start () {
		if (AdManager.instance.PRO_VERSION)
			return;

		if (AdManager.instance.admob_is_ready)
			return;
	
		StartApp.StartAppWrapper.removeBanner();
	}
	
	void OnDestroy (){
		if (AdManager.instance.PRO_VERSION)
			return;

		if (AdManager.instance.admob_is_ready)
			return;


		StartApp.StartAppWrapper.addBanner();
	}
}
