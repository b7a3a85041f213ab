using UnityEngine;
using System.Collections.Generic;

public class ScoreSystem : MonoBehaviour {

	public static ScoreSystem INSTANCE;

	// The score server's address, set in the scene.
	public string url = string.Empty;

	public string span = "day";

	public ScoreEntry[] scores;

	public bool error = false;

	private WWW _www;

	private const string maxKey = "max_score";

	void Awake () {
		INSTANCE = this;
	}

	// Update is called once per frame
	void Update () {

		// A submit and a request both answer with the span's list, one "name<TAB>score<TAB>country"
		// line each, best first.
		if (_www != null && _www.isDone){
			error = !string.IsNullOrEmpty(_www.error);

			if (!error){
				readScores(_www.text);
			}

			_www = null;
		}
	}

	public bool isWorking {
		get {
			return _www != null;
		}
	}

	/// <summary>
	/// The best score, kept across runs: a lower value does not replace it.
	/// </summary>
	public int localMaxScore {
		get {
			return PlayerPrefs.GetInt(maxKey);
		}
		set {
			if (value > localMaxScore){
				PlayerPrefs.SetInt(maxKey, value);
			}
		}
	}

	public void submitScore(string playerName, int score){
		WWWForm form = new WWWForm();
		form.AddField("name", playerName);
		form.AddField("score", score);

		error = false;
		_www = new WWW(url + "?span=" + span, form);
	}

	public void requestScores(){
		error = false;
		_www = new WWW(url + "?span=" + span);
	}

	private void readScores(string text){
		List<ScoreEntry> list = new List<ScoreEntry>();

		foreach (string line in text.Split('\n')){
			string[] fields = line.Split('\t');

			if (fields.Length < 3){
				continue;
			}

			ScoreEntry entry = new ScoreEntry();
			entry.position = list.Count + 1;
			entry.name = fields[0];
			entry.score = int.Parse(fields[1]);
			entry.country = fields[2];
			entry.isYou = (entry.name == NameEdit.playerName);
			list.Add(entry);
		}

		scores = list.ToArray();
	}
}
