/*
 * A spinning pickup that hands a random item type to a player car touching it, then hides and
 * comes back after timeSpawn seconds with a new random type. A timeSpawn left at 0 becomes 30.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ItemBox : BaseItem{

	[Header("Particle Fx")]
	public GameObject cfxHit;

	public TypeItem typeItem;
	public float timeSpawn;
	public float rotateSpeed;

	Transform light;
	Collider col;

	// Use this for initialization
	protected override void Start () {
		base.Start();
		light = transform.FindChild ("Point light");
		if(timeSpawn == 0)
			timeSpawn = 30;
		RandomItem();
	}

	protected override void Awake()
	{
		base.Awake ();

		col = GetComponent<Collider> ();
	}
	
	// Update is called once per frame
	protected override void Update () {
		base.Update ();
		transform.Rotate(Vector3.up * Time.deltaTime * rotateSpeed);
	}	

	void OnTriggerEnter (Collider other) {
		// No pickups are handed out once the game has ended.
		if (Singleton<HostGamePlayController>.Instance.isEndGame) {
			return;
		}
		// The tag and CarScript are read from the root object, so a collider on any child of a car
		// counts.
		if (!other.transform.root.CompareTag ("Player")) {
			return;
		}
		CarScript c = other.transform.root.gameObject.GetComponent<CarScript>();
		if(c == null)
		{
			Debug.LogError(other.transform.root.gameObject.name + "Null");
			return;
		}
		c.GetItem(typeItem);
		Hidden ();
		Instantiate (cfxHit, transform.position, Quaternion.identity);
		// Hidden disabled the collider, so no second pickup happens until Reborn re-enables it.
		StartCoroutine (Reborn(timeSpawn));
		
	}	
	
	IEnumerator Reborn (float _time) {
		yield return new WaitForSeconds (_time);
		RandomItem ();
		ShowTreasures ();
		col.enabled = true;
	}
	
	void Hidden () {
		transform.localScale = Vector3.zero;
		light.gameObject.SetActive (false);
		col.enabled = false;
	}
	
	void ShowTreasures () {
		transform.localScale = Vector3.one;
		light.gameObject.SetActive (true);
	}	
	
	void RandomItem () {
		// Random.Range with integers excludes its upper bound, so i is 1 to 5.
		int i = Random.Range (1, 6);
		if (i == 6)i=5;
		typeItem = (TypeItem)i;
	}
}
