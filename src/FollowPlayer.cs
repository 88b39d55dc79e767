using UnityEngine;

public class FollowPlayer : MonoBehaviour
{
	public Vector3 offset;
	
	Transform player;
	
	void Awake ()
	{
		// A Player-tagged object must exist at Awake. Only position follows, not rotation.
		player = GameObject.FindGameObjectWithTag ("Player").transform;
	}
	
	// Update is called once per frame
	void Update ()
	{
		transform.position = player.position + offset;
	}
}
