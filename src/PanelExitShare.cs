/*
 * Closes MPC's share window when this enabled panel is released.
 */
using UnityEngine;

public class PanelExitShare : MonoBehaviour
{

    void OnPress(bool isPressed)
    {
        if (this.enabled)
        {
            if (!isPressed)
            {
                Singletone<MPC>.instance.mostrarVentanaShare(false);
            }
        }
    }
}
