using UnityEngine;

public class Pauser : MonoBehaviour
{
	private bool paused = false;
	
	// Update is called once per frame
	void Update () 
	{
		// Time.timeScale is rewritten every frame, overriding values set elsewhere.
		if (Input.GetKeyUp(KeyCode.P))
		{
			paused = !paused;
		}
		
		if (paused)
		{
			Time.timeScale = 0;
		}
		
		else
		{
			Time.timeScale = 1;
		}
	}
}
