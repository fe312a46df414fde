// Stand-in for Unity's Resources, ScriptableObject and TextAsset: assets read from the Resources folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
		/// <summary>
		/// Here the new instance's empty fields are also filled from the Scenes rules before Awake
		/// and OnEnable, which Unity's CreateInstance does not do.
		/// </summary>
		public static ScriptableObject CreateInstance(Type type) { return Ready((ScriptableObject)Activator.CreateInstance(type, true)); }

		internal static ScriptableObject Ready(ScriptableObject so)
		{
			SceneFiller.Fill(so);
			Engine.Call(so, "Awake");
			Engine.Call(so, "OnEnable");
			return so;
		}
	}

	public class TextAsset : Object
	{
		readonly byte[] data;
		public TextAsset(string text) : this(System.Text.Encoding.UTF8.GetBytes(text)) { }
		internal TextAsset(byte[] data) { this.data = data; }
		public string text { get { return System.Text.Encoding.UTF8.GetString(data); } }
		public byte[] bytes { get { return data; } }
	}

	public static class Resources
	{
		static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();
		static Dictionary<string, Type> types;

		static string Root
		{
			get
			{
				var dir = Path.Combine(AppContext.BaseDirectory, "Resources");
				return Directory.Exists(dir) ? dir : Path.GetFullPath("Resources");
			}
		}

		static string File(string path, params string[] extensions)
		{
			return extensions.Select(e => Path.Combine(Root, path + e)).FirstOrDefault(System.IO.File.Exists);
		}

		internal static bool Exists(string path) { return File(path, ".json") != null; }

		internal static Type FindType(string name)
		{
			if (types == null)
			{
				types = new Dictionary<string, Type>();
				foreach (var t in typeof(Object).Assembly.GetTypes())
					if (!types.ContainsKey(t.Name) || t.Namespace == null) types[t.Name] = t;
			}
			return types.TryGetValue(name, out var r) ? r : null;
		}

		internal static Object Placeholder(Type type, string name)
		{
			// A concrete type with no file gets an empty instance carrying the name, where Unity's
			// Load returns null.
			try { var o = (Object)Activator.CreateInstance(type, true); o.name = name; return o; }
			catch (MissingMethodException) { return null; }
		}

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
		public static Object Load(string path, Type type)
		{
			if (loaded.TryGetValue(path, out var o) && o && type.IsInstanceOfType(o)) return o;
			var name = Path.GetFileName(path);
			var asset = type == typeof(Object) ? FindType(name) : type;
			string json = File(path, ".json"), text;
			if (json != null && asset != null && typeof(ScriptableObject).IsAssignableFrom(asset) && !asset.IsAbstract)
			{
				var so = (ScriptableObject)Activator.CreateInstance(asset, true);
				so.name = name;
				loaded[path] = so;
				JsonConvert.PopulateObject(System.IO.File.ReadAllText(json), so, Serial.Json);
				o = ScriptableObject.Ready(so);
			}
			else if (type.IsAssignableFrom(typeof(TextAsset)) && (text = File(path, ".txt", ".json", ".bytes", ".csv", ".xml")) != null)
				o = new TextAsset(System.IO.File.ReadAllBytes(text)) { name = name };
			else if (type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type) && !type.IsAbstract)
			{
				// A path with no asset still gives a new object here, carrying the components that
				// Scenes.PrefabComponents lists, where Unity returns null.
				var go = new GameObject(name, true);
				foreach (var c in Scenes.PrefabComponents(path))
					if (c.StartsWith("tag:")) go.tag = c.Substring(4);
					else if (FindType(c) != null) go.AddComponent(FindType(c));
				o = type == typeof(GameObject) || type == typeof(Object) ? go : go.GetComponent(type) ?? go.AddComponent(type);
			}
			else if (!type.IsAbstract && !typeof(ScriptableObject).IsAssignableFrom(type)) o = Placeholder(type, name);
			else return null;
			return loaded[path] = o;
		}

		public static T[] LoadAll<T>(string path) where T : Object { return LoadAll(path, typeof(T)).Cast<T>().ToArray(); }
		public static Object[] LoadAll(string path, Type type)
		{
			var dir = Path.Combine(Root, path);
			if (!Directory.Exists(dir)) return new Object[0];
			return Directory.GetFiles(dir).Select(Path.GetFileNameWithoutExtension).Distinct().OrderBy(n => n)
				.Select(n => Load(path + "/" + n, type)).Where(o => o != null).ToArray();
		}

		public static void UnloadAsset(Object assetToUnload)
		{
			// This only forgets the cached entry, so the next Load builds a new object, where
			// Unity frees the asset's memory.
			foreach (var key in loaded.Where(p => p.Value == assetToUnload).Select(p => p.Key).ToList()) loaded.Remove(key);
		}

		internal static void Clear() { loaded.Clear(); }
	}
}
