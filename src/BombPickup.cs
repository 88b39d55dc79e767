using UnityEngine;

public class BombPickup : MonoBehaviour
{
	public AudioClip pickupClip;
	
	private Animator anim;
	private bool landed = false;
	
	void Awake()
	{
		anim=transform.root.GetComponent<Animator>();
	}
	
	/// <summary>
	/// Player contact adds one bomb and removes the whole pickup; the first ground contact plays
	/// the landing animation and switches it to physics.
	/// </summary>
	void OnTriggerEnter2D(Collider2D other)
	{
		if(other.tag == "Player")
		{	
			// Play the upgrade pickup sound
			AudioSource.PlayClipAtPoint(pickupClip, transform.position);
			
			// Increase the number of bombs the player has.
			other.GetComponent<LayBombs>().bombCount++;
			
			// Remove the gameobject.
			Destroy(transform.root.gameObject);
		}
		//else if bounced off the ground
		else if(other.tag == "ground" && !landed)
		{
			//land
			anim.SetTrigger("Land");
			
			//detach from the parent
			transform.parent = null;
			
			//give this object a rigidbody
			gameObject.AddComponent<Rigidbody2D>();
			
			//make sure we only land once
			landed = true;
			
		}
	}
}
