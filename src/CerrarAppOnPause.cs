/*
 * Receives the application pause notification and takes no action on it.
 */
using UnityEngine;

public class CerrarAppOnPause : MonoBehaviour {

    void OnApplicationPause(bool b)
    {
    }

}
