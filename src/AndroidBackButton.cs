/*
 * Turns the Escape (Android back) key into a screen-specific action picked by tipo in the
 * inspector. The actions are quitting, loading a scene, pausing, or closing a panel and re-showing
 * the object of the parent back button. In the second multiplayer mode, some actions flip flags on
 * the GameMP_Manager found at Start instead of loading a scene.
 */
using UnityEngine;

public class AndroidBackButton : MonoBehaviour {

    public enum TipoAccion
    {
        QUIT, MENU_PPAL, POPUP_PAUSE, RESUME, MPC, CIERRA_PANEL_POST_REC, CIERRA_PANEL_SHARE, CIERRA_PANEL_TABS, BACK
    }

    /// <summary>
    /// This is the back button whose GameObject is re-activated by the three panel-closing actions,
    /// so it must be assigned when tipo is one of them.
    /// </summary>
    public AndroidBackButton parent;
    public TipoAccion tipo;

    /// <summary>
    /// These panels are read by QUIT and BACK only. QUIT always reads Panel_Multiplayer_MPpal, so
    /// that field must be set for that tipo.
    /// </summary>
    public GameObject Panel_MPpal;
    public GameObject Panel_Multiplayer_MPpal;
    public GameObject Panel_Multiplayer;
    public GameObject Panel_Create;
    public GameObject Panel_Join;
    GameMP_Manager gameManager;
	
    /// <summary>
    /// gameManager is looked up only in the second multiplayer mode; the branches that use it check
    /// that flag first. The online menu has no "_Code", so there it stays null.
    /// </summary>
    void Start() {
        if (Juego.isMultiplayer2) { gameManager = (GameMP_Manager)FindObjectOfType(typeof(GameMP_Manager)); }
    }

	// Update is called once per frame
	void LateUpdate () {

        // GetKeyDown is true only in the frame of the press. Every enabled instance in the scene
        // sees the same press and runs its own tipo.
        if (Input.GetKeyDown(KeyCode.Escape)) {

            switch (tipo) { 

                case TipoAccion.QUIT :
                    // If the multiplayer submenu is open, Escape returns to the main panel instead
                    // of quitting.
                    if (Panel_Multiplayer_MPpal.activeSelf) { Panel_MPpal.SetActive(true); Panel_Multiplayer_MPpal.SetActive(false); }
                    else { Application.Quit(); }
                    break;
                case TipoAccion.MENU_PPAL:
                    if (Juego.isMultiplayer2) { 
                        // This is a toggle, so a second press restores iHaveGone. Clearing
                        // isPauseMine marks that this is not a pause by this player.
                        gameManager.iHaveGone = !gameManager.iHaveGone;
                        gameManager.isPauseMine = false;    
                    }
                    else { Application.LoadLevel("MenuPrincipal"); }                    
                    break;
                case TipoAccion.POPUP_PAUSE:
                    // In mode 2 this toggles the shared pause and marks it as this player's.
                    // Otherwise it pauses Juego, found by object name, and hides this button's
                    // object.
                    if (Juego.isMultiplayer2) { gameManager.isPaused = !gameManager.isPaused; gameManager.isPauseMine = true; }
                    else {
                        GameObject.Find("Juego").GetComponent<Juego>().enPausa();
                        this.gameObject.SetActive(false);                        
                    }                    
                    break;
                case TipoAccion.MPC:
                    Application.LoadLevel("MPC");
                    break;
                case TipoAccion.CIERRA_PANEL_POST_REC:
                    // The recording is finished before the panel that holds this button is hidden
                    // and the parent button's object is shown.
                    Singletone<MPC>.instance.finGuardadoGrabacion();
                    this.gameObject.transform.parent.gameObject.SetActive(false);
                    parent.gameObject.SetActive(true);
                    break;
                case TipoAccion.CIERRA_PANEL_SHARE:
                    this.gameObject.transform.parent.gameObject.SetActive(false);
                    parent.gameObject.SetActive(true);
                    break;
                case TipoAccion.CIERRA_PANEL_TABS:
                    this.gameObject.transform.parent.gameObject.SetActive(false);
                    parent.gameObject.SetActive(true);
                    break;
                case TipoAccion.BACK:
                    // Cleared on every path; isMultiplayer2 only on leaving, so that a BACK from a
                    // submenu still lets the next one disconnect.
                    Juego.isMultiplayer = false;
                    // In mode 2 with Panel_Multiplayer showing, this clears the flag, disconnects
                    // and leaves. If Create or Join is showing instead, it returns to
                    // Panel_Multiplayer.
                    if (Juego.isMultiplayer2) {
                        if (Panel_Multiplayer.activeSelf) {
                            Juego.isMultiplayer2 = false;
                            PhotonNetwork.Disconnect();
                            Application.LoadLevel("MenuPrincipal");
                        }
                        else {
                            Panel_Multiplayer.SetActive(true);
                            Panel_Create.SetActive(false);
                            Panel_Join.SetActive(false);
                        }
                    }
                    else {Application.LoadLevel("MenuPrincipal");}                    
                    break;
            }

            
            
        }
	}
}
