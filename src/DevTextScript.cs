using UnityEngine;
using UnityEngine.UI;

public class DevTextScript : MonoBehaviour {

	public Text devText;
	// Use this for initialization
	void Start () {
		// Falls back to a Text on the same object; it is cleared on start.
		if (devText == null) {
			devText = GetComponent<Text>();
		}

		devText.text = string.Empty;
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
