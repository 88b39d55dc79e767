/*
 * Every spawnTime seconds, after an initial spawnDelay, this creates a random prefab from enemies
 * at this object's position and rotation and replays every child particle system.
 */
using UnityEngine;

public class Spawner : MonoBehaviour
{
	public GameObject[] enemies;
	public float spawnTime = 5f;
	public float spawnDelay = 3f;

	void Start ()
	{
		InvokeRepeating ("Spawn", spawnDelay, spawnTime);
	}

	void Spawn ()
	{
		// The integer Range excludes its upper bound, so the index stays in range; enemies must
		// not be empty.
		int enemyIndex = Random.Range (0, enemies.Length);
		Instantiate (enemies [enemyIndex], transform.position, transform.rotation);

		foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>()) {
			ps.Play ();
		}

	}
}
