// Stand-in part of the anti-cheat plug-in: obscured values are written to and read from JSON as their plain values.
using System;
using System.Globalization;
using Newtonsoft.Json;

namespace CodeStage.AntiCheat.ObscuredTypes
{
	public class ObscuredConverter : JsonConverter
	{
		public override bool CanConvert(Type type) { return type == typeof(ObscuredInt) || type == typeof(ObscuredDouble); }

		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			if (value is ObscuredInt i) writer.WriteValue(i.GetDecrypted());
			else writer.WriteValue(((ObscuredDouble)value).GetDecrypted());
		}

		public override object ReadJson(JsonReader reader, Type type, object existing, JsonSerializer serializer)
		{
			if (reader.TokenType == JsonToken.Null) return Activator.CreateInstance(type);
			if (type == typeof(ObscuredInt)) return (ObscuredInt)Convert.ToInt32(reader.Value, CultureInfo.InvariantCulture);
			return (ObscuredDouble)Convert.ToDouble(reader.Value, CultureInfo.InvariantCulture);
		}
	}
}
