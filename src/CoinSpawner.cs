/*
 * Every frequency seconds, starting after five, places amount coins ahead of the player along a
 * sine curve across the track. Spawning is skipped while the car is losing; reset removes coins
 * tagged "coins" and restarts the five-second wait.
 */
using UnityEngine;

public class CoinSpawner : MonoBehaviour {

	public GameObject cointPrefab;


	public CarController playerCar;

	public float seperation = 1.0f;
	public float verticalSep = 10.0f;

	public int amount = 20;

	public float rotateIncrease = 20.0f;

	public float fieldWidth = 6.0f;

	public float frequency = 20;
	private float _nextTimer;

	// Use this for initialization
	void Start () {

		_nextTimer = 5.0f;
	}
	
	// Update is called once per frame
	void Update () {

		_nextTimer -= Time.deltaTime;

		if (_nextTimer <0 && !playerCar.losing){
			// Adding instead of assigning keeps any overshoot, so the average interval stays at
			// frequency.
			_nextTimer += frequency;

			spawnSine(amount);
		}


	}

	public void spawnSine(int amount){

		Vector3 beginPos = transform.position;
		beginPos.z += playerCar.transform.position.z;

		float deg = 0.0f;

		Vector3 coinRotation = Vector3.zero;

		for (int i = 0; i < amount; i++){

			beginPos.z += seperation;

			// x follows the sine of an angle that rises by verticalSep per coin; with 10 degrees
			// and a width of 6, the fourth coin sits at sin 30° × 6 = 3.
			beginPos.x = Mathf.Sin(deg * Mathf.Deg2Rad) * fieldWidth;

			GameObject newCoin = Instantiate(cointPrefab, beginPos, Quaternion.Euler(coinRotation)) as GameObject;

			Coin c = newCoin.transform.GetComponent<Coin>();
			c.playerCar = playerCar;

			deg += verticalSep;

			coinRotation.y += rotateIncrease;

			// Keeps the yaw within 0..360.
			while (coinRotation.y > 360){
				coinRotation.y -= 360;
			}

		}

	}

	public void reset(){
		_nextTimer = 5.0f;
		GameObject[] coins = GameObject.FindGameObjectsWithTag("coins");

		if (coins.Length > 0){
			foreach(GameObject g in coins){
				Destroy(g);
			}
		}
	}

}
