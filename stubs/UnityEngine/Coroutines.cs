// Stand-in for Unity's coroutine scheduler, yield instructions and Invoke timers.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal string methodName;
		internal IEnumerator root;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object wait;
		internal int frame;
		internal float resumeAt;
		internal bool done;
		internal bool Runs(IEnumerator e) { return root == e; }
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForFixedUpdate : YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public virtual void Reset() { }
	}
	public class WaitForSecondsRealtime : CustomYieldInstruction
	{
		readonly float until;
		public WaitForSecondsRealtime(float time) { until = Time.realtimeSinceStartup + time; }
		public override bool keepWaiting { get { return Time.realtimeSinceStartup < until; } }
	}
	public sealed class WaitUntil : CustomYieldInstruction
	{
		readonly Func<bool> predicate;
		public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
		public override bool keepWaiting { get { return !predicate(); } }
	}
	public sealed class WaitWhile : CustomYieldInstruction
	{
		readonly Func<bool> predicate;
		public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
		public override bool keepWaiting { get { return predicate(); } }
	}

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
		/// <summary>
		/// Progress here is only 0 or 1; Unity reports values in between while an operation loads.
		/// </summary>
		public float progress { get { return isDone ? 1f : 0f; } }
	}

	internal static class Coroutines
	{
		internal enum Phase { Fixed, Update, EndOfFrame }
		static readonly List<Coroutine> running = new List<Coroutine>();

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			var co = new Coroutine { owner = owner, methodName = methodName, root = routine };
			co.stack.Push(routine);
			running.Add(co);
			Advance(co);
			return co;
		}

		internal static void Stop(MonoBehaviour owner, Predicate<Coroutine> which)
		{
			foreach (var co in running.ToArray())
				if (co.owner == (object)owner && which(co)) { co.done = true; running.Remove(co); }
		}

		internal static void Clear() { running.Clear(); }

		static bool Ready(Coroutine co, Phase phase)
		{
			var w = co.wait;
			if (w is Coroutine other) return other.done;
			if (w is WaitForEndOfFrame) return phase == Phase.EndOfFrame;
			if (Time.frameCount <= co.frame) return false;
			if (w is WaitForFixedUpdate) return phase == Phase.Fixed;
			if (phase != Phase.Update) return false;
			if (w is WaitForSeconds) return Time.time >= co.resumeAt;
			if (w is AsyncOperation op) return op.isDone;
			return true;
		}

		internal static void Step(Phase phase)
		{
			foreach (var co in running.ToArray())
				if (!co.done && Ready(co, phase)) Advance(co);
		}

		static void Advance(Coroutine co)
		{
			while (!co.done)
			{
				var top = co.stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception ex) { Debug.LogException(ex); more = false; co.stack.Clear(); }
				if (co.done) return;
				if (!more)
				{
					if (co.stack.Count > 0) co.stack.Pop();
					if (co.stack.Count == 0) { co.done = true; running.Remove(co); return; }
					continue;
				}
				var y = top.Current;
				if (y is IEnumerator e) { co.stack.Push(e); continue; }
				if (y is Coroutine c && c.done) continue;
				co.wait = y;
				co.frame = Time.frameCount;
				if (y is WaitForSeconds s) co.resumeAt = Time.time + s.seconds;
				return;
			}
		}
	}

	internal static class Invokes
	{
		class Entry { internal MonoBehaviour owner; internal string name; internal float at, rate; }
		static readonly List<Entry> entries = new List<Entry>();

		internal static void Add(MonoBehaviour owner, string name, float time, float rate)
		{
			entries.Add(new Entry { owner = owner, name = name, at = Time.time + time, rate = rate });
		}
		internal static void Cancel(MonoBehaviour owner, string name) { entries.RemoveAll(e => e.owner == (object)owner && (name == null || e.name == name)); }
		internal static bool Has(MonoBehaviour owner, string name) { return entries.Exists(e => e.owner == (object)owner && e.name == name); }
		internal static void Clear() { entries.Clear(); }

		internal static void Run()
		{
			foreach (var e in entries.ToArray())
			{
				if (e.owner.destroyed) { entries.Remove(e); continue; }
				if (e.at > Time.time || !entries.Contains(e)) continue;
				if (e.rate < 0) entries.Remove(e); else e.at += Math.Max(e.rate, 1e-4f);
				Engine.Call(e.owner, e.name);
			}
		}
	}
}
