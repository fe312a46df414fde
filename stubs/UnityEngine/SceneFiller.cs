// Stand-in for the scene files' serialized data: serialized fields, copying them (Instantiate),
// reading them from JSON (Resources) and filling the references a scene would have set.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
	internal static class Serial
	{
		static readonly Dictionary<(Type, bool), FieldInfo[]> cache = new Dictionary<(Type, bool), FieldInfo[]>();

		// Unity's serialized fields; with all, every field of an engine or plug-in stand-in type as well.
		internal static FieldInfo[] Fields(Type t, bool all = false)
		{
			if (cache.TryGetValue((t, all), out var r)) return r;
			var list = new List<FieldInfo>();
			// Fields of types Unity won't serialize, such as dictionaries, still count here, and
			// only delegate fields are left out.
			for (var b = t; b != null && b != typeof(object) && b != typeof(Object) && b != typeof(Component) && b != typeof(Behaviour) && b != typeof(MonoBehaviour) && b != typeof(ScriptableObject); b = b.BaseType)
				foreach (var f in b.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!typeof(Delegate).IsAssignableFrom(f.FieldType) && (all && b.Namespace != null
						|| !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), false))))
						list.Add(f);
			return cache[(t, all)] = list.ToArray();
		}

		internal static bool IsData(Type t) { return t.IsClass && t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly == typeof(Object).Assembly && !typeof(Object).IsAssignableFrom(t); }
		internal static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }

		internal static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth = 0)
		{
			foreach (var f in Fields(src.GetType(), src is Object)) f.SetValue(dst, CopyValue(f.GetValue(src), map, depth));
		}

		static object CopyValue(object v, Dictionary<object, object> map, int depth)
		{
			// A null field of a serializable class stays null in the copy, where Unity's
			// serializer gives the copy a fresh instance.
			if (v == null || v is string || v.GetType().IsValueType) return v;
			if (v is Object) return map.TryGetValue(v, out var n) ? n : v;
			if (v is Array a)
			{
				var copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) copy.SetValue(CopyValue(a.GetValue(i), map, depth), i);
				return copy;
			}
			if (IsList(v.GetType()))
			{
				var list = (IList)Activator.CreateInstance(v.GetType());
				foreach (var e in (IList)v) list.Add(CopyValue(e, map, depth));
				return list;
			}
			if (!IsData(v.GetType()) || depth > 7) return v;
			var o = Activator.CreateInstance(v.GetType(), true);
			CopyFields(v, o, map, depth + 1);
			return o;
		}

		// Reads Resources JSON into serialized fields; a string names another resource by its path.
		internal static readonly JsonSerializerSettings Json = new JsonSerializerSettings
		{
			ContractResolver = new Resolver(),
			ObjectCreationHandling = ObjectCreationHandling.Replace,
			Converters = { new ResourceConverter() }
		};

		class Resolver : DefaultContractResolver
		{
			protected override List<MemberInfo> GetSerializableMembers(Type t)
			{
				return typeof(Object).IsAssignableFrom(t) || IsData(t) ? Fields(t).Cast<MemberInfo>().ToList() : base.GetSerializableMembers(t);
			}
			protected override JsonProperty CreateProperty(MemberInfo m, MemberSerialization ms)
			{
				var p = base.CreateProperty(m, ms);
				p.Readable = p.Writable = true;
				return p;
			}
		}

		class ResourceConverter : JsonConverter
		{
			public override bool CanConvert(Type t) { return typeof(Object).IsAssignableFrom(t); }
			public override bool CanWrite { get { return false; } }
			public override void WriteJson(JsonWriter w, object v, JsonSerializer s) { }
			public override object ReadJson(JsonReader r, Type t, object existing, JsonSerializer s)
			{
				if (r.TokenType == JsonToken.String) return Resources.Load((string)r.Value, t);
				var token = JToken.ReadFrom(r);
				if (token.Type != JTokenType.Object || !typeof(ScriptableObject).IsAssignableFrom(t)) return null;
				var so = (ScriptableObject)Activator.CreateInstance(token["$type"] is JToken k ? Resources.FindType((string)k) : t, true);
				s.Populate(token.CreateReader(), so);
				return ScriptableObject.Ready(so);
			}
		}
	}

	internal static class SceneFiller
	{
		internal static readonly List<Component> chain = new List<Component>();

		/// <summary>
		/// Unity never fills empty fields like this; here each empty serialized field of the target
		/// gets a value from the Scenes rules or a newly made object.
		/// </summary>
		internal static void Fill(Object target)
		{
			var c = target as Component;
			if (c != null) chain.Add(c);
			try { FillData(target, target.GetType(), c?.gameObject, 0); }
			finally { if (c != null) chain.Remove(c); }
			if (c != null && c.GetType().Name == Scenes.PoolsOwner) Scenes.AddPools(c.gameObject);
			if (c != null) Scenes.AddToContainers(c);
			if (c != null) Scenes.AddPopUpTexts(c);
			if (c != null) Scenes.AddButtons(c);
		}

		static void FillData(object target, Type type, GameObject owner, int depth)
		{
			foreach (var f in Serial.Fields(type))
			{
				var rule = Scenes.Rule(type, f.Name);
				var cur = f.GetValue(target);
				if (f.FieldType.IsInstanceOfType(rule)) f.SetValue(target, rule);
				else if (cur is ICollection col ? col.Count == 0 && rule != null : cur == null || cur is Object o && !o)
				{
					try
					{
						var v = Make(f.FieldType, f.Name, owner, rule, depth);
						if (v != null) f.SetValue(target, v);
					}
					catch (Exception e) { Debug.LogException(e.InnerException ?? e); }
				}
				else if (cur != null && Serial.IsData(cur.GetType()) && depth < 7) FillData(cur, cur.GetType(), owner, depth + 1);
			}
		}

		static object Make(Type t, string name, GameObject owner, object rule, int depth)
		{
			var et = t.IsArray ? t.GetElementType() : Serial.IsList(t) ? t.GetGenericArguments()[0] : null;
			if (rule is string json && !typeof(Object).IsAssignableFrom(et ?? t)) return JsonConvert.DeserializeObject(json, t, Serial.Json);
			if (et != null)
			{
				var items = rule is string path ? Resources.LoadAll(path, et).Cast<object>().ToList() : new List<object>();
				for (int i = 0; rule is int n && i < n; i++) items.Add(Make(et, name + "[" + i + "]", owner, null, depth + 1));
				foreach (var e in rule as string[] ?? new string[0])
					items.Add(et.IsEnum ? Enum.Parse(et, e) : et == typeof(string) ? e : Resources.FindType(e) is Type k && et.IsAssignableFrom(k)
						? Make(k, e, owner, null, depth + 1) : Make(et, name + "[" + items.Count + "]", owner, e, depth + 1));
				var a = Array.CreateInstance(et, items.Count);
				for (int i = 0; i < items.Count; i++) if (items[i] != null) a.SetValue(items[i], i);
				if (t.IsArray) return a;
				var list = (IList)Activator.CreateInstance(t);
				foreach (var e in a) list.Add(e);
				return list;
			}
			if (t == typeof(string)) return "";
			if (rule is string res && typeof(Object).IsAssignableFrom(t)) return Resources.Load(res, t);
			if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t))
			{
				if (t.IsAbstract && Scenes.Concrete.TryGetValue(t.Name, out var kind)) t = Resources.FindType(kind) ?? t;
				if (owner == null || t.IsAbstract) return null;
				if (rule == Scenes.Self) return t == typeof(GameObject) ? owner : owner.GetComponent(t) ?? owner.AddComponent(t);
				if (t != typeof(GameObject))
				{
					var built = chain.LastOrDefault(c => t.IsInstanceOfType(c));
					if (built != null) return built;
					var single = Singleton(t);
					if (single != null) return single;
				}
				var go = new GameObject(name, Scenes.PrefabSuffixes.Any(name.EndsWith));
				if (!go.isAsset) go.transform.SetParent(owner.transform, false);
				foreach (var c in rule as string[] ?? new string[0]) if (go.AddComponent(Resources.FindType(c)) is Component k && t.IsInstanceOfType(k)) return k;
				if (rule is Vector3 scale) go.transform.localScale = scale;
				if (t == typeof(GameObject)) return go;
				for (var b = t; b != null; b = b.BaseType) if (Scenes.InactiveTypes.Contains(b.Name)) go.SetActive(false);
				return t == typeof(Transform) ? go.transform : go.AddComponent(t);
			}
			if (typeof(ScriptableObject).IsAssignableFrom(t))
				return Resources.Exists("Settings/" + t.Name) ? Resources.Load("Settings/" + t.Name, t) : null;
			if (typeof(Object).IsAssignableFrom(t))
				return t.IsAbstract ? null : Resources.Placeholder(t, name);
			if (!Serial.IsData(t) || t.IsAbstract || depth >= 7 || t.GetConstructor(Type.EmptyTypes) == null) return null;
			var data = Activator.CreateInstance(t);
			FillData(data, t, owner, depth + 1);
			return data;
		}

		static Object Singleton(Type t)
		{
			for (var b = t.BaseType; b != null; b = b.BaseType)
				if (b.IsGenericType && b.GetGenericTypeDefinition().Name == "MonoSingleton`1")
				{
					var v = b.GetProperty("Instance").GetValue(null) as Object;
					return t.IsInstanceOfType(v) ? v : null;
				}
			return null;
		}
	}
}
