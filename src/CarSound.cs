/*
 * Plays a looping engine clip while the target car moves at or above stopFactor, and a single
 * stopping clip when it drops below. The _runnging flag makes start and stop act only on a change
 * of state, so clips are not restarted every frame.
 */
using UnityEngine;


[RequireComponent(typeof(AudioSource))]
public class CarSound : MonoBehaviour {
	
	public GameObject targetCar;
	private AudioSource _source;

	public float stopFactor = 12.0f;

	public AudioClip sndMainEngine;
	public AudioClip sndStopping;

	private bool _runnging = false;

	// Use this for initialization
	void Start () {
		// Without a target, the component watches its own object, which then needs a rigidbody.
		if (targetCar == null){
			targetCar = this.gameObject;
		}


		this._source = transform.GetComponent<AudioSource>();

		this._source.playOnAwake = false;

		this.start();
	}
	
	// Update is called once per frame
	void Update () {

		float currentSpeed = targetCar.rigidbody.velocity.magnitude;

		if (currentSpeed < stopFactor){
			this.stop();
		}else{
			this.start();
		}

	}

	public void start(){

		if (!_runnging){
			this._source.Stop();

			this._source.clip = this.sndMainEngine;
			this._source.loop = true;
			
			this._source.Play();

			_runnging = true;
		}
	}

	public void stop(){
		if (_runnging){
			this._source.Stop();

			this._source.clip = this.sndStopping;
			this._source.loop = false;

			this._source.Play();
			_runnging = false;
		}
	}

}
