/*
 * Runs a share window with three kinds of button, chosen by tipo. The Facebook and Twitter buttons
 * flip static flags. The OK button reads the message label, starts one share coroutine for each
 * enabled target and then asks MPC to hide the window. The flags are static, so every instance
 * sees the same selection. That selection also carries over from one opening of the window to the
 * next for the rest of the session.
 */
using UnityEngine;
using System.Collections;

public class BotonShare : MonoBehaviour
{

    #region VARIABLES
    private const string MENSAJE_MITATO = " #MPC_DUB_STEP_HERO #MOBILE_GAME";

    public enum TipoShare
    {
        FACEBOOK,
        TWITTER,
        OK
    }
    /// <summary>
    /// Static so the FB, Twitter and OK buttons all read and write the same selection; both targets
    /// start selected.
    /// </summary>
    private static bool shareOnFB = true;
    private static bool shareOnTwitter = true;
    public TipoShare tipo;
    public UILabel lblShare;
    public static bool logeadoEnFB = false;

    #endregion

    #region METODOS
    /// <summary>
    /// The OK button shares to whichever targets are selected. With neither selected the window
    /// stays open.
    /// </summary>
    void OnPress(bool isPressed)
    {
        if (this.enabled)
        {
            if (!isPressed)
            {
                switch (tipo)
                {
                    case TipoShare.OK:
                        // An empty label only logs an error, so nothing is shared and the window
                        // stays open.
                        if (lblShare.text == string.Empty)
                            Debug.LogError("No puede estar vacio el mensaje");
                        else if (shareOnFB && shareOnTwitter)
                        {
                            Debug.Log("Compartiendo en FB & Twitter");
                            // Each branch starts its coroutines before asking MPC to hide the
                            // window.
                            StartCoroutine(compartirEnFB(lblShare.text));
                            StartCoroutine(compartirEnTwitter(lblShare.text));
                            Singletone<MPC>.instance.mostrarVentanaShare(false);
                        }
                        else if (shareOnFB)
                        {

                            Debug.Log("Compartiendo en FB");
                            StartCoroutine(compartirEnFB(lblShare.text));
                            Singletone<MPC>.instance.mostrarVentanaShare(false);


                        }
                        else if (shareOnTwitter)
                        {
                            Debug.Log("Compartiendo en Twitter");
                            StartCoroutine(compartirEnTwitter(lblShare.text));
                            Singletone<MPC>.instance.mostrarVentanaShare(false);
                        }
                        break;
                    case TipoShare.FACEBOOK:
                        // The flag becomes the inverse of the toggle's value as read at release. A
                        // toggle reading true here turns Facebook sharing off.
                        shareOnFB = !this.GetComponent<UIToggle>().value;
                        Debug.Log("fb? " + shareOnFB);
                        break;
                    case TipoShare.TWITTER:
                        // Same inverse rule as the Facebook case, applied to the Twitter flag.
                        shareOnTwitter = !this.GetComponent<UIToggle>().value;
                        Debug.Log("twitter? " + shareOnTwitter);
                        break;
                }
            }
        }
    }

    private IEnumerator compartirEnTwitter(string mensaje)
    {
        yield return 0;
    }

    private IEnumerator compartirEnFB(string mensaje)
    {

        yield return 0;
    }


    #endregion
}
