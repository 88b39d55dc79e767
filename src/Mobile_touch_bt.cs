using UnityEngine;

public class Mobile_touch_bt : MonoBehaviour {

	/// <summary>
	/// Stays true until testtouchUp runs; a lost touch-up leaves it held.
	/// </summary>
	public bool isDown;
	
	public void testtouchDown(){
		isDown = true;
	}
	
	public void testtouchUp(){
		isDown = false;
	}
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
