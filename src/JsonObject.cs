using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using System;
public class JsonObject
{
    private Dictionary<string, System.Object> innerDictionary;

    public JsonObject()
    {
        innerDictionary = new Dictionary<string, System.Object>();
    }

    public JsonObject(Dictionary<string, System.Object> dictionary)
    {
        // Keeps the caller's dictionary, not a copy, so Set writes through to it.
        innerDictionary = dictionary;
    }

    public string ObjectId
    {
        get
        {
            return Get<string>("objectId");
        }
    }

    public T Get<T>(string key)
    {
        if (innerDictionary.ContainsKey(key))
        {
            // A missing key gives default(T). The cast is direct, so a stored value of another
            // type throws InvalidCastException, e.g. a boxed long read as int.
            return (T)innerDictionary[key];
        }

        return default(T);
    }

    public void Set(string key, System.Object value)
    {
        innerDictionary[key] = value;
    }

    public DateTime GetJsonDateTime(string key)
    {
        if (innerDictionary.ContainsKey(key))
        {
            // Expects a JObject with an "iso" field, parsed by Convert.ToDateTime in the current
            // culture. A missing key gives DateTime.MinValue.
            return Convert.ToDateTime((innerDictionary[key] as JObject)["iso"].ToString());
        }

        return DateTime.MinValue;
    }

}
