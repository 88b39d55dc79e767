/*
 * Maps the signed-in user's chat partners to channel names kept in the Parse "Chat" class, where
 * each row pairs a userA, a userB and a channel string. GetAllChannelUser runs two queries, one
 * with the current user as userA and one as userB, and registers each partner and channel. It then
 * waits for ClientParseChatHistoryController to load history for the collected channel list before
 * invoking the callback. GetChannelUser answers from the cache only when the entry's isMatch flag
 * is set; otherwise it looks up the pair's row and creates one when none exists. All three
 * collections are filled together, in SaveFriendIdDic alone.
 */
using NorriLix;
using Parse;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

public class ClientChatParseController : Singleton<ClientChatParseController> {
	public delegate void StringCallback(string str);
	
	private Dictionary<string, ChannelData> friendIdToChannelDataDic = new Dictionary<string, ChannelData>();
	private Dictionary<string, ChannelData> channelToChannelDataDic = new Dictionary<string, ChannelData>();
	private List<string> channelList = new List<string>();
	
	private readonly string parseClassChat = "Chat";

	public string GetChannelByFriendId(string _fid)
	{
		if(friendIdToChannelDataDic.ContainsKey(_fid))
			return friendIdToChannelDataDic[_fid].channel;
		return string.Empty;
	}
	
	void Start () {
		
	}
	public ChannelData GetChannelDataFromChannel(string _channel)
	{
		// Throws KeyNotFoundException for a channel never registered through SaveFriendIdDic.
		// Channels taken from channelList always have an entry.
		return channelToChannelDataDic[_channel];
	}
	
	public void GetAllChannelUser (NorriLix.Cloud.CloudCallback callback) {
		StartCoroutine (ParseGetAllChannelUser (callback));
	}
	
	private IEnumerator ParseGetAllChannelUser (NorriLix.Cloud.CloudCallback callback) {
		
		List<string> _idList = new List<string>();
		Debug.Log("ParseGetAllChannelUser");
		
		ParseQuery<ParseObject> _queryA = ParseObject.GetQuery(parseClassChat).WhereEqualTo("userA", NorriLix.Social.UserID);
		
		ParseQuery<ParseObject> _queryB = ParseObject.GetQuery(parseClassChat).WhereEqualTo("userB", NorriLix.Social.UserID);

		// The two queries run one after another, each polled once per frame. A failed or cancelled
		// query is skipped without a log, and the partners found by the other query are still
		// kept.
		Task<IEnumerable<ParseObject>> _task = _queryA.FindAsync ();
		
		while (!_task.IsCompleted) yield return null;
		
		if (!_task.IsFaulted && !_task.IsCanceled)
		{
			var parseObjectList = _task.Result;
		    ManageAllChannelUser (parseObjectList);
		}
		
		_task = _queryB.FindAsync();
		
		while (!_task.IsCompleted) yield return null;
		
		if( !_task.IsFaulted && !_task.IsCanceled )
		{
			var parseObjectList = _task.Result;
			ManageAllChannelUser (parseObjectList);
		}
	
		// Yields on the Coroutine that GetAllHistory returns, so the callback runs only after
		// every channel's history has loaded. channelList is never cleared, so channels from
		// earlier calls are loaded again.
		yield return Singleton<ClientParseChatHistoryController>.Instance.GetAllHistory (channelList);

		if (callback != null)
			callback();
	}
	
	void ManageAllChannelUser (IEnumerable<ParseObject> parseObjectList)
	{
		foreach (var parseObject in parseObjectList)
		{
			string _fId = string.Empty;
			// When both columns hold the current user, the userA branch wins and the partner is
			// taken from userB.
			if(parseObject.Get<string>("userA") == NorriLix.Social.UserID)
			{
				_fId = parseObject.Get<string>("userB");
			}
			else if(parseObject.Get<string>("userB") == NorriLix.Social.UserID) 
			{
				_fId = parseObject.Get<string>("userA");
			}
			else 
			{
				continue;
			}
			
			SaveFriendIdDic(_fId, parseObject.Get<string>("channel"));
		}
	}
	
