using UnityEngine;

public class Bomb : MonoBehaviour
{
	public float bombRadius = 10f;
	public AudioClip boom;

	/// <summary>
	/// Hurts every enemy within bombRadius, then the bomb is gone.
	/// </summary>
	public void Explode()
	{
		foreach (Enemy enemy in FindObjectsOfType<Enemy>())
		{
			if (Vector3.Distance(enemy.transform.position, transform.position) <= bombRadius)
				enemy.Hurt();
		}

		AudioSource.PlayClipAtPoint(boom, transform.position);
		Destroy(gameObject);
	}
}
