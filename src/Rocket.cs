/*
 * Projectile destroyed after two seconds. It hurts enemies, sets off bomb pickups and explodes on
 * anything else except the player.
 */
using UnityEngine;

public class Rocket : MonoBehaviour 
{
	
	public GameObject explosion;
	
	void Start () 
	{
		Destroy(gameObject, 2);
	}
	void OnExplode ()
	{
		// Create a quaternion with a random rotation in the z-axis.
		Quaternion randomRotation = Quaternion.Euler(0f, 0f, Random.Range(0f, 360f));
		Instantiate(explosion, transform.position, randomRotation);	
	}
	void OnTriggerEnter2D (Collider2D col) 
	{
		if (col.tag == "Enemy")
		{
			col.gameObject.GetComponent<Enemy>().Hurt();
			OnExplode();
			Destroy(gameObject);
		}
		else if (col.tag == "BombPickup")
		{
			
			// Sets off the bomb and removes its whole root object; the rocket spawns no explosion
			// of its own here.
			col.gameObject.GetComponent<Bomb>().Explode();
			Destroy(col.transform.root.gameObject);
			Destroy(this.gameObject);
		}
		else if(col.gameObject.tag != "Player")
		{
			OnExplode();
			Destroy(gameObject);		
		}
	}
}
