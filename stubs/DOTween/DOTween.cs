// Stand-in for DOTween's static API, DOVirtual and the tween settings: own code; the engine stand-in calls ManualUpdate once a frame.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
	public static class DOTween
	{
		internal static readonly List<Tween> tweens = new List<Tween>();

		/// <summary>
		/// In this stub, every active, playing tween moves forward here, whatever its update type.
		/// DOTween's ManualUpdate moves only the tweens set to UpdateType.Manual.
		/// </summary>
		public static void ManualUpdate(float deltaTime, float unscaledDeltaTime)
		{
			foreach (var t in tweens.ToArray())
			{
				if (!t.active) continue;
				if (Destroyed(t.target) || Destroyed(t.id)) { t.DoKill(false); continue; }
				if (!t.playing) continue;
				try { t.GoTo(t.elapsed + (t.independent ? unscaledDeltaTime : deltaTime), true); }
				catch (Exception e) { Debug.LogWarning("Tween killed: " + e.Message); t.DoKill(false); }
			}
		}

		static bool Destroyed(object o) { return o is UnityEngine.Object u && u == null; }

		internal static void Call(TweenCallback cb)
		{
			try { cb?.Invoke(); }
			catch (Exception e) { Debug.LogException(e); }
		}

		internal static T Add<T>(T t) where T : Tween
		{
			tweens.Add(t);
			return t;
		}

		public static Sequence Sequence() { return Add(new Sequence()); }

		public static TweenerCore<T1, T2, TPlugOptions> To<T1, T2, TPlugOptions>(ABSTweenPlugin<T1, T2, TPlugOptions> plugin, DOGetter<T1> getter, DOSetter<T1> setter, T2 endValue, float duration) where TPlugOptions : struct
		{
			return Add(new TweenerCore<T1, T2, TPlugOptions> { tweenPlugin = plugin, getter = getter, setter = setter, endValue = endValue, duration = duration });
		}

		public static TweenerCore<float, float, NoOptions> To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration) { return To(LerpPlugin.Float, getter, setter, endValue, duration); }
		public static TweenerCore<int, int, NoOptions> To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration) { return To(LerpPlugin.Int, getter, setter, endValue, duration); }
		public static TweenerCore<Vector2, Vector2, NoOptions> To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration) { return To(LerpPlugin.V2, getter, setter, endValue, duration); }
		public static TweenerCore<Vector3, Vector3, NoOptions> To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration) { return To(LerpPlugin.V3, getter, setter, endValue, duration); }
		public static TweenerCore<Color, Color, NoOptions> To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration) { return To(LerpPlugin.Col, getter, setter, endValue, duration); }
		public static TweenerCore<string, string, NoOptions> To(DOGetter<string> getter, DOSetter<string> setter, string endValue, float duration) { return To(new StringPlugin(), getter, setter, endValue, duration); }

		// Tweens only the alpha, keeping the colour's current red, green and blue.
		public static Tweener ToAlpha(DOGetter<Color> getter, DOSetter<Color> setter, float endValue, float duration)
		{
			return To(() => getter().a, a => { var c = getter(); c.a = a; setter(c); }, endValue, duration);
		}

		public static Tweener Shake(DOGetter<Vector3> getter, DOSetter<Vector3> setter, float duration, float strength = 3, int vibrato = 10, float randomness = 90, bool ignoreZAxis = true, bool fadeOut = true)
		{
			return ShortcutExtensions.Shake(getter, setter, duration, new Vector3(strength, strength, ignoreZAxis ? 0 : strength), vibrato, randomness, false, fadeOut);
		}

		static int Each(object targetOrId, Action<Tween> a)
		{
			var found = tweens.FindAll(t => targetOrId != null && t.active && (Equals(t.id, targetOrId) || Equals(t.target, targetOrId)));
			found.ForEach(a);
			return found.Count;
		}

		public static int Kill(object targetOrId, bool complete = false) { return Each(targetOrId, t => t.DoKill(complete)); }
		public static int Complete(object targetOrId, bool withCallbacks = false) { return Each(targetOrId, t => t.DoComplete(withCallbacks)); }
		internal static int Play(object targetOrId) { return Each(targetOrId, t => t.Play()); }
		internal static int Pause(object targetOrId) { return Each(targetOrId, t => t.Pause()); }

		public static int KillAll(bool complete = false)
		{
			var all = tweens.ToArray();
			foreach (var t in all) t.DoKill(complete);
			return all.Length;
		}

		public static bool IsTweening(object targetOrId, bool alsoCheckIfIsPlaying = false)
		{
			return tweens.Exists(t => targetOrId != null && t.active && (Equals(t.id, targetOrId) || Equals(t.target, targetOrId)) && (!alsoCheckIfIsPlaying || t.playing));
		}

		internal static float Evaluate(Ease ease, float p, float s)
		{
			switch (ease)
			{
				case Ease.Linear: return p;
				case Ease.InSine: return 1 - MathF.Cos(p * MathF.PI / 2);
				case Ease.OutSine: return MathF.Sin(p * MathF.PI / 2);
				case Ease.InOutSine: return (1 - MathF.Cos(p * MathF.PI)) / 2;
				case Ease.InQuad: return p * p;
				case Ease.InCubic: return p * p * p;
				case Ease.InQuart: return p * p * p * p;
				case Ease.OutQuad: return 1 - MathF.Pow(1 - p, 2);
				case Ease.OutCubic: return 1 - MathF.Pow(1 - p, 3);
				case Ease.OutQuart: return 1 - MathF.Pow(1 - p, 4);
				case Ease.OutQuint: return 1 - MathF.Pow(1 - p, 5);
				case Ease.InOutQuad: return p < 0.5f ? 2 * p * p : 1 - MathF.Pow(2 - 2 * p, 2) / 2;
				case Ease.InOutCubic: return p < 0.5f ? 4 * p * p * p : 1 - MathF.Pow(2 - 2 * p, 3) / 2;
				case Ease.OutExpo: return p >= 1 ? 1 : 1 - MathF.Pow(2, -10 * p);
				case Ease.InOutCirc: return p < 0.5f ? (1 - MathF.Sqrt(1 - 4 * p * p)) / 2 : (1 + MathF.Sqrt(1 - MathF.Pow(2 - 2 * p, 2))) / 2;
				case Ease.InBack: return p * p * ((s + 1) * p - s);
				case Ease.OutBack: p -= 1; return p * p * ((s + 1) * p + s) + 1;
				case Ease.OutElastic: return p <= 0 || p >= 1 ? p : MathF.Pow(2, -10 * p) * MathF.Sin((10 * p - 0.75f) * MathF.PI * 2 / 3) + 1;
				case Ease.InOutElastic:
					if (p <= 0 || p >= 1) return p;
					float w = MathF.Sin((20 * p - 11.125f) * MathF.PI * 2 / 4.5f);
					return p < 0.5f ? -MathF.Pow(2, 20 * p - 10) * w / 2 : MathF.Pow(2, 10 - 20 * p) * w / 2 + 1;
				// Every ease not listed above, such as OutBounce, InExpo or InOutBack, falls to
				// this in-out bounce curve here, while DOTween gives each its own curve.
				default: return p < 0.5f ? (1 - Bounce(1 - 2 * p)) / 2 : (1 + Bounce(2 * p - 1)) / 2;
			}
		}

		static float Bounce(float x)
		{
			const float n = 7.5625f, d = 2.75f;
			if (x < 1 / d) return n * x * x;
			if (x < 2 / d) { x -= 1.5f / d; return n * x * x + 0.75f; }
			if (x < 2.5f / d) { x -= 2.25f / d; return n * x * x + 0.9375f; }
			x -= 2.625f / d;
			return n * x * x + 0.984375f;
		}
	}

	public static class DOVirtual
	{
		public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true)
		{
			var s = DOTween.Sequence().AppendInterval(delay).OnComplete(callback);
			s.independent = ignoreTimeScale;
			return s;
		}
	}

	public static class TweenSettingsExtensions
	{
		public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; t.curve = null; return t; }
		public static T SetEase<T>(this T t, Ease ease, float overshoot) where T : Tween { t.overshoot = overshoot; return t.SetEase(ease); }
		public static T SetEase<T>(this T t, AnimationCurve animCurve) where T : Tween { t.curve = animCurve; return t; }
		public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween { t.loops = loops == 0 ? 1 : loops; t.loopType = loopType; return t; }
		public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
		public static T SetId<T>(this T t, object id) where T : Tween { t.id = id; return t; }
		public static T SetTarget<T>(this T t, object target) where T : Tween { t.target = target; return t; }
		public static T SetRelative<T>(this T t, bool isRelative = true) where T : Tween { t.relative = isRelative; return t; }
		public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion = true) where T : Tween { t.autoKill = autoKillOnCompletion; return t; }
		public static T SetSpeedBased<T>(this T t, bool isSpeedBased = true) where T : Tween { t.speedBased = isSpeedBased; return t; }
		// Recycling only saves allocations; a tween here is never reused.
		public static T SetRecyclable<T>(this T t, bool recyclable = true) where T : Tween { return t; }
		public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { t.onUpdate = action; return t; }
		public static T OnStepComplete<T>(this T t, TweenCallback action) where T : Tween { t.onStepComplete = action; return t; }
		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }

		// Starts from endValue and goes to the current value, which is set at once.
		public static T From<T>(this T t, bool isRelative = false) where T : Tweener
		{
			t.from = true;
			t.relative |= isRelative;
			t.EnsureInit();
			t.Apply(0, false);
			return t;
		}
	}
}
