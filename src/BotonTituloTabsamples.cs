/*
 * A sample category tab. Releasing it dims the previously active tab, registers itself as MPC's
 * active tab and shows the sample grid for its categoria. activarBoton shows or hides the first
 * direct child named "fondo".
 */
using UnityEngine;

public class BotonTituloTabSamples : MonoBehaviour
{
    public Sample.CategoriaSample categoria;

    void OnPress(bool isPressed)
    {
        if (this.enabled)
        {
            if (!isPressed)
            {
                // Expects MPC to already hold an active tab. The old tab is dimmed before it is
                // replaced.
                Singletone<MPC>.instance.botonTabActivo.activarBoton(false);
                Singletone<MPC>.instance.botonTabActivo = this;

                Singletone<MPC>.instance.mostrarGridSamplesParaCargar(true, categoria);
                activarBoton(true);
            }
        }
    }

    public void activarBoton(bool activar)
    {
        foreach (Transform t in transform)
        {
            if (t.name == "fondo")
            {
                t.gameObject.SetActive(activar);
                break;
            }
        }
    }


}
