/*
 * Destroys its particle object once the particle system and all its children have stopped,
 * checking every lengthTimeEffect seconds.
 */
using UnityEngine;
using System.Collections;

public class DestroyEffect : MonoBehaviour {
	public float lengthTimeEffect;
	
	void Start () {
		// An unset interval of zero becomes one second.
		if (lengthTimeEffect == 0) {
			lengthTimeEffect = 1;
		}
	}

	void OnEnable(){
		StartCoroutine("CheckIfAlive");
	}
	
	IEnumerator CheckIfAlive(){
		while(true){
			yield return new WaitForSeconds (lengthTimeEffect);
			
			if(!GetComponent<ParticleSystem> ().IsAlive (true)){
				Destroy(gameObject);
				break;
			}
		}
	}
}
