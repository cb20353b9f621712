// Stand-in for the JSONObject plug-in (a JSON tree), written from its callers in GLib/GUtJs*.cs,
// GooglePlayIAB.cs and QUASANIAStoreIAP.cs. Parsing is handed on to System.Text.Json; text that is not JSON
// gives a NULL object. An OBJECT keeps its field names in keys and the values at the same index in list; an
// ARRAY keeps its items in list.
using System.Collections.Generic;
using System.Text.Json;

public class JSONObject
{
	public enum Type
	{
		NULL,
		STRING,
		NUMBER,
		OBJECT,
		ARRAY,
		BOOL,
	}

	public Type type = Type.NULL;
	public List<JSONObject> list = new List<JSONObject>();
	public List<string> keys = new List<string>();
	public string str;
	public double n;
	public bool b;

	public JSONObject()
	{
	}

	public JSONObject(string json)
	{
		if (string.IsNullOrEmpty(json)) return;
		try
		{
			using (JsonDocument doc = JsonDocument.Parse(json))
			{
				Read(doc.RootElement);
			}
		}
		catch (JsonException)
		{
			type = Type.NULL;
			list.Clear();
			keys.Clear();
		}
	}

	void Read(JsonElement e)
	{
		switch (e.ValueKind)
		{
			case JsonValueKind.Object:
				type = Type.OBJECT;
				foreach (JsonProperty p in e.EnumerateObject())
				{
					JSONObject child = new JSONObject();
					child.Read(p.Value);
					keys.Add(p.Name);
					list.Add(child);
				}
				break;
			case JsonValueKind.Array:
				type = Type.ARRAY;
				foreach (JsonElement item in e.EnumerateArray())
				{
					JSONObject child = new JSONObject();
					child.Read(item);
					list.Add(child);
				}
				break;
			case JsonValueKind.String:
				type = Type.STRING;
				str = e.GetString();
				break;
			case JsonValueKind.Number:
				type = Type.NUMBER;
				n = e.GetDouble();
				break;
			case JsonValueKind.True:
			case JsonValueKind.False:
				type = Type.BOOL;
				b = e.GetBoolean();
				break;
			default:
				type = Type.NULL;
				break;
		}
	}

	public bool IsString()
	{
		return type == Type.STRING;
	}

	public bool HasField(string name)
	{
		return keys.Contains(name);
	}

	// The value of the field, or null when this object has no such field.
	public JSONObject GetField(string name)
	{
		int i = keys.IndexOf(name);
		return (i >= 0) ? list[i] : null;
	}

	public void AddField(string name, bool val)
	{
		JSONObject o = new JSONObject();
		o.type = Type.BOOL;
		o.b = val;
		AddField(name, o);
	}

	public void AddField(string name, string val)
	{
		JSONObject o = new JSONObject();
		if (val != null)
		{
			o.type = Type.STRING;
			o.str = val;
		}
		AddField(name, o);
	}

	public void AddField(string name, float val)
	{
		JSONObject o = new JSONObject();
		o.type = Type.NUMBER;
		o.n = val;
		AddField(name, o);
	}

	public void AddField(string name, int val)
	{
		JSONObject o = new JSONObject();
		o.type = Type.NUMBER;
		o.n = val;
		AddField(name, o);
	}

	public void AddField(string name, long val)
	{
		JSONObject o = new JSONObject();
		o.type = Type.NUMBER;
		o.n = val;
		AddField(name, o);
	}

	// Adds a field, making this an OBJECT if it was NULL. A null value is added as a NULL object.
	public void AddField(string name, JSONObject obj)
	{
		if (type == Type.NULL) type = Type.OBJECT;
		keys.Add(name);
		list.Add((obj != null) ? obj : new JSONObject());
	}

	// True for any object (as `if (obj)`), false for null.
	public static implicit operator bool(JSONObject o)
	{
		return o != null;
	}
}
