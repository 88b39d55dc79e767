/*
 * Sends a client's data to the locker slot at the given index.
 */
using UnityEngine;
using System.Collections.Generic;

public class LockerRoomController : Singleton<LockerRoomController>
{
	public List<LockerInfoScript> lockerInfoList = new List<LockerInfoScript>();


	public void SetLockerInfo(ClientData _clientData , int _index)
	{
		Debug.Log ("SetLockerInfo index: "+ _index);
		// An index outside the list throws ArgumentOutOfRangeException.
		lockerInfoList[_index] .SetInfo(_clientData );
	}

}
