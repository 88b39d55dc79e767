/*
 * At start, each listed renderer gets the car ad texture from ClientParseController, and any
 * renderer whose texture comes back null is hidden.
 */
using UnityEngine;
using System.Collections.Generic;

public class CarAdsScript : MonoBehaviour
{
	public List<MeshRenderer> meshRenList = new List<MeshRenderer> ();

	// Use this for initialization
	void Start ()
	{
		foreach (var item in meshRenList) {
			item.material.mainTexture = ClientParseController.Instance.GetCarAds ();
			if (item.material.mainTexture != null) {
				item.gameObject.SetActive (true);
			} else {
				item.gameObject.SetActive (false);
			}
		}
	}
	
}
