/*
 * Counts down on the player-gone popup. While enabled, it shows the whole seconds left out of 10
 * and the opponent's name. When time runs out, it sets GameMP_Manager.iHaveGone so the manager
 * leaves the room.
 */
using UnityEngine;

public class PanelCountown : MonoBehaviour
{
    GameMP_Manager gameManager;
    public UILabel lblTime;
    public UILabel lblMsg;
    float internalTime = 0;
    float countDown = 10f;

    void Update()
    {
        if (gameManager == null)
            gameManager = GameObject.Find("_Code").GetComponent<GameMP_Manager>();

        if (gameManager.numPlayer==1)
            lblMsg.text = gameManager.namePlayer2 + "\nHas left the game";
        else
            lblMsg.text = gameManager.namePlayer1 + "\nHas left the game";

        // Uses real time, so the count is unaffected by Time.timeScale; for example, 3.7 s left
        // shows 3.
        if (Time.realtimeSinceStartup <= internalTime)
            lblTime.text = Mathf.FloorToInt(internalTime - Time.realtimeSinceStartup).ToString();
        else
            gameManager.iHaveGone = true;
    }

    void OnEnable()
    {
        internalTime = Time.realtimeSinceStartup + countDown;
        lblTime.text = Mathf.FloorToInt(countDown).ToString();
    }

    void OnDisable()
    {
        internalTime = 0;
        lblTime.text = Mathf.FloorToInt(countDown).ToString();
    }
}
