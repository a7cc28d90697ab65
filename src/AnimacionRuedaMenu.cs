using UnityEngine;

public class AnimacionRuedaMenu : MonoBehaviour {

    public float velocidad = 5;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        // velocidad is degrees per second; 5 gives one full turn every 72 s.
        transform.Rotate(0, 0, Time.deltaTime * velocidad);
	}
}
