/*
 * Singleton holding race checkpoints, the lap count and finish-line objects; SetFinishLine appends
 * an object and returns the new list count.
 */
using UnityEngine;
using System.Collections.Generic;

public class CheckPointData : Singleton<CheckPointData>
{
	public List<Transform> checkPointArray;
	public int lap;
	public List<GameObject> setFinishLine;
	
	public int SetFinishLine(GameObject _obj)
	{
		setFinishLine.Add(_obj);
		return setFinishLine.Count;
	}
}
