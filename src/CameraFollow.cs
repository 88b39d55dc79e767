using UnityEngine;

public class CameraFollow : MonoBehaviour
{
	public float smooth = 5f;

	private Transform player;

	void Awake()
	{
		player = GameObject.FindGameObjectWithTag("Player").transform;
	}

	/// <summary>
	/// Eases towards the player on x and y; the camera keeps its own z.
	/// </summary>
	void LateUpdate()
	{
		Vector3 target = new Vector3(player.position.x, player.position.y, transform.position.z);
		transform.position = Vector3.Lerp(transform.position, target, smooth * Time.deltaTime);
	}
}
