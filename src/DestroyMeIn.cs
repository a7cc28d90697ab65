using UnityEngine;

public class DestroyMeIn : MonoBehaviour {

    public float time = 1;

	// Use this for initialization
	void Start () {
        // Destroys the whole GameObject time seconds after Start runs.
        GameObject.Destroy(this.gameObject, time);
	}

}
