using UnityEngine;

public class MainMenu : MonoBehaviour {

	// Use this for initialization
	void Start () {

		fadedWidget.alpha = 0.0f;
	}

	public UIWidget fadedWidget;

	public float fadeSpeed = 0.035f;
	private bool _touched = false;

	public float initWaitTime = 1.0f;

	public AudioSource bgm;

	public AudioSource clickSound;
	
	// Update is called once per frame
	public bool _stop = false;
	void Update () {
		if (_stop) return;
		// Input is ignored during initWaitTime, so an early tap does not skip the fade-in.
		if (initWaitTime > 0){
			initWaitTime -= Time.deltaTime;
			return;
		}

		//fade out or fade in
		if (Input.GetMouseButtonUp(0) || Input.anyKeyDown){
			if (!_touched){
				clickSound.Play();
			}

			 _touched = true;
		}
		
		if(_touched){
			//fade out
			fadedWidget.alpha = Mathf.Lerp(fadedWidget.alpha, 0, fadeSpeed * Time.deltaTime * 60);
			if (fadedWidget.alpha < 0.03f){
				//load next level
				bgm.Stop();
				_stop = true;
				Application.LoadLevel("GameScene");
				
			}
			
		}else{
			if (fadedWidget.alpha < 1.0f){
				//fade in
				fadedWidget.alpha = Mathf.Lerp(fadedWidget.alpha, 1.0f, fadeSpeed * Time.deltaTime * 60);
				
				// Snapping to 1 ends the Lerp's slow approach to full alpha.
				if (fadedWidget.alpha > 0.98f){
					fadedWidget.alpha = 1.0f;
				}
			}
		}

		// The music volume follows the fade.
		bgm.volume = fadedWidget.alpha;
		
	}
}
