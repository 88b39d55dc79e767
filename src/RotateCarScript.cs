using UnityEngine;

public class RotateCarScript : MonoBehaviour {
	
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		// One degree per frame, so spin speed follows frame rate.
		transform.localEulerAngles += Vector3.up;
	}
}
