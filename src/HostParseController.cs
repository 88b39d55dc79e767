/*
 * Wraps Parse cloud calls in coroutines that poll their task each frame and then run an optional
 * callback. GetSessionAndMaxPlayer fetches the max player count and then updates the session, in
 * that order. GetAds fills dicAdsTrack with four textures each for tracks 1 to 3, taken from the
 * newest image rows or a placeholder. It calls back only when no slot is still null. A faulted
 * task leaves maxPlayer or session unchanged.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Parse;

public class HostParseController : Singleton<HostParseController>
{
	public int maxPlayer;
	public delegate void HostParseCallbackHandle();
	public Texture2D TextureDummy;
	/// <summary>
	/// Keyed by track 1 to 3, with four textures each; HostGamePlayController.Start reads it for
	/// track signs.
	/// </summary>
	public Dictionary<int,List<Texture2D>> dicAdsTrack = new Dictionary<int, List<Texture2D>>();
	public List<Texture2D> test1 = new List<Texture2D>();
	public List<Texture2D> test2 = new List<Texture2D>();
	public List<Texture2D> test3 = new List<Texture2D>();
	/// <summary>
	/// Stays -1 until a session call succeeds.
	/// </summary>
	public int session = -1;
	public void GetSessionAndMaxPlayer(HostParseCallbackHandle callback){
		StartCoroutine (ParseGetAll (callback));
	}

	IEnumerator ParseGetAll(HostParseCallbackHandle callback){

		// ++++++++ Get Max Player ++++++++
		yield return StartCoroutine (ParseGetMaxPlayer ());

		yield return StartCoroutine (ParseUpdateSession ());

		if (callback != null) {
			callback ();
		}
	}
	IEnumerator ParseGetMaxPlayer(HostParseCallbackHandle callback = null){


		var task = ParseCloud.CallFunctionAsync<string>("getMaxPlayer", new Dictionary<string, object>());

		while(!task.IsCompleted){
			yield return null;
		}

		

		if(!task.IsFaulted){
			// int.Parse throws FormatException if the cloud result is not a whole number.
			maxPlayer = int.Parse(task.Result);
		}

		if (callback != null) {
			callback ();
		}
	}

	IEnumerator ParseGetSession(HostParseCallbackHandle callback = null){
		
		var task = ParseCloud.CallFunctionAsync<string>("getSession", new Dictionary<string, object>());
		
		while(!task.IsCompleted){
			yield return null;
		}
		
		
		
		if(!task.IsFaulted){
			session = int.Parse(task.Result);
		}
		
		if (callback != null) {
			callback ();
		}
	}

	public void GetAds(HostParseCallbackHandle callback){
		StartCoroutine(ParseGetAds(callback));
	}
	/// <summary>
	/// dicAdsTrack.Add throws on a key that already exists, so this must run only once per
	/// instance.
	/// </summary>
	IEnumerator ParseGetAds(HostParseCallbackHandle callback = null){
		int limitAds = 4;
		string classTrackAds = string.Empty;
		for(int trackNumber = 1; trackNumber <= 3; trackNumber ++)
		{
			switch(trackNumber)
			{
			case 1:
				classTrackAds = "TrackOneAds";
				break;
			case 2:
				classTrackAds = "TrackTwoAds";
				break;
			case 3:
				classTrackAds = "TrackThreeAds";
				break;
			}
			List<Texture2D> trackAds = new List<Texture2D> ();
			// A null slot marks an image that has not arrived yet.
			for (int i = 0; i < limitAds; i++) {
				trackAds.Add (null);
			}
			dicAdsTrack.Add (trackNumber, trackAds);

			ParseQuery<ParseObject> query = ParseObject.GetQuery(classTrackAds)
				.OrderByDescending("createdAt")
					.Limit(limitAds);
			IEnumerable<ParseObject>dataList = null;
			// The continuation only captures the rows; a failed query leaves dataList null.
			var task = query.FindAsync().ContinueWith(t =>
			                                          {
				if (!t.IsFaulted) {

					dataList = t.Result;
				}
				
			});
			while(!task.IsCompleted){
				yield return null;
			}
			int _cnt = 0;
			if (dataList != null) {
				foreach (ParseObject data in dataList) {
					// A row without an image is skipped without using up a slot, so _cnt counts
					// only the downloads started.
					if (!data.ContainsKey ("image")) {
						Debug.LogError("!ContainsKey");
						continue;
					}

					ParseFile url = data.Get<ParseFile> ("image");
					// The download runs alongside this loop and fills its slot later.
					StartCoroutine (LoadPicture (url, trackNumber, _cnt));
					_cnt++;
				}
			}
			// Slots with no image row, or all of them when the query fails, get the placeholder.
			for (; _cnt < limitAds; _cnt++) {
				trackAds[_cnt] = TextureDummy;
			}
		}
		for(int trackNumber = 1; trackNumber <= 3; trackNumber ++){
			// Waits until every image download has filled its slot.
			while (dicAdsTrack[trackNumber].Contains(null)) {
				yield return null;
			}
		}

		// These lists are the same objects as the dictionary values, not copies.
		test1 = dicAdsTrack[1];
		test2 = dicAdsTrack[2];
		test3 = dicAdsTrack [3];
		Debug.Log ("IsCompleted");
		if (callback != null) {
			callback ();
		}
	}
	IEnumerator LoadPicture(ParseFile url,int _track,int _index){
		WWW www = new WWW(url.Url.AbsoluteUri);
		yield return www;
		if (string.IsNullOrEmpty (www.error)) {
			dicAdsTrack[_track][_index] = www.texture;
		} else {
			Debug.LogError("track :"+_track +" index : "+_index+" Errer : "+www.error);
			// Writing the placeholder on error still fills the slot, so the null check in
			// ParseGetAds stops waiting on it.
			dicAdsTrack[_track][_index] = TextureDummy;
		}
		www.Dispose();
	}

	public void UpdateSession(HostParseCallbackHandle callback){
		StartCoroutine(ParseUpdateSession(callback));
	}
	IEnumerator ParseUpdateSession(HostParseCallbackHandle callback = null){
		
		var task = ParseCloud.CallFunctionAsync<string>("updateSession", new Dictionary<string, object>());
		
		while(!task.IsCompleted){
			yield return null;
		}
		
		
		
		if(!task.IsFaulted){
			// The updated session number returned by the cloud call becomes the value of session.
			session = int.Parse(task.Result);
		}
		
		if (callback != null) {
			callback ();
		}
	}
}
