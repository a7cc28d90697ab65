/*
 * Each frame writes NGUI's RealTime.time, followed by "s", to the GUIText on this object.
 */
using UnityEngine;

public class TiempoReal : MonoBehaviour
{
    #region VARIABLES
    ///VARIABLES INSPECTOR________________________________
    public AudioClip clip;


    #endregion

    #region METODOS
    void Awake(){}
    void Update()
    {
            this.GetComponent<GUIText>().text = RealTime.time.ToString() + "s"; 
    }

    #endregion
}
