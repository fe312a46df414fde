// Stand-in for the Parse .NET SDK: a stored object of a class, saved to Parse.LocalServer.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace Parse
{
	public class ParseObject
	{
		readonly Dictionary<string, object> data = new Dictionary<string, object>();
		readonly HashSet<string> changedKeys = new HashSet<string>();

		public ParseObject(string className)
		{
			ClassName = className;
		}

		public string ClassName { get; private set; }
		public string ObjectId { get; private set; }

		public object this[string key]
		{
			get { return data[key]; }
			set
			{
				data[key] = value;
				changedKeys.Add(key);
			}
		}

		public T Get<T>(string key)
		{
			T value;
			if (!TryGetValue(key, out value))
				throw data.ContainsKey(key) ? new InvalidCastException(key) : (Exception)new KeyNotFoundException(key);
			return value;
		}

		public bool TryGetValue<T>(string key, out T value)
		{
			object stored;
			if (data.TryGetValue(key, out stored))
				return ParseCodec.TryConvert(stored, out value);
			value = default(T);
			return false;
		}

		/// <summary>Sends the keys set since the last save; a new object gets its id here.</summary>
		public Task SaveAsync()
		{
			return LocalServer.Run(() =>
			{
				var changes = new JObject(changedKeys.Select(k => new JProperty(k, ParseCodec.Encode(data[k]))));
				Apply(LocalServer.SaveObject(ClassName, ObjectId, changes, ParseUser.CurrentUser?.SessionToken));
				changedKeys.Clear();
				return this;
			});
		}

		public static ParseQuery<ParseObject> GetQuery(string className)
		{
			return new ParseQuery<ParseObject>(className);
		}

		public static T CreateWithoutData<T>(string objectId) where T : ParseObject
		{
			// Only ParseUser gets a class name here, and any other T gets a null class name. The
			// Parse SDK takes the name from a registered subclass's ParseClassName attribute.
			return (T)Create(typeof(T) == typeof(ParseUser) ? "_User" : null, objectId);
		}

		static ParseObject Create(string className, string objectId)
		{
			ParseObject obj = className == "_User" ? new ParseUser() : new ParseObject(className);
			obj.ObjectId = objectId;
			return obj;
		}

		internal static ParseObject FromJson(string className, JObject json)
		{
			ParseObject obj = Create(className, (string)json["objectId"]);
			obj.Apply(json);
			return obj;
		}

		internal void Apply(JObject json)
		{
			foreach (JProperty property in json.Properties())
			{
				object value = ParseCodec.Decode(property.Value);
				switch (property.Name)
				{
					case "__type": case "className": break;
					case "objectId": ObjectId = (string)value; break;
					default: data[property.Name] = value; break;
				}
			}
		}

		internal JObject ToJson()
		{
			var json = (JObject)ParseCodec.Encode(data);
			json["objectId"] = ObjectId;
			return json;
		}
	}
}
