/*
 * Caches chat messages and unread counts per channel name, fed by the Parse "ChatHistory" class
 * and the cloud functions "getNotificationCount" and "readMessage". GetAllHistory clears both
 * caches and loads each channel in turn: its unread count first, then up to 100 of its newest
 * messages. Those messages are de-duplicated by guid, reversed into oldest-first order and placed
 * ahead of any list already held. It relies on ClientChatParseController having registered every
 * channel, because the partner id sent as "sender" comes from that controller's channel data.
 * SaveHistory appends a sent message locally at once while the server save runs in the background.
 */
using Facebook.MiniJSON;
using Parse;
using NorriLix;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

public class ClientParseChatHistoryController : Singleton<ClientParseChatHistoryController> {
	
	public delegate void ChatHistorySuccessListHandler(List<ChatHistoryData> _historyList, string _channel);
	
	private Dictionary<string, List<ChatHistoryData>> channelToHistoryListDic = new Dictionary<string, List<ChatHistoryData>>();
	private Dictionary<string, int> channelToCountDic = new Dictionary<string, int>();
	
	/// <summary>
	/// Sum of every cached channel count, or 0 when nothing has loaded.
	/// </summary>
	public int NotiCount { 
		get {
			var _num = 0;
			foreach(var kv in channelToCountDic)
			{
				_num += kv.Value;
			}
			return _num; 
		}
	}
public int GetNotiCountByChannel (string _channel) {
		
		if(channelToCountDic.ContainsKey (_channel))
			return channelToCountDic[_channel];
		return 0;
	}
	
	/// <summary>
	/// Returns null if that channel has not been loaded.
	/// </summary>
	public List<ChatHistoryData> GetChatHistoryDataByChannel (string _channel)
	{
		if(channelToHistoryListDic.ContainsKey(_channel))
			return channelToHistoryListDic[_channel];
		return null;
	}
	
	public void SetRead (string _channel, string _senderId) {
		Debug.Log("SetRead");
		StartCoroutine (ParseSetRead (_channel, _senderId));
	}	
	
	IEnumerator ParseSetRead (string _channel, string _senderId) {
		
			
		// Runs synchronously inside StartCoroutine, so the local count reads 0 before the server
		// call and stays 0 even if that call fails. A channel with no entry yet gets none.
		if(channelToCountDic.ContainsKey (_channel))
			channelToCountDic[_channel] = 0;
			
		IDictionary<string, object> _params = new Dictionary<string,object>()
		{
			{"sender", _senderId},
			{"channel", _channel},
		};
		Task<string> task = ParseCloud.CallFunctionAsync<string>("readMessage", _params);
		while (!task.IsCompleted) yield return null;
		
		if (task.IsFaulted)
			Debug.Log("SetRead IsFaulted: " + task.Exception.ToString());

	}
	
	void ResetData () {
		channelToHistoryListDic.Clear ();
		channelToCountDic.Clear ();
	}
	
	public Coroutine GetAllHistory (List<string> _channelList)
	{
		return StartCoroutine (ParseGetAllHistory (_channelList));
	}
	
	IEnumerator ParseGetAllHistory (List<string> _channelList) {
		
		ResetData ();
		Debug.Log("ParseGetAllLastHistory _channelList Count: " + _channelList.Count);
		
		foreach (string _channel in _channelList) 
		{
			// Each channel finishes before the next starts, so at most one server request from
			// this loop is in flight.
			yield return StartCoroutine (ParseGetHistory(_channel, 100 ));
		}
	}
	
	IEnumerator ParseGetHistory (string _channel, int _limit) {
		
		
		ChannelData _channelData = Singleton<ClientChatParseController>.Instance.GetChannelDataFromChannel(_channel);
		
		IDictionary<string, object> _params = new Dictionary<string,object>() 
		{
			{"sender", _channelData.friendID},
			{"channel", _channel},
		};
		
		// The partner's id goes as "sender". If the call fails, the channel gets no count entry
		// and GetNotiCountByChannel returns 0 for it.
		Task<int> _task = ParseCloud.CallFunctionAsync<int>("getNotificationCount", _params);
		
		while (!_task.IsCompleted) yield return null;
		
		if (!_task.IsFaulted) {
			channelToCountDic.Add (_channel, _task.Result);			          
		}
		
		List<ChatHistoryData> _chatHistoryList = null;
		List<object> _dataObjList = new List<object>();
		ParseQuery<ParseObject> _query = ParseObject.GetQuery("ChatHistory")
			.WhereEqualTo("channel", _channel)
				.Limit(_limit)
					.OrderByDescending("createdAt");
	
		
		Task<IEnumerable<ParseObject>> task = _query.FindAsync ();
		while (!task.IsCompleted) yield return null;
		// When the query fails, the channel gets no list, and GetChatHistoryDataByChannel returns
		// null for it.
		if (task.IsCanceled || task.IsFaulted) 
			yield break;
			
		var parseObjectList = task.Result;
		string _fId = Singleton<ClientChatParseController>.Instance.GetChannelDataFromChannel(_channel).friendID;
			
		if (_chatHistoryList == null) {
			_chatHistoryList = new List<ChatHistoryData>();
		}

		foreach (var parseObject in parseObjectList) {
				
			// "data" must be a dictionary with "sender", "msg" and a ticks string in "time", and
			// may hold "firstname" and "guid". SetChatHistoryData parses these keys.
			object _dataObj = parseObject.Get<object>("data");
				
			Dictionary<string, object> _strToObjDic;
				
			_strToObjDic = _dataObj as Dictionary<string, object>;
				
			ChatHistoryData _chatHistoryData = new ChatHistoryData();
				
			_chatHistoryData.SetChatHistoryData(_dataObj);

			// The server creation time replaces the client-written time, both in the object and in
			// the stored dictionary.
			_chatHistoryData.SetTime(parseObject.CreatedAt.Value);
				
			_strToObjDic["time"] = (parseObject.CreatedAt.Value.Ticks).ToString();
				
			bool _isHaveData = false;
				
			// Rows arrive newest first, so the newest copy of each guid is kept. An older
			// duplicate only copies its time onto the kept dictionary. Example: guid g saved at
			// 10:05 and 10:00 keeps the 10:05 object, but its dictionary's "time" ends at 10:00.
			foreach(var _obj in _dataObjList)
			{
					
				if((_obj as Dictionary<string, object>)["guid"].ToString() == _strToObjDic["guid"].ToString())
				{
					_isHaveData = true;
					(_obj as Dictionary<string, object>)["time"] = _strToObjDic["time"];
				}
			}
				
			if(_isHaveData == false)
			{
				_dataObjList.Add(_strToObjDic);
				_chatHistoryList.Add(_chatHistoryData);
			}

		}
		
		// Turns the newest-first query order into oldest-first for display.
		_chatHistoryList.Reverse();
		
		_dataObjList.Reverse();
		
		Debug.Log("ParseGetHistory " + _chatHistoryList.Count);
		
		AddNewHistoryListDic(_channel,_chatHistoryList,_dataObjList);
		
	}
	
