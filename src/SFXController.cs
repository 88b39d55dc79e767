using UnityEngine;

/// <summary>
/// Plays host sound effects through one AudioSource fetched in Start. Most calls are overlapping
/// one-shots, while the barrier clip is assigned to the source itself.
/// </summary>
public class SFXController : Singleton<SFXController> {

	[Header("SFX Controller For Host")]
	public AudioClip countDownSec;
	public AudioClip startrace;

	public AudioClip barriersfx;
	public AudioClip shocksfx;
	public AudioClip gluesfx;
	public AudioClip icesfx;



	private AudioSource audio;

	void Start () {
		audio = GetComponent<AudioSource>();
	}

	public void SoundCountWaitPlayer(){
		audio.PlayOneShot(countDownSec);
	}

	public void SoundCountStartGame(){
		audio.PlayOneShot(startrace);
	}

	public void BarrierSFX(){
			// Replaces and restarts whatever clip the source was already playing.
			audio.clip = barriersfx;
			audio.Play();
	}

	public void ElectricalSFX(){
		audio.PlayOneShot(shocksfx);
		
	}

	public void GlueSFX(){
		audio.PlayOneShot(gluesfx);
		
	}

	public void IceSFX(){
		audio.PlayOneShot(icesfx);
		
	}

	/// <summary>
	/// Clears the assigned clip so it is not replayed by a later Play.
	/// </summary>
	public void StopSound(){
		audio.clip = null;
		audio.Stop();
	}
}
