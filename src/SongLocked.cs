/*
 * Marks a lock overlay in a song list item; the song list finds it by type and hides it for
 * unlocked songs.
 */
using UnityEngine;

public class SongLocked : MonoBehaviour
{
    public bool locked = true;

    void Start()
    {
    }
}
