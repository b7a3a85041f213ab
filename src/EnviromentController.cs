/*
 * Keeps the track endless by recycling a fixed set of environment pieces placed gap apart along z,
 * taken either from the scene object plus clones or from a preplaced array. Once the front piece
 * is more than gap + swapDistance behind the player, it moves gap beyond the last piece and goes
 * to the end of the list. resetGame lays the pieces out again and resets the car and the coin
 * spawner. The static paused property sets the time scale for everything.
 */
using UnityEngine;
using System.Collections.Generic;

public class EnviromentController : MonoBehaviour {

	//all instances are in array
	public bool useManualInstances = false;
	public GameObject[] preInstanced;



	//instances of the object to be cloned
	public int extraClones = 2;
	public float gap = 200.0f;

	public float swapDistance = 40.0f;
	public GameObject sourcePrefab;



	public GameObject envObject;
	public CarController playerCar;
	public CoinSpawner coinSpawner;

	private List<GameObject> objs;

	private Vector3 originalPosition;

	// Use this for initialization
	void Start () {

		// -1 keeps the screen from sleeping.
		Screen.sleepTimeout = -1;

		if (!useManualInstances){

			originalPosition = this.envObject.transform.position;

			objs = new List<GameObject>();
			objs.Add(this.envObject);
			
			for (int i = 0; i < extraClones; i++){
				GameObject nextEnv = null;

				if (sourcePrefab != null){
					nextEnv = Instantiate(sourcePrefab) as GameObject;
				}else{
					nextEnv = Instantiate(this.envObject) as GameObject;
				}

				Vector3 cp = envObject.transform.position;

				// Clone i goes gap × (i + 1) ahead; with gap 200 and two clones, the pieces sit at
				// +0, +200 and +400.
				cp.z += gap * (i + 1);
				nextEnv.transform.position = cp;

				objs.Add(nextEnv);
				
			}
		}else{

			if (envObject == null){
				envObject = preInstanced[0];
			}

			originalPosition = this.envObject.transform.position;

			// extraClones becomes the index of the last piece, which Update uses.
			this.extraClones = preInstanced.Length - 1;

			objs = new List<GameObject>(preInstanced);//its using the same elements

			int c = objs.Count;
			GameObject g = null;
			for (int i = 1; i < c; i++){

				g = objs[i];
				Vector3 cp = this.envObject.transform.position;
				cp.z += this.gap * i;
				g.transform.position = cp;

			}

		}
	}
		
	// Update is called once per frame
	void Update () {

		//check if any of them is too close
		if (objs[0].transform.position.z < playerCar.transform.position.z - swapDistance - gap){
			GameObject pg = objs[0];
			Vector3 np = pg.transform.position;
			// objs[extraClones] is the last piece, because the list holds extraClones + 1 items.
			np.z = objs[extraClones].transform.position.z + gap;
			pg.transform.position = np;
			objs.Remove(pg);
			objs.Add(pg);
		}

	}

	private void resetEnv(){
		// Lays out the pieces in their current list order, so after recycling, whichever piece is
		// first returns to the start.
		for (int i = 0; i < extraClones + 1; i++){
			Vector3 np = objs[i].transform.position;
			
			if (i == 0){
				//pos is the same
				np = originalPosition;
			}else{
				
				np = originalPosition;
				np.z += gap * i;
			}
			
			
			objs[i].transform.position = np;
		}
	}

	public void resetGame(){
		resetEnv();
		playerCar.reset();
		coinSpawner.reset();
		this.SendMessage("OnReset",SendMessageOptions.DontRequireReceiver);
	}

	private static bool _paused = false;

	public void pauseGame(){
		paused = true;

	}

	public void unpauseGame(){
		paused = false;

	}

	public static bool paused {
		get {
			return _paused;
		}
		set {
			_paused = value;
			if (_paused ){
				// A tiny positive time scale instead of zero; CarController treats anything below
				// 0.001 as paused.
				Time.timeScale = 0.00000001f;
			}else{
				Time.timeScale = 1.0f;
			}

		}
	}

}
