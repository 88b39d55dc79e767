using UnityEngine;

public class Enemy : MonoBehaviour
{
	public int HP = 2;
	public int scoreValue = 100;

	/// <summary>
	/// Each hit costs one HP; at none left the enemy dies and its points go to the Score.
	/// </summary>
	public void Hurt()
	{
		HP--;
		if (HP > 0)
			return;

		Score score = FindObjectOfType<Score>();
		if (score != null)
			score.score += scoreValue;
		Destroy(gameObject);
	}
}
