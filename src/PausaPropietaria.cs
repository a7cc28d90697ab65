/*
 * Drives the pause panel. Its buttons are enabled and shown only on the client that owns the
 * pause, and the message says who paused. A 10-second real-time countdown, restarted by
 * ResetCounter, unpauses the game through GameMP_Manager.isPaused when it ends.
 */
using UnityEngine;

public class PausaPropietaria : MonoBehaviour
{
    GameMP_Manager gameManager;
    public bool isMine=false;
    public UIImageButton[] panelButtons;
    public UILabel lblTime;
    public UILabel lblMsg;
    float internalCountdownTime = 0;
    float countDownTime = 10f;

    void Update()
    {
        if (gameManager == null)
            gameManager = GameObject.Find("_Code").GetComponent<GameMP_Manager>();

        foreach (UIImageButton btn in panelButtons)
        {
            // Only buttons whose state differs are changed, so SetActive is not called every
            // frame.
            if (btn.isEnabled != isMine)
            {
                btn.isEnabled = isMine;
                btn.gameObject.SetActive(isMine);
            }
        }

        if (isMine)
            lblMsg.text = "You\nPaused the game";
        else
        {
            if (gameManager.numPlayer == 1)
                lblMsg.text = gameManager.namePlayer2 + "\nPaused the game";
            else
                lblMsg.text = gameManager.namePlayer1 + "\nPaused the game";
        }

        // Real time keeps counting regardless of Time.timeScale; for example, 9.2 s left shows 9.
        if (Time.realtimeSinceStartup <= internalCountdownTime)
        {
            int time = Mathf.FloorToInt(internalCountdownTime - Time.realtimeSinceStartup);
            lblTime.text = time.ToString();
        }
        else
        {
            // Written on every frame after the countdown ends; GameMP_Manager acts only on the
            // change from true to false.
            gameManager.isPaused=false;
        }

    }

    void OnEnable()
    {
        internalCountdownTime = Time.realtimeSinceStartup + countDownTime;
        lblTime.text = Mathf.FloorToInt(countDownTime).ToString();
    }

    void OnDisable()
    {
        internalCountdownTime = 0;
        lblTime.text = Mathf.FloorToInt(countDownTime).ToString();
    }

    public void ResetCounter()
    {
        internalCountdownTime = Time.realtimeSinceStartup + countDownTime;
        lblTime.text = Mathf.FloorToInt(countDownTime).ToString();
    }
}