	/// <summary>
	/// A list already held for the channel, for example one SaveHistory started during a load, is
	/// appended after the fetched messages.
	/// </summary>
	void AddNewHistoryListDic (string _channel,List<ChatHistoryData> _newChatList, List<object> _newObjList)
	{
		
		Debug.Log("AddNewHistoryListDic: " + _channel);
		
		if(channelToHistoryListDic.ContainsKey(_channel))
		{
			_newChatList.AddRange(channelToHistoryListDic[_channel]);
			
			channelToHistoryListDic[_channel] = _newChatList;
		}
		else{
			
			channelToHistoryListDic.Add(_channel, _newChatList);
		}
	}
	
	public Coroutine GetNotiCount (string _channel, string _senderId) {
		Debug.Log("GetNotiCount");
		return StartCoroutine (ParseGetNotiCount (_channel, _senderId));
	}
	
	IEnumerator ParseGetNotiCount (string _channel, string _senderId) {
		
		IDictionary<string, object> _params = new Dictionary<string,object>() 
		{
			{"sender", _senderId},
			{"channel", _channel},
		};

		Task<int> task = ParseCloud.CallFunctionAsync<int>("getNotificationCount", _params);
		while (!task.IsCompleted) yield return null;
		
		// The fetched count replaces the channel's cached one; failures are logged.
		if (task.IsFaulted)
			Debug.Log("SetRead IsFaulted: " + task.Exception.ToString());
		else
			channelToCountDic[_channel] = task.Result;
	}
	
	/// <summary>
	/// Saves the chat record to the parse.
	/// </summary>
	/// <param name="_channel">_channel.</param>
	/// <param name="_data">_data.</param>
	public ChatHistoryData SaveHistory (string _channel, Dictionary<string, object> _data) {
		
		// The save is not awaited, so the local list gains the message whether or not the server
		// save succeeds.
		ParseSaveHistory (_channel, _data);
		
		var _chatHistoryData = new ChatHistoryData(	_data );
		
		if (!channelToHistoryListDic.ContainsKey (_channel)) 
		{
			channelToHistoryListDic.Add (_channel, new List<ChatHistoryData>());
		}
		
		channelToHistoryListDic[_channel].Add(_chatHistoryData);
		
		return _chatHistoryData;
	}
	
	private void ParseSaveHistory (string _channel, Dictionary<string, object> _data) {

		var _parseObject = new ParseObject ("ChatHistory");

		string _cacheStr = Json.Serialize (_data);
		
		_parseObject.Add ("channel", _channel);
		_parseObject.Add ("data", _data);
		_parseObject.Add ("read", false);
		_parseObject.Add ("sender", NorriLix.Social.UserID);
		
		// A failed save is only logged, and the message stays in the local list.
		_parseObject.SaveAsync().ContinueWith(t => {
			if (t.IsFaulted)
				Debug.LogError("SaveHistory IsFaulted: " + t.Exception.ToString());
		});
	}
}

/// <summary>
/// One chat message built from a "data" dictionary, with time as a DateTime.
/// </summary>
public class ChatHistoryData 
{
	public string message;
	public string channel;
	public string sender;
	public DateTime time;
	public string guid;
	
	public string firstName;
	
	public ChatHistoryData () {
		
	}
	public ChatHistoryData (object _obj) {
		SetChatHistoryData (_obj);
	}
	
	/// <summary>
	/// "sender", "msg" and "time" must be present. Appending "" turns a null value into an empty
	/// string. "time" must parse as a long, read as DateTime ticks.
	/// </summary>
	public void SetChatHistoryData (object _obj) {
		IDictionary<string, object> _data = _obj as IDictionary<string, object>;
		
		sender = _data["sender"]+"";
		message = _data["msg"]+"";
		
		if(_data.ContainsKey("firstname"))
			firstName = _data["firstname"]+"";
		
		long _ticks = long.Parse(_data["time"]+"");
		time = new DateTime(_ticks);
		
		if(_data.ContainsKey("guid"))
			guid = _data["guid"]+"";
		
	}
	
	public void SetTime (DateTime _newTime) 
	{
		time = _newTime;
	}
}
