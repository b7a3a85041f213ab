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
		
		// The lookup uses the code as given, but the sprite name is set in lower case, so a match
		// depends on how the atlas names are cased.
		if (sprFlag.atlas.GetListOfSprites().Contains(countryCode)){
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
