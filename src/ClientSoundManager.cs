/*
 * Persistent audio object: background music plays in every scene except one named Mobile, where it
 * is stopped. Short effects go through a separate source with PlayOneShot, so they can overlap.
 */
using UnityEngine;

public class ClientSoundManager : Singleton<ClientSoundManager> {
	public AudioSource audioBMG;
	public AudioSource audioSFX;

	[Header ("AudioClip BGM")]
	public AudioClip bgmClip;

	[Header ("AudioClip BGM")]
	public AudioClip joyButtonClip;
	public AudioClip openDoorClip;
	public AudioClip pickItemClip;
	public AudioClip useItemClip;

	void Awake(){
	}

	void Start () {
		DontDestroyOnLoad(this);

		if (Application.loadedLevelName == "Mobile") {
			audioBMG.Stop();
		} else {
			// The isPlaying check keeps the track from restarting on scene load.
			if(!audioBMG.isPlaying){
				audioBMG.Play();
			}
		}
	}

	public void JoyButton(){
		audioSFX.PlayOneShot(joyButtonClip);
	}

	public void OpenDoor(){
		audioSFX.PlayOneShot(openDoorClip);
	}
	
	public void PickItem(){
		audioSFX.PlayOneShot(pickItemClip);
	}

	public void UseItem(){
		audioSFX.PlayOneShot(useItemClip);
	}
}
