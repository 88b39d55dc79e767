/*
 * Signs a user in with Facebook, saves a UserInfo row for them on Parse, loads score rankings with
 * each player's Graph picture, and posts a score to the user's feed. Each public call starts a
 * coroutine through Run, and each coroutine checks its Task once per frame until it completes. The
 * friend ranking and PostScore build their Graph URLs from UserID, which only a successful Login
 * sets. Results come back through the caller's callback or in the static TopWorlds and TopFriends
 * lists.
 */
using System.Collections;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Facebook;
using Facebook.MiniJSON;
using Parse;
using UnityEngine;

namespace NorriLix
{
	/// <summary>
	/// Facebook sign-in, profile and rankings. The work runs as coroutines on one object kept across
	/// scenes, so every callback comes on the main thread.
	/// </summary>
	public static class Social
	{
		public enum SocialNetwork { Facebook }

		public delegate void SocialCallback();
		public delegate void SocialSuccessCallback(bool success);
		public delegate void SocialPictureCallback(Texture2D picture);

		const string graphUrl = "http://graph.facebook.com/";

		public static SocialNetwork Network = SocialNetwork.Facebook;
		public static string UserID;
		public static string FirstName;
		public static string pictureUrl;
		public static List<UserInfo> TopWorlds = new List<UserInfo>();
		public static List<UserInfo> TopFriends = new List<UserInfo>();

		static SocialRunner runner;
		static HttpClient http = new HttpClient();

		class SocialRunner : MonoBehaviour
		{
		}

		static Coroutine Run(IEnumerator _routine)
		{
			// Unity's null check is also true once the runner object is destroyed, so Run then
			// builds a new one.
			if (runner == null)
			{
				GameObject obj = new GameObject("Social");
				Object.DontDestroyOnLoad(obj);
				runner = obj.AddComponent<SocialRunner>();
			}
			return runner.StartCoroutine(_routine);
		}

		/// <summary>
		/// A faulted or canceled task counts as failure; only RanToCompletion counts as success.
		/// </summary>
		static bool Succeeded(Task _task)
		{
			return _task.Status == TaskStatus.RanToCompletion;
		}

		static Dictionary<string, object> ReadJson(WWW _www)
		{
			// A transport error, or text that is not a JSON object, gives null.
			return string.IsNullOrEmpty(_www.error) ? Json.Deserialize(_www.text) as Dictionary<string, object> : null;
		}

		static string Field(Dictionary<string, object> _dic, string _key)
		{
			object value;
			// A missing key and a JSON null both give null; any other value becomes its ToString
			// text, so the number 5 gives "5".
			return _dic.TryGetValue(_key, out value) && value != null ? value.ToString() : null;
		}

		public static void Login(SocialSuccessCallback callback)
		{
			Run(DoLogin(callback));
		}

		static IEnumerator DoLogin(SocialSuccessCallback callback)
		{
			Task<string> login = FB.LogInAsync();
			while (!login.IsCompleted) yield return null;
			if (!Succeeded(login))
			{
				callback(false);
				yield break;
			}

			WWW www = new WWW(graphUrl + login.Result);
			yield return www;
			Dictionary<string, object> profile = ReadJson(www);
			if (profile == null)
			{
				callback(false);
				yield break;
			}

			// The UserInfo row of this user is found, or made when there is none yet.
			Task<ParseObject> find = ParseObject.GetQuery("UserInfo")
				.WhereEqualTo("network", Network.ToString())
				.WhereEqualTo("uid", login.Result).FirstAsync();
			while (!find.IsCompleted) yield return null;
			ParseObject row = Succeeded(find) ? find.Result : null;
			if (row == null)
			{
				// FirstAsync faults with ObjectNotFound when no row matches; only that case goes
				// on to make a new row, and any other fault ends in failure.
				ParseException parseEx = find.Exception == null ? null : find.Exception.InnerExceptions[0] as ParseException;
				if (parseEx == null || parseEx.Code != ParseException.ErrorCode.ObjectNotFound)
				{
					callback(false);
					yield break;
				}
				row = new ParseObject("UserInfo");
				row["network"] = Network.ToString();
				row["uid"] = login.Result;
			}
			string firstName = Field(profile, "first_name");
			row["first_name"] = firstName;
			row["last_name"] = Field(profile, "last_name");
			Task save = row.SaveAsync();
			while (!save.IsCompleted) yield return null;
			// The static user fields change only after the row is saved, so a failed save leaves
			// the earlier values in place.
			if (Succeeded(save))
			{
				UserID = login.Result;
				FirstName = firstName;
				pictureUrl = graphUrl + UserID + "/picture?type=large";
			}
			callback(Succeeded(save));
		}

