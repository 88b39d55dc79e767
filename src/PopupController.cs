/*
 * Persistent message popup: Open shows the text and stores one callback, and Close hides the panel
 * and then runs the stored callback, if any.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupController : Singleton<PopupController> {
	public RectTransform panelRectTrf;
	public Text popupText;

	PopupCallback popupCallback;

	public delegate void PopupCallback();

	void Awake(){
		// Keeps the whole parent object alive across scene loads.
		DontDestroyOnLoad(transform.parent.gameObject);
	}

	void Start () {
		panelRectTrf.anchoredPosition = Vector2.up * 10000;
	}

	/// <summary>
	/// A new Open replaces any callback that is still pending.
	/// </summary>
	public void Open(string str, PopupCallback callback){
		popupCallback = callback;

		popupText.text = str;
		panelRectTrf.anchoredPosition = Vector2.zero;
	}

	public void Close(){
		panelRectTrf.anchoredPosition = Vector2.up * 10000;

		if (popupCallback != null) {
			popupCallback();
		}
	}
}
