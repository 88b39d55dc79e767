using UnityEngine;
using System.Collections;
using NorriLix;
using System.Collections.Generic;

/// <summary>
/// Keeps a per-car score. Items and crashes count only before the game ends. Crash penalties are
/// capped and limited to one every three seconds. Speed points apply only to player-controlled
/// cars. timeScore and totalScore are not part of currentScore.
/// </summary>
public class ScoreData : MonoBehaviour {
	
	CarScript carScript;
	[HideInInspector] public int totalScore;
	public int timeScore;
	public int velocityScore;
	public int itemScore;
	public int crashScore;
	public int ordinalnumberScore;

	ScoreConfig scoreConfig;
	VelocityConfig valocityConfig;
	OrdinalNumberConfig ordinalNumberConfig;
	
	bool delayCrash = false;

	public int currentScore{
		get{
				return velocityScore + itemScore + ordinalnumberScore - crashScore;
		}
	}

	void Start () {
		scoreConfig = Local.GetConfig(typeof(ScoreConfig)) as ScoreConfig;
		valocityConfig = Local.GetConfig(typeof(VelocityConfig)) as VelocityConfig;
		ordinalNumberConfig = Local.GetConfig(typeof(OrdinalNumberConfig)) as OrdinalNumberConfig;

		carScript = GetComponent<CarScript>();
	}
	
	public void SetScoreItem(){
		if(!HostGamePlayController.Instance.isEndGame)
			itemScore += scoreConfig.item;

	}

	public void SetScoreCrash(){
		if(!delayCrash && !HostGamePlayController.Instance.isEndGame){
			crashScore += scoreConfig.crash;
			// Caps the penalty at the current positive total. For example, 50 earned with a 70
			// crash leaves crashScore at 50 and the score at 0.
			if(crashScore > velocityScore + itemScore + ordinalnumberScore)
				crashScore = velocityScore + itemScore + ordinalnumberScore;
			delayCrash = true;
			StartCoroutine (WaitForSecondsCrash(3));
		}
	}

	public void SetVelocityScore(float _speed){
		if(!HostGamePlayController.Instance.isEndGame && !carScript.isAIControl){
			foreach (VelocityData item in valocityConfig.velocity) {
				// Both band ends are inclusive, and every matching band adds its value, so
				// overlapping bands stack.
				if(item.velocityMin <= _speed && _speed <= item.velocityMax){
					velocityScore += item.value;
				}
			}
		}
	}



	// crash delay
	IEnumerator WaitForSecondsCrash (float _delay){  
		yield return new WaitForSeconds (_delay); 		
		delayCrash = false;  
	} 
}
