/*
 * Once sendLevelStartedMsg is true, one Update finds the GameManager, calls StartGame and sends
 * OnLevelStarted_Managers; both frame flags flip in that same call, so this happens once.
 */
using UnityEngine;


public class ManagersAdder:MonoBehaviour {
	private bool secondFrame;
	private bool sendLevelStartedMsg;
	private GameManager gameManager;

	private bool firstFrame=true;

	private void Awake() {
		this.sendLevelStartedMsg=false;
	}

	private void Update() {
		if(this.sendLevelStartedMsg) {
			if(!this.gameManager) {
				this.gameManager=GameObject.FindGameObjectWithTag("gameManagers").GetComponent<GameManager>();
			}
			if(this.firstFrame) {
				this.firstFrame=false;
				this.secondFrame=true;
			}
			if(this.secondFrame) {
				GameObject.FindGameObjectWithTag("gameManagers").GetComponent<GameManager>().StartGame();
				GameObject.FindGameObjectWithTag("gameManagers").SendMessage("OnLevelStarted_Managers");
				this.secondFrame=false;
			}
		}
	}
}
