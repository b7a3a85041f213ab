using UnityEngine;

public class ButtonTouchInpDisabler : MonoBehaviour {

	public CarController playerCar;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// NGUI press and release handlers that only log.
	/// </summary>
	void OnPress(){
		Debug.Log("on press!");
	}

	void OnRelease(){
		Debug.Log("on release");
	}

	void OnMouseOut(){
		Debug.Log("on mouse out");
	}
}
