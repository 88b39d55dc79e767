using UnityEngine;

public class LayBombs : MonoBehaviour
{
	public int bombCount = 0;
	public Bomb bomb;
	public float fuseTime = 1.5f;

	/// <summary>
	/// B lays a bomb where the player stands while any are left; it explodes after fuseTime.
	/// </summary>
	void Update()
	{
		if (Input.GetKeyDown(KeyCode.B) && bombCount > 0)
		{
			bombCount--;
			Bomb laid = Instantiate(bomb, transform.position, transform.rotation) as Bomb;
			laid.Invoke("Explode", fuseTime);
		}
	}
}
