/*
 * Pauses the assigned player's audio in every frame while enabled, so it cannot resume.
 */
using UnityEngine;

public class DetenerMusicaEnPausa : MonoBehaviour {

    public Reproductor rep;

    void Update() {
        rep.audio.Pause();
    }
}