		public static void Logout()
		{
			FB.LogOut();
			UserID = FirstName = pictureUrl = null;
			TopWorlds.Clear();
			TopFriends.Clear();
		}

		public static void GetTopWorld(int limit, SocialCallback callback)
		{
			Run(LoadTop(ParseObject.GetQuery("Score"), limit, TopWorlds, callback));
		}

		/// <summary>
		/// Ranks the user and the user's Graph friends; without a friend list only the user is ranked.
		/// </summary>
		public static void GetTopFriend(int limit, SocialCallback callback)
		{
			Run(LoadTopFriend(limit, callback));
		}

		static IEnumerator LoadTopFriend(int limit, SocialCallback callback)
		{
			WWW www = new WWW(graphUrl + UserID + "/friends");
			yield return www;
			// The user's own id goes in first, so the user is still ranked when the friends
			// request fails or gives no data.
			List<string> ids = new List<string> { UserID };
			Dictionary<string, object> json = ReadJson(www);
			if (json != null && json.ContainsKey("data"))
			{
				foreach (object friend in json["data"] as List<object>)
					ids.Add(Field(friend as Dictionary<string, object>, "id"));
			}
			// LoadTop runs as its own coroutine and this one waits for it, so LoadTopFriend ends
			// only after the callback.
			yield return Run(LoadTop(ParseObject.GetQuery("Score").WhereContainedIn("uid", ids), limit, TopFriends, callback));
		}

		static IEnumerator LoadTop(ParseQuery<ParseObject> query, int limit, List<UserInfo> list, SocialCallback callback)
		{
			Task<IEnumerable<ParseObject>> find = query.OrderByDescending("score").Limit(limit).FindAsync();
			while (!find.IsCompleted) yield return null;
			// The list is cleared even when the query fails, so the callback then sees an empty
			// ranking.
			list.Clear();
			if (Succeeded(find))
			{
				foreach (ParseObject row in find.Result)
				{
					UserInfo user = new UserInfo();
					user.id = row.Get<string>("uid");
					user.score = row.Get<int>("score");
					user.firstName = row.ContainsKey("first_name") ? row.Get<string>("first_name") : null;
					user.lastName = row.ContainsKey("last_name") ? row.Get<string>("last_name") : null;
					list.Add(user);
					// Pictures load in separate coroutines that are not waited for, so the
					// callback runs before they arrive; a failed download leaves picture null.
					Run(LoadPicture(user));
				}
			}
			callback();
		}

		static IEnumerator LoadPicture(UserInfo user)
		{
			WWW www = new WWW(graphUrl + user.id + "/picture?type=large");
			yield return www;
			if (string.IsNullOrEmpty(www.error))
				user.SetPicture(www.texture);
		}

		public static void PostScore(int score, SocialSuccessCallback callback)
		{
			Run(DoPostScore(score, callback));
		}

		static IEnumerator DoPostScore(int score, SocialSuccessCallback callback)
		{
			FormUrlEncodedContent message = new FormUrlEncodedContent(new Dictionary<string, string> { { "message", "I scored " + score + " points!" } });
			Task<HttpResponseMessage> post = http.PostAsync(graphUrl + UserID + "/feed", message);
			while (!post.IsCompleted) yield return null;
			// True only when the request completed and the server answered with a 2xx status.
			callback(Succeeded(post) && post.Result.IsSuccessStatusCode);
		}
	}
}
