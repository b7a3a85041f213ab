using UnityEngine;

public class LanguageMenu : MonoBehaviour {

	public AudioSource selectSound;

	// Use this for initialization
	void Start () {

		myWidget = transform.GetComponent<UIWidget>();

	
	}
	
	// Update is called once per frame
	void Update () {

		if (_selected){
			//fade out all 

			myWidget.alpha = Mathf.Lerp(myWidget.alpha, 0.0f, 0.1f * Time.deltaTime * 60);

			if (myWidget.alpha < 0.05f){
				Application.LoadLevel("MainMenu");
			}

		}

	}
	private bool _selected = false;
	private UIWidget myWidget;

	public void onDoneSelecting(){
		if (!_selected){
			_selected = true;

			selectSound.Play();

		}
	}
}
