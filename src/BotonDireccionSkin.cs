/*
 * Scrolls a skin carousel one item left or right, moving by the first sprite's width and then
 * recentering. With isInitializator set, Start scrolls step by step until the centred item shows
 * Juego.skin.
 */
using UnityEngine;
using System.Collections;

public class BotonDireccionSkin : MonoBehaviour {

    public enum Direction {Left, Right}
    public Direction direcction;

    public UIDraggablePanel draggablePanel;
    public UICenterOnChild center;
    public UISprite firstSprite;
    public InfoSkin.Skin firstSkin;
    public InfoSkin.Skin lastSkin;

    public bool isInitializator;

    float withd;
    GameObject actual;

    void Start() {
        withd = firstSprite.width;
        center.Recenter();
        actual = center.centeredObject.gameObject;
        if (isInitializator) setActualSkin();
    }

    void OnPress(bool isPressed)
    {
        if (enabled && !isPressed)
        {
            actual = center.centeredObject;
            InfoSkin info = actual.GetComponent<InfoSkin>();
            int multiplicador = 0;
            if (direcction == Direction.Left) { 
                // Left moves by +width unless the centred skin is firstSkin. Right moves by -width
                // unless it is lastSkin. At an end, multiplicador stays 0, so the panel does not
                // move.
                if (actual != null && info.skinName != firstSkin) { multiplicador = 1; } 
            }else if (direcction == Direction.Right) {
                if (actual == null || info.skinName != lastSkin) { multiplicador = -1; }
            }
            draggablePanel.MoveRelative(new Vector3(withd * multiplicador , 0, 0));
            center.Recenter();
            actual = center.centeredObject;
        }
    }

    public void setActualSkin() {
        InfoSkin info = actual.GetComponent<InfoSkin>();
        if (Juego.skin != info.skinName) {
            StartCoroutine(change());
        }
    }

    /// <summary>
    /// Each step moves one item, recenters and calls setActualSkin again, which starts another step
    /// if the skin still differs. StartCoroutine runs a body up to its yield, so all the steps
    /// happen in the same frame.
    /// </summary>
    IEnumerator change()
    {
        draggablePanel.MoveRelative(new Vector3(-withd, 0, 0));
        center.Recenter();
        actual = center.centeredObject;
        setActualSkin();
        yield return null;
    }
}
