using UnityEngine;

public class ScoreHandler : MonoBehaviour {

	public int score = 0;

	// Every score added is multiplied by this; each traffic hit lowers it, never below 0.
	private float _action = 1.0f;

	public void addScore(int points){
		score += Mathf.RoundToInt(points * _action);
	}

	public void addAction(float delta){
		_action = Mathf.Max(0, _action + delta);
	}

	/// <summary>
	/// Sent by CarController.reset: a new run starts with no score and a multiplier of 1.
	/// </summary>
	public void OnReset(){
		score = 0;
		_action = 1.0f;
	}
}
