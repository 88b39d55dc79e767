/*
 * Builds the world top-score panel. On Start it queries the Parse "Score" class for the highest
 * scores, up to topWorldLimit rows. Each row becomes a UserInfo, and a Facebook profile picture
 * download starts for it. The entries then fill the Capsoon slots in order. Pictures arrive
 * asynchronously after the slots are filled, reaching each UserInfo through its SetPicture
 * callback. The panel starts hidden 20000 units to the left, and pressing L fires the animator's
 * "move" trigger.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using NorriLix;

using Parse;

public class TopWorldPanel : MonoBehaviour {
	private Animator anim;
	private	RectTransform rectTrf;

	public int topWorldLimit = 10;
	public List<Capsoon> capsoonList = new List<Capsoon>();

	/// <summary>
	/// Each GetTop run appends to this list without clearing it.
	/// </summary>
	private List<UserInfo> userInfoList = new List<UserInfo>();

	void Awake () {
		anim = GetComponent<Animator>();
		Debug.Log("Awake");
	}

	// Use this for initialization
	void Start () {
		Debug.Log("Start");
		GetTop();
		Hide();
	}

	private void Hide() {
		if(rectTrf == null) {
			rectTrf = GetComponent<RectTransform>();
		}
		rectTrf.localPosition = Vector3.left * 20000;
	}
	
	// Update is called once per frame
	void Update () {
		if(Input.GetKeyDown(KeyCode.L)) {
			anim.SetTrigger("move");
		}
	}


	public void GetTop () {
		StartCoroutine(ParseGetTop());
	}

	private System.Collections.IEnumerator ParseGetTop () {
		Debug.Log ("GetTop");
		ParseQuery<ParseObject> query = ParseObject.GetQuery("Score").OrderByDescending("score").Limit(topWorldLimit);
		
		IEnumerable<ParseObject> parseScoreList = null;
		
		var task = query.FindAsync();
		// The Parse task is polled once per frame, so the coroutine resumes only after the query
		// finishes.
		while(!task.IsCompleted)
		{
			yield return null;
		}
		// An ObjectNotFound error falls through with a null list and logs "unloaded"; any other
		// error ends the coroutine without logging.
		if(task.IsFaulted) {
			var parseEx = task.Exception.InnerExceptions[0] as ParseException;
			if(parseEx.Code != ParseException.ErrorCode.ObjectNotFound)
				yield break;
		} else {
			parseScoreList = task.Result;
		}
		if(parseScoreList != null) {
			Debug.Log("loaded");
			foreach(ParseObject parseScoreObject in parseScoreList) {
				UserInfo userScoreInfo = new UserInfo();
				userScoreInfo.id = parseScoreObject.Get<string>("uid");
				userScoreInfo.score = parseScoreObject.Get<int>("score");
				userScoreInfo.firstName = parseScoreObject.Get<string>("first_name");
				userScoreInfo.lastName = parseScoreObject.Get<string>("last_name");
				// The download runs alongside this loop and calls back into the entry once the
				// image arrives.
				StartCoroutine(LoadPicturefromFB(userScoreInfo.id, userScoreInfo.SetPicture));
				userInfoList.Add(userScoreInfo);
			}
			Debug.Log("Get Finish!!");
			SetCapsoon();
		}
		else {
			Debug.Log("unloaded");
		}
	}

	private System.Collections.IEnumerator LoadPicturefromFB(string uid, NorriLix.Social.SocialPictureCallback callback) {

		// With redirect=false the response is JSON holding the picture URL under data.url, not the
		// image itself.
		WWW www = new WWW("graph.facebook.com/" + uid + "/picture?height=100&width=100&redirect=false");
		yield return www;
		Debug.Log(www.text);
		Debug.Log("Error : " + www.error);
		Debug.Log("ImgUrl: " + GetPictureUrl(www.text));

		string url = GetPictureUrl(www.text);
		// With no usable URL the callback is never called, and the entry keeps no picture.
		if(url == null)
			yield break;
		WWW wwwUrl = new WWW(url);
		yield return wwwUrl;

		callback(wwwUrl.texture);
	}

	private string GetPictureUrl(string response)
	{
		// Returns null unless the response parses to an object containing "data"; the URL is read
		// from data.url.
		var jsonDic = Facebook.MiniJSON.Json.Deserialize(response) as Dictionary<string, object>;
		if(jsonDic == null || !jsonDic.ContainsKey("data"))
			return null;
		var data = (Dictionary<string, object>)jsonDic ["data"];
		object imgUrl = null;
		if(data.TryGetValue("url", out imgUrl)) {
			return (string)imgUrl;
		}
		return null;
		
	}

	private void SetCapsoon() {
		int n = 0;
		// Slots map to entries by index; with 10 slots and 7 entries, slots 0 to 6 are filled and
		// 7 to 9 are hidden.
		foreach(Capsoon cap in capsoonList) {
			if(n < userInfoList.Count) {
				cap.SetUI(userInfoList[n]);
			} else {
				cap.Hide();
			}
			n++;
		}
	}
}
