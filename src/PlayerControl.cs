/*
 * Moves the player sideways with the arrow keys at moveSpeed units per second and flips its x
 * scale when the direction changes; Taunt waits tauntDelay seconds, then plays the taunt clip.
 */
using UnityEngine;
using System.Collections;

public class PlayerControl : MonoBehaviour
{
	[HideInInspector]
	public bool facingRight = true;
	public float moveSpeed = 5f;
	public AudioClip taunt;
	public float tauntDelay = 1f;

	/// <summary>
	/// The arrow keys move the player sideways; turning round mirrors it on x.
	/// </summary>
	void Update()
	{
		// Holding both arrows gives h = 0, so the player neither moves nor turns.
		float h = (Input.GetKey(KeyCode.RightArrow) ? 1f : 0f) - (Input.GetKey(KeyCode.LeftArrow) ? 1f : 0f);
		transform.position += Vector3.right * h * moveSpeed * Time.deltaTime;

		if ((h > 0 && !facingRight) || (h < 0 && facingRight))
		{
			facingRight = !facingRight;
			Vector3 scale = transform.localScale;
			scale.x *= -1;
			transform.localScale = scale;
		}
	}

	public IEnumerator Taunt()
	{
		yield return new WaitForSeconds(tauntDelay);
		AudioSource.PlayClipAtPoint(taunt, transform.position);
	}
}
