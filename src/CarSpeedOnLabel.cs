using UnityEngine;

public class CarSpeedOnLabel : MonoBehaviour {
	public CarController targetCar;
	public UILabel targetLabel;

	// Use this for initialization
	void Start () {
		if (targetLabel == null){
			targetLabel = transform.GetComponent<UILabel>();
		}

	}
	
	// Update is called once per frame
	void Update () {
		if (targetCar != null && targetLabel != null){
			// Shows the raw velocity magnitude in units per second, unformatted.
			targetLabel.text = targetCar.speed.ToString();
		}
	}
}
