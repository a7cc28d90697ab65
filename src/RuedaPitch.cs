using UnityEngine;

public class RuedaPitch : MonoBehaviour {
	public float minRotZ = -26.69f;
	public float maxRotZ =  57.74f;
	public float divisorPitch = 5.0f;

	//quaternion angulo inicial
	Quaternion rotacionInicial;
	float giroZ;


	void OnEnable() {
		EasyTouch.On_Drag += On_Drag;
		EasyTouch.On_DragStart += On_DragStart;
		EasyTouch.On_DragEnd += On_DragEnd;
	}

	void OnDisable () {
		UnsubscribeEvent();
	}


	/// <summary>
	/// Unsubscribe to events
	/// </summary>
	private void OnDestroy(){
		UnsubscribeEvent();
	}


	void Awake() {
		rotacionInicial = transform.rotation;
	}

	/// <summary>
	/// giroZ is added every frame until a drag ends, so the wheel keeps turning while the finger is
	/// held still. eulerAngles reads 0 to 360, so z is taken as a signed angle before the clamp.
	/// </summary>
	void LateUpdate () {
		transform.eulerAngles = new Vector3(transform.eulerAngles.x, transform.eulerAngles.y, Mathf.Clamp(Mathf.DeltaAngle(0f, transform.eulerAngles.z) + giroZ, minRotZ, maxRotZ));
	}

	void On_DragStart(Gesture gesture) {
	}

	void On_Drag(Gesture gesture) {
		if (gesture.pickObject == gameObject) {
			if (gesture.pickObject == gameObject) {
				// Limits the turn to 5 degrees per frame.
				giroZ = Mathf.Clamp(gesture.deltaPosition.x, -5.0f, 5.0f);
		
				foreach (BotonMPC boton in Singletone<MPC>.instance.botonesEnPitch) {
					// E.g. a 10-pixel drag with divisor 5 at 0.016 s per frame raises the pitch by
					// 0.032.
					boton.audio.pitch += gesture.deltaPosition.x / divisorPitch * Time.deltaTime;
				}
			}
		}
	}
	
	void On_DragEnd (Gesture gesture) {
		if (gesture.pickObject == gameObject) {
			giroZ = 0.0f;
			transform.rotation = rotacionInicial;
			foreach (BotonMPC boton in Singletone<MPC>.instance.botonesEnPitch) {
				boton.audio.pitch = 1.0f;
			}
		} else {
			giroZ = 0.0f;
		}
	}

	// darse de baja en todos los eventos
	void UnsubscribeEvent(){
		EasyTouch.On_Drag -= On_Drag;
		EasyTouch.On_DragStart -= On_DragStart;
		EasyTouch.On_DragEnd -= On_DragEnd;
	}
}
