// Stand-in for the Parse .NET SDK: objects, queries, cloud functions and files over the Parse REST API of the server named by the setting PARSE_SERVER.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Facebook.MiniJSON;

namespace Parse
{
	public static class ParseClient
	{
		static readonly HttpClient http = new HttpClient();
		static string applicationId, dotnetKey;

		public static void Initialize(string applicationId, string dotnetKey)
		{
			ParseClient.applicationId = applicationId;
			ParseClient.dotnetKey = dotnetKey;
		}

		static string Server {
			get {
				string url = Environment.GetEnvironmentVariable("PARSE_SERVER");
				url = string.IsNullOrEmpty(url) ? "http://127.0.0.1:1002/parse/" : url;
				return url.EndsWith("/") ? url : url + "/";
			}
		}

		// One REST call: answers the server's JSON object, or faults with a ParseException.
		internal static async Task<Dictionary<string, object>> Request(HttpMethod method, string path, object body)
		{
			var request = new HttpRequestMessage(method, Server + path);
			if (applicationId != null)
				request.Headers.Add("X-Parse-Application-Id", applicationId);
			if (dotnetKey != null)
				request.Headers.Add("X-Parse-Windows-Key", dotnetKey);
			if (body != null)
				request.Content = new StringContent(Json.Serialize(body), Encoding.UTF8, "application/json");
			HttpResponseMessage response;
			string text;
			try {
				response = await http.SendAsync(request).ConfigureAwait(false);
				text = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
			} catch (Exception e) when (e is HttpRequestException || e is TaskCanceledException) {
				throw new ParseException(ParseException.ErrorCode.ConnectionFailed, e.Message);
			}
			var answer = Decode(Json.Deserialize(text)) as Dictionary<string, object>;
			if (response.IsSuccessStatusCode && answer != null)
				return answer;
			object code = null, error = null;
			answer?.TryGetValue("code", out code);
			answer?.TryGetValue("error", out error);
			// The Parse SDK's ErrorCode names many more codes; this stub names only two, so any
			// other code from the server, or 1 when it sends none, becomes an unnamed value.
			throw new ParseException((ParseException.ErrorCode)Convert.ToInt32(code ?? 1), (string)error ?? text);
		}

		// Turns each {"__type":"File"} in decoded JSON into a ParseFile.
		static object Decode(object value)
		{
			// Only File is turned into an object here; the Parse SDK also decodes Date, Pointer
			// and other __type values, which this stub leaves as dictionaries.
			var dict = value as Dictionary<string, object>;
			if (dict != null && dict.TryGetValue("__type", out object type) && (string)type == "File")
				return new ParseFile(new Uri((string)dict["url"]));
			if (dict != null)
				foreach (var key in dict.Keys.ToList())
					dict[key] = Decode(dict[key]);
			var list = value as List<object>;
			for (int i = 0; list != null && i < list.Count; i++)
				list[i] = Decode(list[i]);
			return value;
		}

		internal static T ConvertTo<T>(object value)
		{
			return value is T t ? t : (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
		}
	}

	public class ParseObject
	{
		readonly string className;
		readonly Dictionary<string, object> fields = new Dictionary<string, object>();
		string objectId;

		public ParseObject(string className)
		{
			this.className = className;
		}

		public static ParseQuery<ParseObject> GetQuery(string className)
		{
			return new ParseQuery<ParseObject>(className);
		}

		public object this[string key] {
			get { return fields[key]; }
			set { fields[key] = value; }
		}

		public void Add(string key, object value)
		{
			fields.Add(key, value);
		}

		public T Get<T>(string key)
		{
			return ParseClient.ConvertTo<T>(fields[key]);
		}

		public bool ContainsKey(string key)
		{
			return fields.ContainsKey(key);
		}

		public ICollection<string> Keys { get { return fields.Keys; } }

		public DateTime? CreatedAt { get; private set; }

		public async Task SaveAsync()
		{
			string path = "classes/" + className + (objectId == null ? "" : "/" + objectId);
			Merge(await ParseClient.Request(objectId == null ? HttpMethod.Post : HttpMethod.Put, path, fields).ConfigureAwait(false));
		}

		// Takes in a row or a save answer from the server.
		internal void Merge(Dictionary<string, object> row)
		{
			// The server's updatedAt is dropped here, while the Parse SDK's ParseObject keeps it
			// as UpdatedAt.
			foreach (var pair in row) {
				if (pair.Key == "objectId")
					objectId = (string)pair.Value;
				else if (pair.Key == "createdAt")
					CreatedAt = DateTime.Parse((string)pair.Value, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal);
				else if (pair.Key != "updatedAt")
					fields[pair.Key] = pair.Value;
			}
		}
	}

	public class ParseQuery<T> where T : ParseObject
	{
		readonly string className;
		Dictionary<string, object> where = new Dictionary<string, object>();
		string order;
		int limit = -1;

		internal ParseQuery(string className)
		{
			this.className = className;
		}

		ParseQuery<T> With(Action<ParseQuery<T>> change)
		{
			var query = (ParseQuery<T>)MemberwiseClone();
			query.where = new Dictionary<string, object>(where);
			change(query);
			return query;
		}

		public ParseQuery<T> WhereEqualTo(string key, object value)
		{
			return With(q => q.where[key] = value);
		}

		public ParseQuery<T> WhereContainedIn<TIn>(string key, IEnumerable<TIn> values)
		{
			return With(q => q.where[key] = new Dictionary<string, object> { { "$in", values.Cast<object>().ToList() } });
		}

		public ParseQuery<T> Or(ParseQuery<T> other)
		{
			return With(q => q.where = new Dictionary<string, object> { { "$or", new List<object> { where, other.where } } });
		}

		public ParseQuery<T> Limit(int count)
		{
			return With(q => q.limit = count);
		}

		public ParseQuery<T> OrderByDescending(string key)
		{
			return With(q => q.order = "-" + key);
		}

		public async Task<IEnumerable<T>> FindAsync()
		{
			string query = "?where=" + Uri.EscapeDataString(Json.Serialize(where))
				+ (order == null ? "" : "&order=" + Uri.EscapeDataString(order)) + (limit < 0 ? "" : "&limit=" + limit);
			var answer = await ParseClient.Request(HttpMethod.Get, "classes/" + className + query, null).ConfigureAwait(false);
			return ((List<object>)answer["results"]).Select(row => {
				var obj = new ParseObject(className);
				obj.Merge((Dictionary<string, object>)row);
				return (T)obj;
			}).ToList();
		}

		public async Task<T> FirstAsync()
		{
			T first = (await Limit(1).FindAsync().ConfigureAwait(false)).FirstOrDefault();
			if (first == null)
				throw new ParseException(ParseException.ErrorCode.ObjectNotFound, "No results matched the query.");
			return first;
		}
	}

	public static class ParseCloud
	{
		public static async Task<T> CallFunctionAsync<T>(string name, IDictionary<string, object> parameters)
		{
			var answer = await ParseClient.Request(HttpMethod.Post, "functions/" + name, parameters).ConfigureAwait(false);
			return ParseClient.ConvertTo<T>(answer["result"]);
		}
	}

	public class ParseFile
	{
		public Uri Url { get; private set; }

		internal ParseFile(Uri url)
		{
			Url = url;
		}
	}

	public class ParseException : Exception
	{
		public enum ErrorCode { ConnectionFailed = 100, ObjectNotFound = 101 }

		public ErrorCode Code { get; private set; }

		public ParseException(ErrorCode code, string message) : base(message)
		{
			Code = code;
		}
	}
}
