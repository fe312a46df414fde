// Stand-in for Unity's PlayerPrefs: a JSON file in the save folder, read lazily, written on each change.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		class Store
		{
			public Dictionary<string, int> Ints = new Dictionary<string, int>();
			public Dictionary<string, float> Floats = new Dictionary<string, float>();
			public Dictionary<string, string> Strings = new Dictionary<string, string>();
		}
		static Store store;
		static string File { get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); } }

		static Store Data
		{
			get
			{
				if (store == null)
					store = System.IO.File.Exists(File) ? JsonConvert.DeserializeObject<Store>(System.IO.File.ReadAllText(File)) : new Store();
				return store;
			}
		}

		static T Get<T>(Dictionary<string, T> d, string key, T value) { return d.TryGetValue(key, out var v) ? v : value; }
		/// <summary>
		/// Each set writes the file at once, unlike Unity, which writes on Save or when the
		/// application quits.
		/// </summary>
		static void Set<T>(Dictionary<string, T> d, string key, T value) { DeleteKey(key); d[key] = value; Save(); }

		public static int GetInt(string key, int defaultValue = 0) { return Get(Data.Ints, key, defaultValue); }
		public static float GetFloat(string key, float defaultValue = 0f) { return Get(Data.Floats, key, defaultValue); }
		public static string GetString(string key, string defaultValue = "") { return Get(Data.Strings, key, defaultValue); }
		public static void SetInt(string key, int value) { Set(Data.Ints, key, value); }
		public static void SetFloat(string key, float value) { Set(Data.Floats, key, value); }
		public static void SetString(string key, string value) { Set(Data.Strings, key, value); }
		public static bool HasKey(string key) { return Data.Ints.ContainsKey(key) || Data.Floats.ContainsKey(key) || Data.Strings.ContainsKey(key); }
		public static void DeleteKey(string key) { Data.Ints.Remove(key); Data.Floats.Remove(key); Data.Strings.Remove(key); }
		public static void DeleteAll() { store = new Store(); Save(); }
		public static void Save() { if (store != null) System.IO.File.WriteAllText(File, JsonConvert.SerializeObject(store)); }
		internal static void Forget() { store = null; }
	}
}
