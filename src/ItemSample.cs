/*
 * Loads a sample item into MPC on a tap but not at the end of a drag. Any drag sets a flag, and
 * the next release clears that flag instead of loading.
 */
using UnityEngine;

public class ItemSample: MonoBehaviour
{
    private bool desplazando;

    void Start()
    {

    }
    void OnDrag(Vector2 delta)
    {
        desplazando = true;
    }
    void OnPress(bool isPressed)
    {
        if (this.enabled && !isPressed)
        {
            if (!isPressed && desplazando)
            {
                desplazando = false;
            }
            else if (!desplazando)
            {
                Singletone<MPC>.instance.cargarSample(this.GetComponent<Sample>());
            }
        }
    }
}
