using UnityEngine;

public class Score : MonoBehaviour
{

	public int score;
	private PlayerControl playerControl;
	private int previousScore;
	// Use this for initialization
	void Awake () {
		// An object tagged Player must exist at Awake.
		playerControl = GameObject.FindGameObjectWithTag("Player")
			.GetComponent<PlayerControl>();
	}
	
	// Update is called once per frame
	void Update () {
		GetComponent<GUIText>().text = "Score: " + score;
		
		// The taunt starts once for every frame in which the score changed.
		if (previousScore != score)
		{
			playerControl.StartCoroutine(playerControl.Taunt());
		}
		
		previousScore = score;
	}
}
