/*
 * Test note spawner. Each fixed step adds bpm/60 × deltaTime to a timer, and each time the timer
 * passes adjustNotes it reads the next entry of tabla, wrapping to the start. An entry of 1 spawns
 * the prefab and raises the spawner by velocidad. The spawner itself keeps sinking at 2 units per
 * second.
 */
using UnityEngine;

public class NotaPrueba : MonoBehaviour {

	public int bpm;
	
	public float eighthBeatTimer;
	public float adjustNotes;

	public int posicion;
	public int[] tabla;
	public float timeScale;
	
	public Transform prefab;
	public AudioSource mo;
	
	public static bool ritmico = false;
	
	public float beat;
	public float beatSub;
	public float beatTotal;
	
	public float velocidad = 0.5f;

	// Use this for initialization
	void Start () {
		adjustNotes = bpm - velocidad;
	}
	
	// Update is called once per frame
	void Update () {

	}
	
	void FixedUpdate(){
		// bpm 90 gives 1.5.
		timeScale = (bpm/60f)*Time.deltaTime;
		eighthBeatTimer += timeScale; 
		if (eighthBeatTimer >= adjustNotes) {
			if (posicion >= tabla.Length) {
				posicion = 0;
			}
			if (tabla[posicion] == 1){
				
					Instantiate(prefab);
					transform.position = new Vector3(transform.position.x,
						transform.position.y + velocidad,
						transform.position.z);
			}
			posicion ++;
			// The threshold is subtracted rather than the timer being zeroed, so any overshoot
			// carries into the next interval.
			eighthBeatTimer -= adjustNotes;
		}

		float ySpeed = Time.deltaTime * 2.0f; 
		transform.Translate (0, -ySpeed, 0);
	}
}
