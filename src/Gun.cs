/*
 * On each Fire1 press, plays the shoot animation and the gun's sound, then launches a rocket
 * sideways at speed in the direction the root player faces.
 */
using UnityEngine;

public class Gun : MonoBehaviour
{
	public Rigidbody2D rocket;
	public float speed = 20f;
	
	private PlayerControl playerCtrl;
	private Animator anim;
	
	void Awake ()
	{
		anim = transform.root.gameObject.GetComponent<Animator> ();
		playerCtrl = transform.root.GetComponent<PlayerControl> ();
	}
	
	void Update ()
	{
		if (Input.GetButtonDown ("Fire1")) {
			anim.SetTrigger ("Shoot");
			GetComponent<AudioSource> ().Play ();
			// Facing left rotates the rocket 180 degrees and negates its velocity, so it both
			// points and flies left.
			if (playerCtrl.facingRight) {
				Rigidbody2D bulletInstance = Instantiate (rocket, transform.position, Quaternion.Euler (new Vector3 (0, 0, 0))) as Rigidbody2D;
				bulletInstance.velocity = new Vector2 (speed, 0);
			} else {
				Rigidbody2D bulletInstance = Instantiate (rocket, transform.position, Quaternion.Euler (new Vector3 (0, 0, 180f))) as Rigidbody2D;
				bulletInstance.velocity = new Vector2 (-speed, 0);
			}
			
		}
	}
}
