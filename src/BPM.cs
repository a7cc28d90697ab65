using UnityEngine;

public class BPM : MonoBehaviour {
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// Pulses between a scale of 0 and 2, one full cycle per beat. At 120 BPM that is 2 cycles
		// per second.
		float s = 1.0f + Mathf.Cos(Time.time * ((float)Juego.BPM / 60.0f) * Mathf.PI * 2);
			
		transform.localScale = new Vector3(s, s, s);
	}
}
