using UnityEngine;

/// <summary>
/// The owner pushes its score and transform to the other clients by RPC. Non-owners only show the
/// currentScore that SetScore stored.
/// </summary>
public class ScoreLabel : Photon.MonoBehaviour {

	private long	currentScore;
	private GameMP_Manager gameManager;
	private bool isInicialized = false;

	void Awake () {

		if (photonView.isMine) {
						
			gameObject.GetComponent<UILabel>().text = currentScore.ToString();
			gameManager = GameObject.Find ("_Code").GetComponent<GameMP_Manager>();
		}
	}
	
	// GameMP_Manager hands [numPlayer, local position, local scale] as instantiation data.
	void OnPhotonInstantiate (PhotonMessageInfo info) {
		object[] datos = photonView.instantiationData;
		int numPlayer = (int)datos[0];
		transform.name = "lScore Player" + numPlayer;
		transform.parent = GameObject.Find ("Panel" + numPlayer).transform;
		transform.localPosition = (Vector3)datos[1];
		transform.localScale = (Vector3)datos[2];
	}

	// Update is called once per frame
	void Update () {

		//Si es mi label, actualizo el score y lo envio a los remotos
		if (photonView.isMine) {


			//Cuando hay dos jugadores en la sala, mando una vez los datos de instancia al jugador remoto
			if (PhotonNetwork.room.playerCount == 2 && !isInicialized){
				// Sent once, when the room first holds two players. isInicialized stops a resend
				// every frame. The receiver finds the parent by name, so that name must exist on
				// its side.
				photonView.RPC("SetName",PhotonTargets.Others,transform.name);
				photonView.RPC("SetParent",PhotonTargets.Others,transform.parent.name);
				photonView.RPC("SetLocalPosition",PhotonTargets.Others,transform.localPosition);
				photonView.RPC("SetLocalScale",PhotonTargets.Others,transform.localScale);
				isInicialized = true;
			}


		// An RPC goes out only when the tracked score changes. Steady frames send nothing.
		if (gameManager.scorePlayer1 != currentScore && gameManager.numPlayer==1) {
			currentScore = gameManager.scorePlayer1;
				photonView.RPC("SetScore",PhotonTargets.Others,currentScore);
	
				gameObject.GetComponent<UILabel>().text = currentScore.ToString();
		}
			else if (gameManager.scorePlayer2 != currentScore && gameManager.numPlayer==2) {
				currentScore = gameManager.scorePlayer2;
				photonView.RPC("SetScore",PhotonTargets.Others,currentScore);
				
				gameObject.GetComponent<UILabel>().text = currentScore.ToString();
			}
		}
		//Si no es mi label, simplemente actualizo el score
		else 
			gameObject.GetComponent<UILabel>().text = currentScore.ToString();


	}
	 
	[RPC]
	private void SetScore(long newScore){
		currentScore = newScore;
	}

	[RPC]
	private void SetName(string newName){
		transform.name = newName;
	}
	
	[RPC]
	private void SetParent(string newParentName){
		// If no object has this name on this client, Find returns null and the assignment throws.
		transform.parent = GameObject.Find (newParentName).transform;
	}
	
	[RPC]
	private void SetLocalPosition(Vector3 newPos){
		transform.localPosition = newPos;
	}
	
	[RPC]
	private void SetLocalScale(Vector3 newPos){
		transform.localScale = newPos;
	}
}
