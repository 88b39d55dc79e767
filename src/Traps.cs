/*
 * A dropped race trap is armed when any collider leaves its trigger. After that, the next
 * Player-tagged car entering it while the game is running is hit. The hit calls the car's HitTrap
 * with the trap type and spawns a glue or ice effect for those types. The trap then disarms and
 * destroys itself after 0.1 s. Obstruct traps switch to a solid collider once armed.
 */
using UnityEngine;

public class Traps : MonoBehaviour {
	public float effectTime;
	public TypeItem typeItem;

	[Space(10)]
	[Header("Particle Fx")]
	public GameObject cfxGlue;
	public GameObject cfxIce;

	public bool onSetTraps = false;
	[HideInInspector]public float slowSpeed = 5f;

	void OnTriggerExit(Collider other){
		StartTrap();

	}

	void OnTriggerEnter(Collider other){
		if (onSetTraps){
			// The tag is checked on the root object, so a hit on any child collider of the car
			// counts.
			if (!other.transform.root.CompareTag("Player") || Singleton<HostGamePlayController>.Instance.isEndGame){
				return;
			}
			CarScript carScript = other.transform.root.gameObject.GetComponent<CarScript>();

			if(carScript == null){
				Debug.Log("Null");
			}
			switch(typeItem){
			case TypeItem.Glue:
				carScript.HitTrap(typeItem,this);
				Object.Instantiate(cfxGlue, this.transform.position, Quaternion.identity);
				break;
			case TypeItem.Iec:
				carScript.HitTrap(typeItem,this);
				Object.Instantiate(cfxIce, this.transform.position, Quaternion.identity);
				break;
			case TypeItem.Electric:
				carScript.HitTrap(typeItem, this);
				break;
			case TypeItem.Obstruct:
				carScript.HitTrap(typeItem, this);
				break;
			case TypeItem.Barrier:
				carScript.HitTrap(typeItem, this);
				break;
			}
			// Disarming first means further entries during the 0.1 s before destruction do
			// nothing.
			onSetTraps = false;
			Object.Destroy(this.gameObject, 0.1f);
		}
	}

	void StartTrap(){
		onSetTraps = true; 
		if(typeItem == TypeItem.Obstruct){
			this.GetComponent<Collider>().isTrigger = false;
		}
	}

}
