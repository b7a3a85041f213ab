using UnityEngine;

public class LoadingAnim : MonoBehaviour {
	public UISprite loading_in;
	public UISprite loading_out;

	public float speed = 4.0f;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {

		// Dividing by timeScale keeps the spinner turning while the game is paused at a tiny
		// timeScale.
		float delta = speed * Time.deltaTime * 60/ Time.timeScale;

		loading_in.transform.Rotate(Vector3.forward, delta);

		loading_out.transform.Rotate(Vector3.forward, -delta);

	}
}
