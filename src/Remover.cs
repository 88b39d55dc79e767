/*
 * Trigger zone that spawns a splash and destroys whatever enters. For the player it also stops the
 * camera follow, hides the health bar and reloads the scene.
 */
using UnityEngine;
using System.Collections;

public class Remover : MonoBehaviour 
{
	public GameObject splash;

	void OnTriggerEnter2D (Collider2D col)
	{
		if (col.gameObject.tag == "Player")
		{
			GameObject.FindGameObjectWithTag("MainCamera").GetComponent<CameraFollow>().enabled = false;

			if(GameObject.FindGameObjectWithTag("HealthBar").activeSelf)
			{
				GameObject.FindGameObjectWithTag("HealthBar").SetActive(false);
			}
			
			Instantiate(splash, col.transform.position, transform.rotation);
			Destroy(col.gameObject);
			// Runs on this Remover, so the reload still happens after the player is destroyed.
			StartCoroutine("ReloadGame");

		}
		else
		{
			Instantiate(splash, col.transform.position, transform.rotation);
			Destroy(col.gameObject);
		}
	}

	IEnumerator ReloadGame()
	{
		yield return new WaitForSeconds(2);
		Application.LoadLevel(Application.loadedLevel);

	}

}
