/*
 * Puts this particle system's renderer on the named sorting layer.
 */
using UnityEngine;

public class SetParticleSortingLayer : MonoBehaviour {
	public string sortingLayerName;
	void Start () {
		GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingLayerName = sortingLayerName;
	}
}
