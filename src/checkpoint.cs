using UnityEngine;

public class checkpoint : MonoBehaviour {

    void OnTriggerEnter(Collider other)
	{
		// Vehicle colliders may be children, so the tag and Laps are read from the root object.
		if(!other.transform.root.CompareTag("Player"))
			return;

		Laps currentLap = other.transform.root.GetComponent<Laps>();

		if(currentLap == null)
		{
			Debug.LogError("Find Laps == null");
			return;
		}

		// is this checkpoint, the current checkpoint we are looking for?
		if(transform == currentLap.checkpointA[currentLap.currentCheckpoint].transform)
		{
			// are we still running through the checkpoints on a lap?
			if(currentLap.currentCheckpoint + 1 < currentLap.checkpointA.Count)
			{
				// first checkpoint moves us to the next lap
				if(currentLap.currentCheckpoint == 0) currentLap.currentLap++;
				
				// setup for the next checkpoint
				currentLap.currentCheckpoint++;
			}
			else
			{
				// start checkpoints again
				currentLap.currentCheckpoint = 0;
			}
		}
	}

    //Gizmos
    private void OnDrawGizmosSelected()
    {
        // Draw in the checkpoint's local space so the cube at the origin follows its position,
        // rotation and scale.
        Gizmos.matrix = transform.localToWorldMatrix;
        Gizmos.color = new Color(1, 1, 0, 0.5f);
        Vector3 gizmoSize = GetComponent<BoxCollider>().size;
        Gizmos.DrawCube(Vector3.zero, gizmoSize);
    }
}
