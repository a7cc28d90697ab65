/*
 * Tags a star badge with its difficulty string, which the song list matches against "P" or "A".
 */
using UnityEngine;

public class StarsScore : MonoBehaviour
{
    public string difficult;

    void Start()
    {
    }
}
