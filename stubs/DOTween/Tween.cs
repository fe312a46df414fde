// Stand-in for DOTween's tweens (Tween, Tweener, Sequence): own code, moved over game time by DOTween.ManualUpdate.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
	public delegate void TweenCallback();
	public delegate T DOGetter<out T>();
	public delegate void DOSetter<in T>(T pNewValue);

	/// <summary>
	/// Only some of DOTween's eases are listed, and DOTween's Ease also starts with Unset, so the
	/// numbers behind these names differ from DOTween's.
	/// </summary>
	public enum Ease { Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic, InQuart, OutQuart, OutQuint, OutExpo, InOutCirc, InBack, OutBack, OutElastic, InOutElastic, InOutBounce }
	public enum LoopType { Restart, Yoyo, Incremental }
	public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd }
	/// <summary>
	/// DOTween also has Linear and CubicBezier paths; only CatmullRom exists here.
	/// </summary>
	public enum PathType { CatmullRom }
	/// <summary>
	/// DOTween also has the Ignore and Sidescroller2D modes.
	/// </summary>
	public enum PathMode { Full3D, TopDown2D }

	public abstract class Tween
	{
		internal object id, target;
		internal float delay, duration, elapsed, overshoot = 1.70158f;
		internal int loops = 1, loop;
		internal LoopType loopType;
		internal Ease ease = Ease.OutQuad;
		internal AnimationCurve curve;
		internal bool active = true, playing = true, complete, inited, autoKill = true, relative, speedBased, independent, nested, from;
		internal TweenCallback onUpdate, onStepComplete, onComplete;

		// Time from the start of the delay to the end of the last loop (an endless tween counts one loop).
		internal float Span => delay + duration * Math.Max(loops, 1);

		internal abstract void Init();
		// Puts the value at the eased fraction e of one loop.
		internal abstract void Apply(float e, bool fire);
		internal virtual void NextLoop() { }

		internal void EnsureInit()
		{
			if (!inited) { inited = true; Init(); }
		}

		// Moves to e seconds after the start (delay included); fire runs a sequence's own callbacks on the way.
		internal void GoTo(float e, bool fire)
		{
			elapsed = e;
			if (!inited && e < delay) return;
			EnsureInit();
			float t = Math.Max(0, e - delay), pos = 0;
			int li = 0;
			bool done = false;
			// The small allowance keeps the sum of frame times from missing an end by a frame.
			if (duration > 0) { li = (int)((t + 1e-5f) / duration); pos = Math.Max(0, t - li * duration); }
			if (loops >= 0 && (duration <= 0 || li >= loops)) { li = loops - 1; pos = duration; done = true; }
			while (loop < li)
			{
				Apply(Fraction(duration, loop), fire);
				NextLoop();
				loop++;
				DOTween.Call(onStepComplete);
				if (!active) return;
			}
			loop = li;
			Apply(Fraction(pos, li), fire);
			if (!active) return;
			DOTween.Call(onUpdate);
			bool was = complete;
			complete = done;
			if (!done || was) return;
			playing = false;
			DOTween.Call(onStepComplete);
			DOTween.Call(onComplete);
			if (autoKill) DoKill(false);
		}

		float Fraction(float pos, int li)
		{
			float p = duration > 0 ? pos / duration : 1;
			if (loopType == LoopType.Yoyo && li % 2 == 1) p = 1 - p;
			return curve != null ? curve.Evaluate(p) : DOTween.Evaluate(ease, p, overshoot);
		}

		internal void DoKill(bool complete)
		{
			if (!active || nested) return;
			if (complete) DoComplete(false);
			active = false;
			DOTween.tweens.Remove(this);
		}

		internal void DoComplete(bool withCallbacks)
		{
			if (!active || nested || loops < 0) return;
			EnsureInit();
			GoTo(Span, withCallbacks);
		}

		internal void DoRewind()
		{
			if (inited) { GoTo(0, false); Restarted(); }
			elapsed = 0;
			complete = playing = false;
		}

		internal virtual void Restarted() { }
	}

	// Tween controls; like DOTween's, they do nothing on a null tween.
	public static class TweenExtensions
	{
		public static void Kill(this Tween t, bool complete = false) { t?.DoKill(complete); }
		public static void Complete(this Tween t, bool withCallbacks = false) { t?.DoComplete(withCallbacks); }
		public static void Rewind(this Tween t) { t?.DoRewind(); }

		public static T Play<T>(this T t) where T : Tween
		{
			if (t != null && t.active) t.playing = true;
			return t;
		}

		public static T Pause<T>(this T t) where T : Tween
		{
			if (t != null) t.playing = false;
			return t;
		}

		public static void TogglePause(this Tween t)
		{
			if (t != null && t.playing) t.Pause(); else t.Play();
		}

		/// <summary>
		/// Takes none of DOTween's Restart arguments, so the delay is always played again, as
		/// DOTween's default does.
		/// </summary>
		public static void Restart(this Tween t)
		{
			t.Rewind();
			t.Play();
		}

		public static void Goto(this Tween t, float to, bool andPlay = false)
		{
			if (t == null) return;
			t.GoTo(t.delay + to, false);
			t.playing = andPlay && t.active && !t.complete;
		}

		public static bool IsActive(this Tween t) { return t != null && t.active; }
		public static bool IsPlaying(this Tween t) { return t != null && t.active && t.playing; }
		public static float Elapsed(this Tween t, bool includeLoops = true) { return t == null ? 0 : Math.Max(0, t.elapsed - t.delay) - (includeLoops ? 0 : t.loop * t.duration); }
		public static float Duration(this Tween t, bool includeLoops = true) { return t == null ? 0 : !includeLoops ? t.duration : t.loops < 0 ? float.PositiveInfinity : t.duration * t.loops; }
		/// <summary>
		/// Gives a custom yield instruction that ends at once for a null or killed tween, where
		/// DOTween starts a coroutine and gives null for a killed tween.
		/// </summary>
		public static CustomYieldInstruction WaitForCompletion(this Tween t) { return new TweenWait(t); }
	}

	public abstract class Tweener : Tween { }

	public sealed class Sequence : Tween
	{
		readonly List<(float at, Tween t, TweenCallback cb)> items = new List<(float, Tween, TweenCallback)>();
		float lastAt, cur = -1;

		internal Sequence() { ease = Ease.Linear; }

		internal override void Init() { }

		internal override void Apply(float e, bool fire)
		{
			float to = e * duration, lo = Math.Min(cur, to), hi = Math.Max(cur, to);
			bool fwd = to >= cur;
			for (int k = 0; k < items.Count && active; k++)
			{
				var it = items[fwd ? k : items.Count - 1 - k];
				if (it.t == null) { if (fire && fwd && cur < it.at && it.at <= to) DOTween.Call(it.cb); }
				else if (hi >= it.at && lo <= it.at + it.t.Span) it.t.GoTo(Mathf.Clamp(to - it.at, 0, it.t.Span), fire);
			}
			cur = to;
		}

		internal override void NextLoop()
		{
			if (loopType == LoopType.Yoyo) return;
			Apply(0, false);
			Restarted();
		}

		internal override void Restarted() { cur = -1; }

		Sequence Add(float at, Tween t, TweenCallback cb)
		{
			if (t != null)
			{
				t.nested = true;
				if (t.loops < 0) t.loops = 1;
				DOTween.tweens.Remove(t);
				lastAt = at;
			}
			items.Add((at, t, cb));
			duration = Math.Max(duration, at + (t == null ? 0 : t.Span));
			return this;
		}

		public Sequence Append(Tween t) { return Add(duration, t, null); }
		public Sequence Join(Tween t) { return Add(lastAt, t, null); }
		public Sequence Insert(float atPosition, Tween t) { return Add(atPosition, t, null); }
		public Sequence AppendCallback(TweenCallback callback) { return Add(duration, null, callback); }
		public Sequence InsertCallback(float atPosition, TweenCallback callback) { return Add(atPosition, null, callback); }

		public Sequence AppendInterval(float interval)
		{
			duration += interval;
			return this;
		}

		public Sequence PrependInterval(float interval)
		{
			for (int i = 0; i < items.Count; i++) items[i] = (items[i].at + interval, items[i].t, items[i].cb);
			lastAt += interval;
			return AppendInterval(interval);
		}
	}

	sealed class TweenWait : CustomYieldInstruction
	{
		readonly Tween t;
		internal TweenWait(Tween t) { this.t = t; }
		public override bool keepWaiting => t != null && t.active && !t.complete;
	}
}
