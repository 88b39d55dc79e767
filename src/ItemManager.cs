/*
 * A singleton exposing a public list of item prefab GameObjects.
 */
using UnityEngine;
using System.Collections.Generic;
using Parse;

public class ItemManager : Singleton<ItemManager> {
	
	public List <GameObject> itemPrf;

}
