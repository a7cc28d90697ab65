using UnityEngine;

/// <summary>
/// A player's miss bar in the online match. The owner sends its player's miss count by RPC when it
/// changes; the copy keeps what it receives. It empties as BarraProgresoFallos does.
/// </summary>
public class NetworkFailBar : Photon.MonoBehaviour {

	private int currentFails;
	private GameMP_Manager gameManager;

	/// <summary>
	/// GameMP_Manager hands [numPlayer, local position, local scale] as instantiation data.
	/// </summary>
	void OnPhotonInstantiate(PhotonMessageInfo info) {
		object[] datos = photonView.instantiationData;
		int numPlayer = (int)datos[0];
		transform.name = "pbFallos Player" + numPlayer;
		transform.parent = GameObject.Find("Panel" + numPlayer).transform;
		transform.localPosition = (Vector3)datos[1];
		transform.localScale = (Vector3)datos[2];
	}

	void Update() {
		if (photonView.isMine) {
			if (gameManager == null)
				gameManager = GameObject.Find("_Code").GetComponent<GameMP_Manager>();

			int fallos = (gameManager.numPlayer == 1) ? gameManager.notesFailCount1 : gameManager.notesFailCount2;
			if (fallos != currentFails) {
				currentFails = fallos;
				photonView.RPC("SetFails", PhotonTargets.Others, currentFails);
			}
		}
		// 42 misses empty the bar, as in BarraProgresoFallos.
		GetComponent<UISlider>().value = 1.0f - currentFails * 1.0f / 42f;
	}

	[RPC]
	private void SetFails(int fallos) {
		currentFails = fallos;
	}

	public int GetFailsCount() {
		return currentFails;
	}
}
