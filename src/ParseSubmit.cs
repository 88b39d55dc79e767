/*
 * Saves a player's best score to the Parse "Score" class. SubmmitScore packs the fields as strings
 * and starts a coroutine. The coroutine looks up the player's existing row, checking the task once
 * per frame, and creates a row if none is found. It keeps the higher score and then saves.
 */
using UnityEngine;
using System.Collections;
using Parse;
using System.Collections.Generic;
using System.Threading.Tasks;

public class ParseSubmit : Singleton<ParseSubmit> {
	string parseClass = "Score";

	void Start(){
	}
	
	void Update () {
	}

	public void SubmmitScore(ClientData _clientData, int _score){
		Dictionary<string , string> _parameter = new Dictionary<string, string>();
		_parameter["score"] = _score.ToString();
		_parameter["uid"] = _clientData.uid;
		_parameter["network"] = "Facebook";
		_parameter["first_name"] = _clientData.userName;
		_parameter["last_name"] = string.Empty;
		StartCoroutine(ParseSubmmitScore(_clientData.uid,_parameter));
	}

	IEnumerator ParseSubmmitScore(string uid, Dictionary<string , string> dataDic){
		ParseObject _parseObj = null;		
		ParseQuery<ParseObject> query = ParseObject.GetQuery(parseClass).WhereEqualTo("network", "Facebook").WhereEqualTo("uid", uid);
		Task<ParseObject> task = query.FirstAsync(); 
		while (!task.IsCompleted) 
			yield return null; 
		if (task.IsFaulted){
			ParseException parseEx = task.Exception.InnerExceptions[0] as ParseException;
			// Only a not-found error goes on to create a new row; any other failure ends the
			// coroutine without saving.
			if(parseEx == null || parseEx.Code != ParseException.ErrorCode.ObjectNotFound)
				yield break;
		}else{
			_parseObj = task.Result;
		}
		if (task.IsCanceled)
			yield break; 
		if(_parseObj == null)
			_parseObj = new ParseObject (parseClass);
		Task save = null;		
		foreach (KeyValuePair<string , string> item in dataDic) {
			if(item.Key == "score"){
				// The score only rises. A stored 120 with a new 90 stays 120, and a row with no
				// score takes the new value. The value is stored as an int parsed back from the
				// string.
				if(!_parseObj.Keys.Contains("score") || _parseObj.Get<int>(item.Key) < int.Parse(item.Value))
					_parseObj[item.Key] = int.Parse(item.Value);
			}else{
				_parseObj[item.Key] = item.Value;
			}
		}
		save = _parseObj.SaveAsync ();		
		// Polled once per frame; the result is only logged.
		while (save != null && !save.IsCompleted)
			yield return null; 		
		if (save.IsFaulted)
			Debug.LogError (save.Exception);
		else
			Debug.Log (" Finished!");
	}
}
