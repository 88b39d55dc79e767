using UnityEngine;
using System.Collections.Generic;

public class Laps : MonoBehaviour {
	
	public List <Transform> checkpointA;
	
	public int currentCheckpoint;
	public int currentLap;
	
	bool onFinishLine;
	int lap;
	
	// Use this for initialization
	void Start () {
		currentCheckpoint = 0;
		currentLap = 0;
		// The lap count is read once at start.
		lap = Singleton<CheckPointData>.Instance.lap;
		onFinishLine = false;
	}
	
	// Update is called once per frame
	void Update () {
		// Re-reads the checkpoint list from CheckPointData every frame.
		checkpointA = Singleton<CheckPointData>.Instance.checkPointArray;
		
	}
}
