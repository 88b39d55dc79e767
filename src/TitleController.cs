/*
 * Drives the title screen: a version check runs first, and on success the Android device is
 * checked for root access. A rooted device gets the root panel and goes no further. Otherwise a
 * saved login flag logs in automatically, or the login button is shown. A successful login saves
 * the flag, fades to black and loads the "Lobby" scene. Panels are shown and hidden by moving them
 * between the origin and 10000 units up, not by deactivating them.
 */
using UnityEngine;
using System.Collections;

using NorriLix;

public class TitleController : MonoBehaviour {
	public RectTransform loadingRectTrf;
	public UnityEngine.UI.Image blackImg;
	public UnityEngine.UI.Button loginBT;
	public RectTransform oldVersionPopupRectTrf;

	public RectTransform rootPanel;

	/// <summary>
	/// PlayerPrefs key whose presence alone triggers automatic login; the stored value is never
	/// read.
	/// </summary>
	public static readonly string saveLogin = "IsLoggedIn";

	private bool isRooted = false;

	// Use this for initialization
	void Start () 
	{
		loadingRectTrf.anchoredPosition = Vector2.zero;
		oldVersionPopupRectTrf.anchoredPosition = Vector2.up * 10000;

		loginBT.gameObject.SetActive(false);
		ClientParseController.Instance.CheckVersion(CheckVersionCallback);
	}

	private void CheckVersionCallback (bool success)
	{
		if(success) {
			AndroidJavaClass jc = new AndroidJavaClass ("th.co.dralano.norrilix.RootUtil");
			isRooted = jc.CallStatic<bool>("isDeviceRooted");
			if(isRooted) {
				rootPanel.gameObject.SetActive(true);
				return;
			}

			if(PlayerPrefs.HasKey(saveLogin)) {
				loginBT.gameObject.SetActive(false);
				LogIn();
			} else {
				loginBT.gameObject.SetActive(true);
				loadingRectTrf.anchoredPosition = Vector2.up * 10000;
			}
		} else {
			// A failed version check shows the outdated-version popup and leaves the loading panel
			// in place.
			oldVersionPopupRectTrf.anchoredPosition = Vector2.zero;
		}
	}

	public void LogIn () {
		loadingRectTrf.anchoredPosition = Vector2.zero;
		NorriLix.Social.Login(LoginCallback);
	}

	private void LoginCallback(bool succeed)
	{
		loadingRectTrf.anchoredPosition = Vector2.up * 10000;
		if(succeed) {
            PlayerPrefs.SetInt(saveLogin, 1);
			// Keeps the button from starting a second login while the fade runs.
			loginBT.interactable = false;
			StartCoroutine(AnimateToLobby());
		} else {
			loginBT.gameObject.SetActive(true);
		}
	}


	IEnumerator AnimateToLobby() {
		blackImg.rectTransform.anchoredPosition = Vector2.zero;
		float _cntTime = 0;
		// Alpha rises by twice the frame time, so the fade takes about 0.5 s; at 60 fps that is
		// about 0.033 per frame, roughly 30 frames.
		while(_cntTime < 1) {
			_cntTime += Time.deltaTime * 2;
			blackImg.color = new Color(0,0,0, _cntTime);
			yield return null;
		}
		// Sets exact black, because the last step can push alpha past 1.
		blackImg.color = Color.black;
		yield return new WaitForSeconds(0.5f);
		Application.LoadLevel("Lobby");
	}

	public void OpenUrl() {
		Application.OpenURL("https://play.google.com/store/apps/details?id=com.privoto.TheRacingGame");

	}
}
