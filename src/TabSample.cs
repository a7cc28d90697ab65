/*
 * Holds a sample tab's categoria and its EstadoTab state behind the Estado property; nothing here
 * changes that state.
 */
using UnityEngine;

public class TabSample : MonoBehaviour
{
    

    public enum EstadoTab { CERRADA, ABIERTA, CONTRAIDA, EXPANDIDA }
    [SerializeField]
    public Sample.CategoriaSample categoria;
    private EstadoTab estado;

    public EstadoTab Estado
    {
        get { return estado; }
        set { estado = value; }
    }
}
