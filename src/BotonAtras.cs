/*
 * Closes MPC's tabs when this enabled button is released.
 */
using UnityEngine;

public class BotonAtras : MonoBehaviour
{
    void OnPress(bool isPressed)
    {
        if (this.enabled)
        {
            if (!isPressed)
            {
                Singletone<MPC>.instance.cerrarTabs();
            }
        }
    }
}
