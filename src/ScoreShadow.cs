/*
 * Shadow label that copies guiCopy's text every frame. It sits 0.005 lower and one unit lower on
 * z.
 */
using UnityEngine;

public class ScoreShadow : MonoBehaviour {

	public GameObject guiCopy;

	void Awake(){
		Vector3 temp = transform.position;
		temp = new Vector3(guiCopy.transform.position.x, guiCopy.transform.position.y - 0.005f, guiCopy.transform.position.z - 1);
		transform.position = temp;
	}

	void Update()
	{
		GetComponent<GUIText>().text = guiCopy.GetComponent<GUIText>().text;
	}
}
