/*
 * A spinning coin that plays its clip and destroys itself when the player touches it. It also
 * destroys itself once it falls killDistance behind the player car.
 */
using UnityEngine;

public class Coin : MonoBehaviour {

	[System.NonSerialized]
	public CarController playerCar;

	public float rotationSpeed = 10.0f;
	public float killDistance = 20.0f;

	public AudioClip sfx;

	// Use this for initialization
	void Start () {
	
		// A coin that was not given a playerCar is destroyed at once, because Update reads that
		// car.
		if (playerCar == null){
			Destroy(this.gameObject);
		}

	}
	
	// Update is called once per frame
	void Update () {

		transform.Rotate(Vector3.up, rotationSpeed* Time.deltaTime * 60);

		if (transform.position.z < playerCar.transform.position.z - killDistance){
			Destroy(this.gameObject);
		}

	}

	bool _used = false;

	protected void OnTriggerEnter(Collider other){
		if (other.tag == "player"){

			AudioSource.PlayClipAtPoint(sfx, transform.position);
		
			Destroy(this.gameObject);
		}
	}
}
