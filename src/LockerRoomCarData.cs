/*
 * Builds a lookup from car id to sprite once in Start, using each sprite's name as the id.
 */
using UnityEngine;
using System.Collections.Generic;

public class LockerRoomCarData : Singleton<LockerRoomCarData> {

	public List<Sprite> carSprList = new List<Sprite>();
	private Dictionary<string , Sprite> idToSprDic = new Dictionary<string, Sprite>();


	// Use this for initialization
	void Start () {
		foreach(Sprite spr in carSprList)
		{
			// Two sprites with the same name make Add throw.
			idToSprDic.Add(spr.name , spr);
		}
	}

	public Sprite GetSpriteById(string _id)
	{
		// An id with no matching sprite throws KeyNotFoundException.
		return idToSprDic[_id];
	}
}
