/*
 * Escape steps back one level on the scores screen. From the Amateur or Pro panel it returns to
 * the main panel, and from the main panel it loads the main menu. The main panel is checked first,
 * so it wins if several panels are active.
 */
using UnityEngine;

public class AndroidBackButtonScores : MonoBehaviour {

    public GameObject Panel_Ppal;
    public GameObject Panel_Amateur;
    public GameObject Panel_Pro;
	// Update is called once per frame
	void Update () {
        if (Input.GetKeyDown(KeyCode.Escape)) { 
            if (Panel_Ppal.activeSelf)
            {
                Application.LoadLevel("MenuPrincipal");
            }
            else if (Panel_Amateur.activeSelf)
            {
                Panel_Ppal.SetActive(true);
                Panel_Amateur.SetActive(false);
            }
            else if (Panel_Pro.activeSelf)
            {
                Panel_Ppal.SetActive(true);
                Panel_Pro.SetActive(false);
            }
        }
	}
}
