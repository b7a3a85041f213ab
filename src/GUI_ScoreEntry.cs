using UnityEngine;

public class GUI_ScoreEntry : MonoBehaviour {
	public UISprite uiSprite;
	public UILabel lblName;
	public UILabel lblScore;

	public UISprite sprFlag;

	public UILabel lblPosition;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void setFlag(string countryCode){
		
		// The atlas names its flags in lower case, so the code is looked up and set in lower case.
		if (sprFlag.atlas.GetListOfSprites().Contains(countryCode.ToLower())){
			sprFlag.spriteName = countryCode.ToLower();
		}else{
			sprFlag.spriteName = "unknown";
		}
		
	}

	public void setData(ScoreEntry entry){
		lblName.text = entry.name;

		lblPosition.text = entry.position.ToString()+".";

		if (entry.isYou){
			lblName.color = Color.green;
		}else{
			lblName.color = Color.white;
		}
		lblScore.text = entry.score.ToString();

		if (!string.IsNullOrEmpty(entry.country)){

			setFlag(entry.country);

		}else{

			sprFlag.spriteName = "unknown";
		}
		

	}

	
}
