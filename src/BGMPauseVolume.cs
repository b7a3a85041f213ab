using UnityEngine;

public class BGMPauseVolume : MonoBehaviour {

	private AudioSource audio;
	public float normalVolume = 1.0f;
	public float pauseVolume = 0.5f;

	// Use this for initialization
	void Start () {
		audio = transform.GetComponent<AudioSource>();
	}
	
	// Update is called once per frame
	void Update () {

		// Pausing drives Time.timeScale rather than the volume, so this polls the static flag
		// every frame to duck the music.
		if (EnviromentController.paused){
			audio.volume = pauseVolume;
		}else{
			audio.volume = normalVolume;
		}
	}
}
