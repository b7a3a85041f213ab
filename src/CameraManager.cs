/*
 * Cycles through a set of cameras so that one is shown at a time. Pressing C or the Menu key moves
 * to the next camera and wraps from the last back to the first.
 */
using UnityEngine;

public class CameraManager : MonoBehaviour {

	public Camera[] cameras;
	private int current = 0;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {

		if (Input.GetKeyDown(KeyCode.C) || Input.GetKeyDown(KeyCode.Menu)){
			switchCam();
		}
	}

	public void switchCam(){

		int len = cameras.Length;

		// With zero or one camera nothing is toggled, and the current index stays at zero.
		if (len > 1) {
			cameras[current].gameObject.SetActive(false);
			current++;

			if (current >= len){
				current = 0;
			}

			cameras[current].gameObject.SetActive(true);
		}

	}

	public int currentCamera {
		get {
			return current;
		}

	}

}
