/*
 * When something whose root is tagged Player hits the rock, the rock is destroyed and an effect
 * spawns.
 */
using UnityEngine;

public class RockTrap : MonoBehaviour 
{
	public GameObject effectRock;
	void OnCollisionEnter(Collision collision) 
	{
		if (collision.transform.root.CompareTag("Player"))
		{
			Instantiate(effectRock, transform.position, Quaternion.identity);
			Destroy(gameObject);
		}
	}

}
