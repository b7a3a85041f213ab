/*
 * When enabled, pauses the game and submits the score under the saved player name. updateStuff,
 * called by the car, fills the score labels and passes the score to the score system's local
 * maximum.
 */
using UnityEngine;

public class EndPanel : MonoBehaviour {

	public ScoreHandler scoreHandler;
	public UILabel scoreLabel;

	public UILabel maxScoreLabel;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void OnEnable(){
		EnviromentController.paused = true;

		ScoreSystem.INSTANCE.submitScore(NameEdit.playerName, scoreHandler.score);


	}

	void OnDisable(){
	}

	public void updateStuff(){
		scoreLabel.text = scoreHandler.score.ToString();
		// The max label shows localMaxScore as read back after this assignment.
		ScoreSystem.INSTANCE.localMaxScore = scoreHandler.score;
		maxScoreLabel.text = ScoreSystem.INSTANCE.localMaxScore.ToString();
	}

}
