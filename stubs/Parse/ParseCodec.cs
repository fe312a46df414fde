// Stand-in for the Parse .NET SDK: the JSON shape of values on the wire (dates and pointers as
// {"__type": ...} objects, as the Parse REST format has them) and the conversions Get<T> makes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Parse
{
	internal static class ParseCodec
	{
		public static JToken Encode(object value)
		{
			switch (value)
			{
				case null: return JValue.CreateNull();
				case JToken token: return token.DeepClone();
				case DateTime date: return new JObject { ["__type"] = "Date", ["iso"] = date.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffZ", CultureInfo.InvariantCulture) };
				case ParseObject obj: return new JObject { ["__type"] = "Pointer", ["className"] = obj.ClassName, ["objectId"] = obj.ObjectId };
				case string text: return new JValue(text);
				case IDictionary dict:
					var json = new JObject();
					foreach (DictionaryEntry entry in dict)
						json[(string)entry.Key] = Encode(entry.Value);
					return json;
				case IEnumerable list: return new JArray(list.Cast<object>().Select(Encode));
				default: return JToken.FromObject(value);
			}
		}

		public static object Decode(JToken token)
		{
			if (token is JArray array)
				return array.Select(Decode).ToList();
			if (!(token is JObject json))
				return ((JValue)token).Value;
			// Only Date and Pointer are decoded here, and other __type objects such as Bytes, File
			// or GeoPoint stay plain dictionaries. The Parse SDK turns those into their own types.
			switch ((string)json["__type"])
			{
				case "Date": return DateTime.Parse((string)json["iso"], CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
				case "Pointer": return ParseObject.FromJson((string)json["className"], json);
				default: return json.Properties().ToDictionary(p => p.Name, p => Decode(p.Value));
			}
		}

		public static bool TryConvert<T>(object value, out T result)
		{
			if (value is JToken token)
				value = Decode(token);
			result = default(T);
			if (value == null)
				return !typeof(T).IsValueType || Nullable.GetUnderlyingType(typeof(T)) != null;
			if (value is T same)
			{
				result = same;
				return true;
			}
			try
			{
				result = value is IConvertible && typeof(IConvertible).IsAssignableFrom(typeof(T))
					? (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture)
					: Encode(value).ToObject<T>();
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>Order of two stored values, or null when they cannot be compared.</summary>
		public static int? Compare(object a, object b)
		{
			if (a is ParseObject pa && b is ParseObject pb)
				return pa.ObjectId == pb.ObjectId ? 0 : (int?)null;
			if (IsNumber(a) && IsNumber(b))
				return Convert.ToDouble(a).CompareTo(Convert.ToDouble(b));
			if (a != null && b != null && a.GetType() == b.GetType() && a is IComparable comparable)
				return comparable.CompareTo(b);
			return Equals(a, b) ? 0 : (int?)null;
		}

		static bool IsNumber(object value)
		{
			return value is IConvertible && !(value is string || value is bool || value is DateTime || value is char);
		}
	}
}
