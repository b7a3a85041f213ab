using UnityEngine;

public class CameraZRotation : MonoBehaviour {

	public Transform target;
	public float smooth = 0.1f;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void LateUpdate () {

		// Copies only the target's roll (z) onto this transform, keeping its own pitch and yaw;
		// LateUpdate runs after the target has moved.
		Vector3 fixZ = transform.eulerAngles;
		fixZ.z = target.transform.eulerAngles.z;
		transform.eulerAngles = fixZ;

	}
}
