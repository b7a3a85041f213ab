/*
 * Shows leaderboard rows in a scroll view. Enabling the view pauses the game and starts a request.
 * Update polls the score system's isWorking flag, and when it clears, hides the spinner and either
 * builds one row per entry or shows the network error label. _waitingForScores prevents a second
 * request while one is pending, and each fetch clears the rows first.
 */
using UnityEngine;

public class GUI_ScoreView : MonoBehaviour {

	public UIWidget loadingAnim;

	public GameObject pfScoreItem;
	public UIScrollView scrollView;

	public ScoreSystem scoreSystem;

	public UIWidget container;

	public UILabel networkErrorLabel;

	// Use this for initialization
	void Start () {

		if (scoreSystem == null){
			scoreSystem = ScoreSystem.INSTANCE;
		}
		clearItems();

		// OnEnable runs first and may have started a request; the spinner stays while it waits.
		loadingAnim.gameObject.SetActive(_waitingForScores);
	
		networkErrorShow = false;
	}
	
	void OnEnable(){
		// OnEnable runs before Start, so the score system is looked up here too.
		if (scoreSystem == null){
			scoreSystem = ScoreSystem.INSTANCE;
		}
		getScores();
		EnviromentController.paused = true;
	
	}

	private bool networkErrorShow {
		get {
			return networkErrorLabel.gameObject.activeSelf;
		}
		set {
			networkErrorLabel.gameObject.SetActive(value);
		}
	}

	// Update is called once per frame
	void Update () {

		// Acts once per request: the flag is cleared as soon as the score system stops working.
		if (_waitingForScores && !scoreSystem.isWorking){
	
			loadingAnim.gameObject.SetActive(false);
			_waitingForScores = false;

			if (!scoreSystem.error){
				populateScores();
			}else{
				Debug.Log("yes no network!");
				networkErrorShow = true;
			}

		}

	}


	public float sepration = 2.0f;



	public void getScores(){
		clearItems();
		networkErrorShow = false;

		// While already waiting, a call only clears the rows; if a request is already running, it
		// waits for that one instead of starting another.
		if (!_waitingForScores && scoreSystem != null){
			_waitingForScores = true;

			loadingAnim.gameObject.SetActive(true);

			if (scoreSystem.isWorking){
				Debug.Log("already requesting!");
			}else{
				scoreSystem.requestScores();
			}

		}

	}

	private bool _waitingForScores = false;

	private void populateScores(){

		ScoreEntry[] scores = scoreSystem.scores;

		if (scores != null && scores.Length > 0){


			int c = scores.Length;

			for (int i = 0; i < c; i++){
				GameObject newItem = NGUITools.AddChild(scrollView.gameObject, pfScoreItem);

				GUI_ScoreEntry ge = newItem.transform.GetComponent<GUI_ScoreEntry>();

				ge.setData(scores[i]);

				
				ge.transform.parent = scrollView.transform;
				

				Vector3 np = ge.transform.position;
				np.x = 0;
				// Rows stack downward by their sprite height plus sepration; with a height of 40
				// and sepration 2, the third row sits at y = -84.
				np.y = (ge.uiSprite.localSize.y + sepration) * i * -1.0f;
				np.z = 0;

				ge.transform.localPosition = np;


				// Anchoring both sides to the scroll view stretches each row to its width.
				ge.uiSprite.rightAnchor.target = scrollView.transform;
				ge.uiSprite.leftAnchor.target = scrollView.transform;


				// Lets a drag that starts on a row scroll the list.
				ge.GetComponent<UIDragScrollView>().scrollView = scrollView;
			}
		}//if
		
		scrollView.ResetPosition();
		scrollView.UpdatePosition();
		scrollView.UpdateScrollbars(true);

	}

	public void clearItems(){
		

		

		// Destroy takes effect at the end of the frame, so childCount and the indices stay valid
		// throughout the loop.
		int c = scrollView.transform.childCount;

		for (int i = 0; i < c; i++){
			Destroy(scrollView.transform.GetChild(i).gameObject);
		}


		
	}
}
