/*
 * Opens `url` through Application.OpenURL when the label is clicked.
 */
using UnityEngine;

public class RadioLink : MonoBehaviour {
	public string url = "http://dubbase.fm/index.php?lang=en";
	private UILabel lbl;
	
	void Start () {
		lbl = GetComponent<UILabel>();
	}

	void OnClick()
	{
		Debug.Log ("Cliked the radio link");
		Application.OpenURL(url);
	}
}
