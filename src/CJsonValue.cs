/*
 * Wraps a JSON text, parsed once with MiniJSON's Json.Deserialize, and gives typed reads from its
 * top level: by index when the root is an array and by key when it is an object. Each getter
 * fetches a raw value through _GetValue, which returns null for any absent entry. It then passes
 * that value to Cast, which turns null into default(T) and converts numbers, booleans and strings
 * with Convert. The original text is kept unchanged and returned by ToString.
 */
using System;
using System.Collections.Generic;
using MiniJSON;

public class CJsonValue
{
    private string m_sJson;
    private object m_sJsonObj;
    public CJsonValue()
    {
        // Parsing "{}" makes a new instance start as an empty object, so key lookups find nothing
        // and index lookups see an empty list.
        m_sJson = "{}";
        m_sJsonObj = Json.Deserialize(m_sJson);
    }
    public CJsonValue(string sJson)
    {
        m_sJson = sJson;
        m_sJsonObj = Json.Deserialize(m_sJson);
    }

    public T Get<T>(int index)
    {
        return Cast<T>(_GetValue(index));
    }

    public T Get<T>(string key)
    {
        return Cast<T>(_GetValue(key));
    }

    public T Get<T>(string key, T def)
    {
        T val = Cast<T>(_GetValue(key));
        if (val == null)
        {
            return def;
        }
        return val;
    }

    public List<object> GetList()
    {
        return GetList(m_sJsonObj);
    }

    public static List<object> GetList(object jsonObj)
    {
        // The `as` cast returns the parsed list itself, so edits through it change this value's
        // data; any non-list input, including an object root, gets a fresh empty list instead.
        if (jsonObj != null && jsonObj is List<object>)
        {
            return jsonObj as List<object>;
        }
        return new List<object>();
    }

    public Dictionary<string, object> GetMap()
    {
        return GetMap(m_sJsonObj);
    }

    public static Dictionary<string, object> GetMap(object jsonObj)
    {
        if (jsonObj != null && jsonObj is Dictionary<string, object>)
        {
            return jsonObj as Dictionary<string, object>;
        }
        return new Dictionary<string, object>();
    }

    private object _GetValue(int index)
    {
        List<object> jsObj = GetList();
        // Only the upper bound is checked: an index at or past Count gives null, which Cast then
        // turns into default(T).
        if (index < jsObj.Count)
        {
            return jsObj[index];
        }
        return null;
    }

    private object _GetValue(string key)
    {
        Dictionary<string, object> jsObj = GetMap();
        if(jsObj.ContainsKey(key))
        {
            return jsObj[key];
        }
        return null;
    }

    public object this[string key]
    {
        get
        {
            return _GetValue(key);
        }
    }

    private T Cast<T>(object obj)
    {
        if (obj == null) {  return default(T); }

        // Dispatch is on the simple type name, so only Int32, Int64, Double, Boolean and String
        // are converted; Convert rounds to nearest even, so a stored 2.5 read as Int32 gives 2 and
        // 3.5 gives 4.
        switch (typeof(T).Name)
        {
            case "Int32":
                return (T)(object)Convert.ToInt32(obj);
            case "Int64":
                return (T)(object)Convert.ToInt64(obj);
            case "Double":
                return (T)(object)Convert.ToDouble(obj);
            case "Boolean":
                return (T)(object)Convert.ToBoolean(obj);
            case "String":
                return (T)(object)obj.ToString();
            default:
                // Any other T needs the stored object to already be of that type, for example
                // Dictionary<string, object> for a nested JSON object.
                return (T)obj;
        }
    }

    public override string ToString()
    {
        return m_sJson;
    }
}
