/*
 * Shows or hides a loading panel by moving its RectTransform to the origin or 10000 units up.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoadingScript : Singleton<LoadingScript> {
	
	public RectTransform rectTrf;
	
	public void Show () {
		rectTrf.anchoredPosition = Vector2.zero;
	}
	
	public void Hide () {
		rectTrf.anchoredPosition = Vector2.up * 10000;
	}
}
