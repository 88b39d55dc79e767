// Stand-in for the JSONObject class of the socket asset: a JSON value built with AddField and read with GetField/str; ToString gives JSON text.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Facebook.MiniJSON;

public class JSONObject
{
	public enum Type { NULL, STRING, NUMBER, OBJECT, ARRAY, BOOL }

	Type type;
	public string str;
	double n;
	bool b;
	readonly List<string> keys = new List<string>();
	readonly List<JSONObject> list = new List<JSONObject>();

	public JSONObject(Type t)
	{
		type = t;
	}

	public void AddField(string name, string val)
	{
		keys.Add(name);
		list.Add(new JSONObject(val == null ? Type.NULL : Type.STRING) { str = val });
	}

	// The code fills a STRING object with Add: it takes that string.
	public void Add(string val)
	{
		str = val;
	}

	public bool HasField(string name)
	{
		return keys.Contains(name);
	}

	public JSONObject GetField(string name)
	{
		int i = keys.IndexOf(name);
		return i < 0 ? null : list[i];
	}

	public override string ToString()
	{
		return Json.Serialize(ToValue());
	}

	// To and from the plain values that MiniJSON reads and writes.
	internal object ToValue()
	{
		switch (type) {
		case Type.STRING: return str;
		case Type.NUMBER: return n;
		case Type.BOOL: return b;
		case Type.OBJECT: return keys.Select((k, i) => new { k, i }).ToDictionary(p => p.k, p => list[p.i].ToValue());
		case Type.ARRAY: return list.Select(v => v.ToValue()).ToList();
		default: return null;
		}
	}

	internal static JSONObject FromValue(object value)
	{
		if (value is Dictionary<string, object> dict) {
			var obj = new JSONObject(Type.OBJECT);
			obj.keys.AddRange(dict.Keys);
			obj.list.AddRange(dict.Values.Select(FromValue));
			return obj;
		}
		if (value is List<object> items) {
			var arr = new JSONObject(Type.ARRAY);
			arr.list.AddRange(items.Select(FromValue));
			return arr;
		}
		if (value is string s)
			return new JSONObject(Type.STRING) { str = s };
		if (value is bool flag)
			return new JSONObject(Type.BOOL) { b = flag };
		if (value == null)
			return new JSONObject(Type.NULL);
		return new JSONObject(Type.NUMBER) { n = System.Convert.ToDouble(value, CultureInfo.InvariantCulture) };
	}
}
