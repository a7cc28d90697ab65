/*
 * Keeps the attached AudioSource at the global `Juego.volumen`, writing it only when the value
 * changes.
 */
using UnityEngine;

public class UpdateAudioVolume : MonoBehaviour {

	/// <summary>
	/// Caches the last applied value, so the source is only written when the global value differs
	/// from it.
	/// </summary>
	private float volumen = 1f;

	void Start () 
	{
		if (this.volumen != Juego.volumen) 
		{
			this.volumen = Juego.volumen;
			this.audio.volume = this.volumen;
		}
	}
	
	void Update () 
	{
		if (this.volumen != Juego.volumen) 
		{
			this.volumen = Juego.volumen;
			this.audio.volume = this.volumen;
		}
	}
}
