/*
 * Maps four toggles to the spans "day", "week", "month" and "all". When a toggle turns on with a
 * span that differs from the current one, it sets the span on the score system and asks the score
 * view to fetch again.
 */
using UnityEngine;

public class GUI_SpanSel : MonoBehaviour {

	public UIToggle span_day;
	public UIToggle span_week;
	public UIToggle span_month;
	public UIToggle span_all;

	public GUI_ScoreView scoreView;

	// Use this for initialization
	void Start () {
		span_day.value = true;
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void onValueChange(){
		
		UIToggle curt = UIToggle.current;
		
		// Only a toggle turning on is handled, and an unchanged span makes no request.
		if (curt.value && ScoreSystem.INSTANCE != null){
			
			string span = string.Empty; 
			if (curt == span_day){
				span = "day";
			}else if (curt == span_week){
				span = "week";
			}else if (curt == span_month){
				span = "month";
			}else if (curt == span_all){
				span = "all";
			}
			
			Debug.Log(span);
			
			if (!string.IsNullOrEmpty(span) && span != ScoreSystem.INSTANCE.span){
				ScoreSystem.INSTANCE.span = span;
				
				Debug.Log("requesting ... ");
				
				scoreView.getScores();
				
				
			}//if
			
		}//if
	}


}
