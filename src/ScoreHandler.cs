using UnityEngine;

public class ScoreHandler : MonoBehaviour {

	public int score = 0;

	// Every score added is multiplied by this; each traffic hit lowers it, never below 0.
	private float _multiplier = 1.0f;

	public void addScore(int points){
		score += Mathf.RoundToInt(points * _multiplier);
	}

	public void addAction(float delta){
		_multiplier = Mathf.Max(0, _multiplier + delta);
	}

	/// <summary>
	/// Sent by CarController.reset: a new run starts with no score and a multiplier of 1.
	/// </summary>
	public void OnReset(){
		score = 0;
		_multiplier = 1.0f;
	}
}