	public void GetChannelUser (StringCallback callback, UserInfo friendInfo) {
		if(friendIdToChannelDataDic.ContainsKey(friendInfo.id) && friendIdToChannelDataDic[friendInfo.id].isMatch == true)
		{
			var _str = friendIdToChannelDataDic[friendInfo.id].channel;
			if(callback != null)
				callback.Invoke(_str);
		}
		else
			StartCoroutine (ParseGetChannelUser (callback, friendInfo));
	}
	
	IEnumerator ParseGetChannelUser (StringCallback callback, UserInfo friendInfo) {
		string _channelId = string.Empty;
		
		ParseQuery<ParseObject> _queryA = ParseObject.GetQuery(parseClassChat)
			.WhereEqualTo("userA", NorriLix.Social.UserID)
			.WhereEqualTo("userB", friendInfo.id);
		
		ParseQuery<ParseObject> _queryB = ParseObject.GetQuery(parseClassChat)
			.WhereEqualTo("userA", friendInfo.id)
			.WhereEqualTo("userB", NorriLix.Social.UserID);
		
		ParseQuery<ParseObject> _query = _queryA.Or(_queryB);
		
		Task<ParseObject> _task = _query.FirstAsync();
		
		while (!_task.IsCompleted) yield return null;
		
		// FirstAsync faults when no row matches, so this branch also creates the channel; after any
		// other failure the channel name is built the same way but no row is saved.
		if( !_task.IsFaulted )
		{
			var parseObject = _task.Result;
			_channelId = parseObject.Get<string>("channel");
		}
		else
		{
			// Both users must derive the same channel name, so the two ids are ordered by the
			// number in their first eight characters. Example: user "20000000ab" and friend
			// "10000000cd" give uid 20000000 and fid 10000000, so the channel is
			// "10000000cd:20000000ab". Each id must start with eight decimal digits, or int.Parse
			// throws and the callback never runs.
			int uid = int.Parse(NorriLix.Social.UserID.Substring(0,8));
			Debug.Log(uid + " : UserID");
			int fid = int.Parse(friendInfo.id.Substring(0,8));
			
			Debug.Log(fid + " : friendInfo.id");
			
			if(uid > fid)
				_channelId = (friendInfo.id + ":" + NorriLix.Social.UserID);
			else 
				_channelId = (NorriLix.Social.UserID + ":" + friendInfo.id);
			
			var parseObject = new ParseObject(parseClassChat);
			parseObject["userA"] = NorriLix.Social.UserID;
			parseObject["userB"] = friendInfo.id;
			
			parseObject["channel"] = _channelId;
			// The save is awaited, so a later lookup finds the row instead of creating another.
			ParseException _parseEx = _task.Exception.InnerExceptions[0] as ParseException;
			if(_parseEx != null && _parseEx.Code == ParseException.ErrorCode.ObjectNotFound)
			{
				Task _save = parseObject.SaveAsync();
				while (!_save.IsCompleted) yield return null;
			}
		}
		// SaveFriendIdDic ignores a friend already present, so a cached entry keeps its first
		// channel. The callback still receives _channelId even when no row was saved.
		SaveFriendIdDic(friendInfo.id, _channelId);
		if (callback != null) 
			callback(_channelId);
	}
	
	/// <summary>
	/// The first registration for a friend id wins, and later calls return early. The channel is
	/// added to both the reverse map and channelList, which keeps the three collections in step.
	/// </summary>
	void SaveFriendIdDic (string _fuid, string _channel)
	{
		if(friendIdToChannelDataDic.ContainsKey(_fuid))
			return;
		
		ChannelData _chDataTemp = new ChannelData();
		
		_chDataTemp.friendID = _fuid;
		_chDataTemp.channel = _channel;
		
		friendIdToChannelDataDic.Add(_fuid, _chDataTemp);
		channelToChannelDataDic.Add(_channel, _chDataTemp);
		
		channelList.Add(_channel);
	}
}

/// <summary>
/// Cache entry linking a partner's user id to their shared channel name. isMatch decides whether
/// GetChannelUser may skip the server lookup.
/// </summary>
public class ChannelData
{
	public string friendID;
	public string channel;
	public bool isMatch;
}
