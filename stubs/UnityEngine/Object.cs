// Stand-in for Unity's Object: identity, names, Destroy, Instantiate and FindObjectOfType.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	[Flags]
	public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSave = 52, HideAndDontSave = 61 }

	public class Object
	{
		static int lastId;
		readonly int id = ++lastId;
		string nameField = "";
		internal bool destroyed;

		public HideFlags hideFlags { get; set; }

		public string name
		{
			get { return this is Component c ? c.gameObject.name : nameField; }
			set { if (this is Component c) c.gameObject.name = value; else nameField = value; }
		}

		public int GetInstanceID() { return id; }
		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		static bool Dead(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
		public static bool operator ==(Object a, Object b) { return Dead(a) ? Dead(b) : !Dead(b) && ReferenceEquals(a, b); }
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !Dead(o); }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t)
		{
			if (Dead(obj)) return;
			if (t > 0) Engine.timedDestroy.Add(new KeyValuePair<float, Object>(Time.time + t, obj));
			else if (!Engine.pendingDestroy.Contains(obj)) Engine.pendingDestroy.Add(obj);
		}
		public static void DestroyImmediate(Object obj) { Engine.DestroyNow(obj); }

		public static void DontDestroyOnLoad(Object target)
		{
			var go = target as GameObject ?? (target as Component)?.gameObject;
			// A child object marks its whole root as kept here, whereas Unity only accepts root
			// objects (or their components) and warns otherwise.
			if (go != null) go.transform.root.gameObject.keep = true;
		}

		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }
		public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }
		public static Object[] FindObjectsOfType(Type type)
		{
			var found = new List<Object>();
			foreach (var go in Engine.objects)
				if (go.activeInHierarchy)
				{
					if (type.IsInstanceOfType(go)) found.Add(go);
					foreach (var c in go.components) if (type.IsInstanceOfType(c) && !c.destroyed) found.Add(c);
				}
			return found.ToArray();
		}

		public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null, false, null); }
		public static T Instantiate<T>(T original, Transform parent) where T : Object { return Instantiate(original, parent, false); }
		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
		{
			return (T)Clone(original, parent, worldPositionStays, null);
		}
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			return Instantiate(original, position, rotation, null);
		}
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
		{
			return (T)Clone(original, parent, true, t => { t.position = position; t.rotation = rotation; });
		}
		public static Object Instantiate(Object original) { return Clone(original, null, false, null); }

		// Copies the object (a GameObject with its children and components), remapping references
		// inside the copied hierarchy to the copies; serialized fields are copied as Unity does.
		static Object Clone(Object original, Transform parent, bool worldStays, Action<Transform> place)
		{
			if (Dead(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			if (original is ScriptableObject so)
			{
				var copy = (ScriptableObject)Activator.CreateInstance(so.GetType(), true);
				Serial.CopyFields(so, copy, new Dictionary<object, object>());
				copy.name = so.name + "(Clone)";
				return copy;
			}
			// Any Object that is neither a ScriptableObject, a GameObject nor a Component fails
			// this cast here, unlike Unity, which can also copy assets such as materials.
			var source = original as GameObject ?? ((Component)original).gameObject;
			var map = new Dictionary<object, object>();
			Engine.suspend++;
			GameObject root;
			try
			{
				root = CopyTree(source, map);
				root.name = source.name + "(Clone)";
				foreach (var pair in map.ToArray())
					if (pair.Key is Component c && !(c is Transform)) Serial.CopyFields(c, pair.Value, map);
				if (parent != null) root.transform.SetParent(parent, worldStays);
				else if (place == null) { root.transform.localPosition = source.transform.position; root.transform.localRotation = source.transform.rotation; }
				if (place != null) place(root.transform);
			}
			finally { Engine.Resume(); }
			return original is GameObject ? root : (Object)map[original];
		}

		static GameObject CopyTree(GameObject src, Dictionary<object, object> map)
		{
			var go = new GameObject(src.name) { tag = src.tag, layer = src.layer };
			go.activeSelf = src.activeSelf;
			map[src] = go;
			map[src.transform] = go.transform;
			go.transform.localPosition = src.transform.localPosition;
			go.transform.localRotation = src.transform.localRotation;
			go.transform.localScale = src.transform.localScale;
			foreach (var c in src.components)
				if (!(c is Transform)) map[c] = go.AddRaw(c.GetType(), c is Behaviour b && b.enabledField);
			foreach (var t in src.transform.children) CopyTree(t.gameObject, map).transform.SetParent(go.transform, false);
			return go;
		}
	}
}
