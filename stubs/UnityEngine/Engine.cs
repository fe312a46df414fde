// Stand-in for the Unity engine's player loop: object registry, event calls and the frame step.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Engine
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
		internal static readonly List<MonoBehaviour> held = new List<MonoBehaviour>();
		internal static readonly List<Object> pendingDestroy = new List<Object>();
		internal static readonly List<KeyValuePair<float, Object>> timedDestroy = new List<KeyValuePair<float, Object>>();
		internal static int suspend;
		static float fixedTime;
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

		internal static MethodInfo Method(Type t, string name, int args = 0)
		{
			if (methods.TryGetValue((t, name), out var m)) return m;
			for (var b = t; m == null && b != null && b != typeof(MonoBehaviour) && b != typeof(ScriptableObject); b = b.BaseType)
				foreach (var c in b.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (c.Name == name && c.GetParameters().Length == args && !c.IsGenericMethodDefinition) { m = c; break; }
			return methods[(t, name)] = m;
		}

		// Calls an event method found by name, as Unity does; an exception is logged and the frame goes on.
		internal static object Call(object target, string name, params object[] args)
		{
			var m = Method(target.GetType(), name, args.Length);
			if (m == null) return null;
			try { return m.Invoke(target, args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
			catch (Exception e) { Debug.LogException(e); }
			return null;
		}

		internal static void Register(GameObject go) { if (!go.isAsset) objects.Add(go); }

		// Awake (once) and OnEnable of a behaviour that has become active and enabled.
		internal static void Activate(MonoBehaviour b)
		{
			if (b.held || !b.gameObject.activeInHierarchy) return;
			if (!b.awoken)
			{
				b.awoken = true;
				behaviours.Add(b);
				Call(b, "Awake");
				if (b.destroyed) return;
			}
			if (b.enabledField && !b.onEnabled && b.gameObject.activeInHierarchy)
			{
				b.onEnabled = true;
				Call(b, "OnEnable");
				if (!b.started && !pendingStart.Contains(b)) pendingStart.Add(b);
			}
		}

		internal static void Deactivate(MonoBehaviour b, bool stopCoroutines)
		{
			if (stopCoroutines) b.StopAllCoroutines();
			if (!b.onEnabled) return;
			b.onEnabled = false;
			Call(b, "OnDisable");
		}

		internal static void SetTreeActive(GameObject go, bool on)
		{
			foreach (var c in go.components.ToArray())
				if (c is MonoBehaviour b && !b.destroyed) { if (on) Activate(b); else Deactivate(b, true); }
			foreach (var t in go.transform.children.ToArray())
				if (t.gameObject.activeSelf) SetTreeActive(t.gameObject, on);
		}

		// Runs the Awake and OnEnable calls held back while a scene or a copy was being built.
		internal static void Resume()
		{
			if (--suspend > 0) return;
			var list = held.ToArray();
			held.Clear();
			foreach (var b in list) b.held = false;
			foreach (var b in list) if (!b.destroyed) Activate(b);
		}

		/// <summary>
		/// A destroyed ScriptableObject gets only OnDisable here; Unity also calls its OnDestroy.
		/// </summary>
		internal static void DestroyNow(Object o)
		{
			if (o == null) return;
			if (o is GameObject go)
			{
				if (go.activeInHierarchy) SetTreeActive(go, false);
				DestroyTree(go);
				go.transform.parentField?.children.Remove(go.transform);
			}
			else if (o is Component c)
			{
				if (c is Transform) { DestroyNow(c.gameObject); return; }
				if (c is MonoBehaviour b) { Deactivate(b, true); if (b.awoken) Call(b, "OnDestroy"); }
				c.gameObject.components.Remove(c);
				c.destroyed = true;
			}
			else { if (o is ScriptableObject) Call(o, "OnDisable"); o.destroyed = true; }
		}

		static void DestroyTree(GameObject go)
		{
			foreach (var t in go.transform.children.ToArray()) DestroyTree(t.gameObject);
			foreach (var c in go.components.ToArray())
				if (c is MonoBehaviour b && b.awoken && !b.destroyed) { b.StopAllCoroutines(); Call(b, "OnDestroy"); }
			foreach (var c in go.components) c.destroyed = true;
			go.destroyed = true;
			objects.Remove(go);
		}

		static void Each(string name)
		{
			foreach (var b in behaviours.ToArray())
				if (!b.destroyed && b.onEnabled && b.started) Call(b, name);
		}

		internal static void RunStarts()
		{
			while (pendingStart.Count > 0)
			{
				var list = pendingStart.ToArray();
				pendingStart.Clear();
				foreach (var b in list)
					if (!b.destroyed && !b.started && b.isActiveAndEnabled)
					{
						b.started = true;
						if (Call(b, "Start") is System.Collections.IEnumerator e) b.StartCoroutine(e);
					}
			}
		}

		// One frame of the player loop, in Unity's order.
		internal static void Frame()
		{
			Application.ReturnFromPage();
			Time.Advance();
			RunStarts();
			fixedTime += Time.deltaTime;
			while (Time.timeScale > 0 && fixedTime >= Time.fixedDeltaTime)
			{
				fixedTime -= Time.fixedDeltaTime;
				Each("FixedUpdate");
				Physics2D.Simulate(Time.fixedDeltaTime);
				Coroutines.Step(Coroutines.Phase.Fixed);
			}
			Each("Update");
			Invokes.Run();
			Coroutines.Step(Coroutines.Phase.Update);
			try { DG.Tweening.DOTween.ManualUpdate(Time.deltaTime, Time.unscaledDeltaTime); }
			catch (Exception e) { Debug.LogException(e); }
			Each("LateUpdate");
			Coroutines.Step(Coroutines.Phase.EndOfFrame);
			EndFrame();
			Input.EndFrame();
		}

		internal static void EndFrame()
		{
			for (int i = timedDestroy.Count - 1; i >= 0; i--)
				if (timedDestroy[i].Key <= Time.time) { pendingDestroy.Add(timedDestroy[i].Value); timedDestroy.RemoveAt(i); }
			while (pendingDestroy.Count > 0)
			{
				var list = pendingDestroy.ToArray();
				pendingDestroy.Clear();
				foreach (var o in list) DestroyNow(o);
			}
			behaviours.RemoveAll(b => b.destroyed);
			try { SceneManagement.SceneManager.LoadPending(); }
			catch (Exception e) { Debug.LogException(e); }
		}

		internal static void Clear()
		{
			foreach (var go in objects.ToArray()) { foreach (var c in go.components) c.destroyed = true; go.destroyed = true; }
			objects.Clear(); behaviours.Clear(); pendingStart.Clear(); held.Clear(); suspend = 0; pendingDestroy.Clear(); timedDestroy.Clear();
			Coroutines.Clear(); Invokes.Clear();
			fixedTime = 0;
		}
	}
}
