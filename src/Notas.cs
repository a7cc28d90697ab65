using UnityEngine;

/// <summary>
/// Its methods have no body.
/// </summary>
public class Notas : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
