/*
 * Shows a message on its UILabel for showTime seconds (2) after ShowError is called, then blanks
 * it. The object's local scale is pinned to the value captured in Awake and restored every frame
 * and whenever a message is shown, hidden or torn down.
 */
using UnityEngine;
using System.Collections;
using System.Timers;


public class ErrorLabel : Photon.MonoBehaviour
{
    // Variables to control Screen states
    UILabel MyLabel;
    public Vector3 myScale;
    float showTime = 2f;
    
    void Awake()
    {
        myScale = transform.localScale;
        MyLabel = GetComponent<UILabel>();
        MyLabel.text = string.Empty;
        // ShrinkContent makes long messages scale down to fit the label instead of overflowing it.
        MyLabel.overflowMethod = UILabel.Overflow.ShrinkContent;
    }

    void Update()
    {
        // Any scale change made elsewhere is undone on the next frame.
        if (transform.localScale != myScale)
            transform.localScale = myScale;
    }

    public void ShowError(string _msg)
    {
        MyLabel.text = _msg;

        transform.localScale = myScale;

        // An earlier timer is stopped, so each message shows for the whole showTime.
        StopAllCoroutines();
        StartCoroutine(FadeOut());
    }

    IEnumerator FadeOut()
    {
        yield return new WaitForSeconds(showTime);
        MyLabel.text = string.Empty;
        transform.localScale = myScale;
    }

    void OnDestroy()
    {
        Debug.Log("OnDestroy");
        MyLabel.text = string.Empty;
        transform.localScale = myScale;
    }

    void OnDisable()
    {
        Debug.Log("OnDisable");
        MyLabel.text = string.Empty;
        transform.localScale = myScale;
    }

    void OnApplicationQuit()
    {
        Debug.Log("OnApplicationQuit");
        MyLabel.text = string.Empty;
        transform.localScale = myScale;
    }

}
