/*
 * Edits the player name stored in PlayerPrefs under "player_name", which defaults to "Player".
 * Start fills the label and input with the saved name, and Return in the selected input submits
 * it. OnSubmit saves the name and sends the current score under it; OnChange saves each edit as it
 * is made.
 */
using UnityEngine;

public class NameEdit : MonoBehaviour {

	// Use this for initialization
	void Start () {
		nameLabel.text = playerName;
		_inp = transform.GetComponent<UIInput>();

		_inp.value = nameLabel.text;
	}	
	// Update is called once per frame

	private UIInput _inp;

	void Update () {


		if (_inp.isSelected){
			if (Input.GetKeyDown(KeyCode.Return)){
				Debug.Log("should");
				_inp.Submit();
				_inp.isSelected = false;
			}
		}

	
	}

	public ScoreHandler scoreHandler;

	private const string pKey = "player_name";

	private const string defaultName = "Player";

	public static string playerName {
		get {
			// The first read writes the default, so the key exists after any access.
			if (!PlayerPrefs.HasKey(pKey)){
				PlayerPrefs.SetString(pKey, defaultName);
				return defaultName;
			}else{
				return PlayerPrefs.GetString(pKey);
			}
		}
		set {
			PlayerPrefs.SetString(pKey,value);
		}
	}

	public UILabel nameLabel;//text is the value
	public void OnSubmit(){
		playerName = nameLabel.text;
		_inp.value = nameLabel.text;

		ScoreSystem.INSTANCE.submitScore(playerName, scoreHandler.score);
	}//submit

	public void OnChange(){
		playerName = nameLabel.text;
	}

	public void StartEditting(){
		UIInput i = transform.GetComponent<UIInput>();
		if (i != null){
			// Sends OnSelect(true) so that the input starts editing as if it had been clicked.
			i.SendMessage("OnSelect",true);
		}
	}

}//class
