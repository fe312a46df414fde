// Stand-in for DOTween's shortcut extensions and built-in value plug-ins: own code for the members the game calls.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
	public static class ShortcutExtensions
	{
		public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) { return Pos(target, false, -1, endValue, duration, snapping); }
		public static Tweener DOMoveX(this Transform target, float endValue, float duration, bool snapping = false) { return Pos(target, false, 0, new Vector3(endValue, 0), duration, snapping); }
		public static Tweener DOMoveY(this Transform target, float endValue, float duration, bool snapping = false) { return Pos(target, false, 1, new Vector3(0, endValue), duration, snapping); }
		public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) { return Pos(target, true, -1, endValue, duration, snapping); }
		public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false) { return Pos(target, true, 0, new Vector3(endValue, 0), duration, snapping); }
		public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false) { return Pos(target, true, 1, new Vector3(0, endValue), duration, snapping); }
		public static Tweener DOLocalMoveZ(this Transform target, float endValue, float duration, bool snapping = false) { return Pos(target, true, 2, new Vector3(0, 0, endValue), duration, snapping); }

		// axis -1 moves the whole position, else only that axis (the others keep their current values).
		static Tweener Pos(Transform t, bool local, int axis, Vector3 end, float duration, bool snap)
		{
			DOGetter<Vector3> get = () => local ? t.localPosition : t.position;
			DOSetter<Vector3> set = v => { if (local) t.localPosition = v; else t.position = v; };
			if (axis < 0) return DOTween.To(snap ? LerpPlugin.V3Snap : LerpPlugin.V3, get, set, end, duration).SetTarget(t);
			return DOTween.To(snap ? LerpPlugin.FloatSnap : LerpPlugin.Float, () => Axis(get(), axis), x => set(WithAxis(get(), axis, x)), Axis(end, axis), duration).SetTarget(t);
		}

		static float Axis(Vector3 v, int axis) { return axis == 0 ? v.x : axis == 1 ? v.y : v.z; }

		static Vector3 WithAxis(Vector3 v, int axis, float x)
		{
			if (axis == 0) v.x = x; else if (axis == 1) v.y = x; else v.z = x;
			return v;
		}

		public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
		{
			return DOTween.To(() => target.localScale, x => target.localScale = x, endValue, duration).SetTarget(target);
		}

		public static Tweener DOScale(this Transform target, float endValue, float duration) { return target.DOScale(Vector3.one * endValue, duration); }

		public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) { return Rotate(target, false, endValue, duration, mode); }
		public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) { return Rotate(target, true, endValue, duration, mode); }

		// Adds byValue to the rotation step by step, so that other tweens on the same rotation add up with it.
		public static Tweener DOBlendableRotateBy(this Transform target, Vector3 byValue, float duration, RotateMode mode = RotateMode.Fast)
		{
			return DOTween.To(new AxisAddPlugin(mode == RotateMode.LocalAxisAdd, true), () => target.rotation, q => target.rotation = q, byValue, duration).SetTarget(target);
		}

		static Tweener Rotate(Transform t, bool local, Vector3 end, float duration, RotateMode mode)
		{
			if (mode == RotateMode.WorldAxisAdd || mode == RotateMode.LocalAxisAdd)
				return DOTween.To(new AxisAddPlugin(mode == RotateMode.LocalAxisAdd, false), () => local ? t.localRotation : t.rotation, q => { if (local) t.localRotation = q; else t.rotation = q; }, end, duration).SetTarget(t);
			return DOTween.To(mode == RotateMode.Fast ? LerpPlugin.Angles : LerpPlugin.V3, () => local ? t.localEulerAngles : t.eulerAngles, v => { if (local) t.localEulerAngles = v; else t.eulerAngles = v; }, end, duration).SetTarget(t);
		}

		// Swings the scale by punch and back, vibrato half-swings shrinking to nothing; elasticity scales the back-swings.
		public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1)
		{
			int n = Math.Max(1, vibrato);
			return Curve(() => target.localScale, x => target.localScale = x, duration, false, p =>
			{
				int k = Math.Min((int)(p * n), n - 1);
				return punch * (MathF.Sin(p * n * MathF.PI) * (1 - (float)k / n) * (k % 2 == 1 ? elasticity : 1));
			}).SetTarget(target);
		}

		public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1, int vibrato = 10, float randomness = 90, bool snapping = false, bool fadeOut = true)
		{
			return target.DOShakePosition(duration, new Vector3(strength, strength, 0), vibrato, randomness, snapping, fadeOut);
		}

		public static Tweener DOShakePosition(this Transform target, float duration, Vector3 strength, int vibrato = 10, float randomness = 90, bool snapping = false, bool fadeOut = true)
		{
			return Shake(() => target.localPosition, x => target.localPosition = x, duration, strength, vibrato, randomness, snapping, fadeOut).SetTarget(target);
		}

		public static Tweener DOShakeRotation(this Transform target, float duration, Vector3 strength, int vibrato = 10, float randomness = 90, bool fadeOut = true)
		{
			return Shake(() => target.localEulerAngles, x => target.localEulerAngles = x, duration, strength, vibrato, randomness, false, fadeOut).SetTarget(target);
		}

		public static Tweener DOShakePosition(this Camera target, float duration, Vector3 strength, int vibrato = 10, float randomness = 90, bool fadeOut = true)
		{
			var t = target.transform;
			return Shake(() => t.localPosition, x => t.localPosition = x, duration, strength, vibrato, randomness, false, fadeOut).SetTarget(target);
		}

		// Offsets to random points about the start, vibrato a second, alternating sides, fading out if asked, back at the start at the end.
		internal static Tweener Shake(DOGetter<Vector3> getter, DOSetter<Vector3> setter, float duration, Vector3 strength, int vibrato, float randomness, bool snapping, bool fadeOut)
		{
			int n = Math.Max(2, (int)(vibrato * duration));
			var pts = new Vector3[n + 1];
			// randomness is used here as a spread on the size of each axis: 90 gives a spread of
			// 0.5, so each axis lands between half and all of its strength. Every point keeps the
			// same direction, with its sign flipping from one point to the next. In DOTween,
			// randomness is an angle by which each shake direction turns.
			float spread = Mathf.Clamp01(randomness / 180f);
			for (int i = 1; i < n; i++)
			{
				float k = (fadeOut ? 1 - (float)i / n : 1) * (i % 2 == 0 ? 1 : -1);
				pts[i] = Vector3.Scale(strength, new Vector3(1 - UnityEngine.Random.value * spread, 1 - UnityEngine.Random.value * spread, 1 - UnityEngine.Random.value * spread)) * k;
			}
			return Curve(getter, setter, duration, snapping, p =>
			{
				float f = Mathf.Clamp01(p) * n;
				int i = Math.Min((int)f, n - 1);
				return Vector3.LerpUnclamped(pts[i], pts[i + 1], f - i);
			});
		}

		static Tweener Curve(DOGetter<Vector3> getter, DOSetter<Vector3> setter, float duration, bool snap, Func<float, Vector3> offset)
		{
			return DOTween.To(new CurvePlugin { offset = offset, snap = snap }, getter, setter, Vector3.zero, duration).SetEase(Ease.Linear);
		}

		public static Tweener DOPath(this Transform target, Vector3[] path, float duration, PathType pathType = PathType.CatmullRom, PathMode pathMode = PathMode.Full3D, int resolution = 10, Color? gizmoColor = null)
		{
			// pathType is ignored, so the path is always the Catmull-Rom curve and PathType.Linear
			// still rounds its corners. DOTween walks straight segments between the waypoints for
			// that type. gizmoColor is also unused here.
			return DOTween.To(new PathPlugin(path, resolution, target, false, pathMode), () => target.position, x => target.position = x, Vector3.zero, duration).SetTarget(target);
		}

		public static Tweener DOLocalPath(this Transform target, Vector3[] path, float duration, PathType pathType = PathType.CatmullRom, PathMode pathMode = PathMode.Full3D, int resolution = 10, Color? gizmoColor = null)
		{
			// pathType and gizmoColor are ignored here in the same way as in DOPath.
			return DOTween.To(new PathPlugin(path, resolution, target, true, pathMode), () => target.localPosition, x => target.localPosition = x, Vector3.zero, duration).SetTarget(target);
		}

		// Turns the path's transform so that forwardDirection points lookAhead (a fraction of the path) further along it.
		public static Tweener SetLookAt(this Tweener t, float lookAhead, Vector3? forwardDirection = null, Vector3? up = null)
		{
			// The up argument is ignored in this stub, whereas DOTween uses it to orient the
			// look-at. Here only a tween made by DOPath or DOLocalPath takes the setting; any
			// other tween is returned unchanged.
			if (t is TweenerCore<Vector3, Vector3, NoOptions> c && c.tweenPlugin is PathPlugin p) { p.lookAhead = lookAhead; p.forward = forwardDirection ?? Vector3.forward; }
			return t;
		}

		public static Tweener DOFade(this Material target, float endValue, float duration) { return DOTween.ToAlpha(() => target.color, c => target.color = c, endValue, duration).SetTarget(target); }
		public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration) { return DOTween.ToAlpha(() => target.color, c => target.color = c, endValue, duration).SetTarget(target); }
		public static Tweener DOOffset(this Material target, Vector2 endValue, float duration) { return DOTween.To(() => target.mainTextureOffset, v => target.mainTextureOffset = v, endValue, duration).SetTarget(target); }
		public static Tweener DOOrthoSize(this Camera target, float endValue, float duration) { return DOTween.To(() => target.orthographicSize, v => target.orthographicSize = v, endValue, duration).SetTarget(target); }

		public static int DOKill(this Component target, bool complete = false) { return DOTween.Kill(target, complete); }
		public static int DOKill(this Material target, bool complete = false) { return DOTween.Kill(target, complete); }
		public static int DOComplete(this Component target, bool withCallbacks = false) { return DOTween.Complete(target, withCallbacks); }
		public static int DOPlay(this Component target) { return DOTween.Play(target); }
		public static int DOPause(this Component target) { return DOTween.Pause(target); }
	}

	// Start + change * fraction for the plain value types.
	sealed class LerpPlugin<T> : ABSTweenPlugin<T, T, NoOptions>
	{
		readonly Func<T, T, T> add, sub;
		readonly Func<T, float, T> mul;
		readonly Func<T, float> size;
		readonly Func<T, T> fixChange, fixValue;

		internal LerpPlugin(Func<T, T, T> add, Func<T, T, T> sub, Func<T, float, T> mul, Func<T, float> size, Func<T, T> fixChange = null, Func<T, T> fixValue = null)
		{
			this.add = add; this.sub = sub; this.mul = mul; this.size = size; this.fixChange = fixChange; this.fixValue = fixValue;
		}

		public override T ConvertToStartValue(TweenerCore<T, T, NoOptions> t, T value) { return value; }
		public override void SetRelativeEndValue(TweenerCore<T, T, NoOptions> t) { t.endValue = add(t.startValue, t.endValue); }
		public override void SetChangeValue(TweenerCore<T, T, NoOptions> t) { t.changeValue = fixChange == null ? sub(t.endValue, t.startValue) : fixChange(sub(t.endValue, t.startValue)); }
		public override float GetSpeedBasedDuration(NoOptions options, float unitsXSecond, T changeValue) { return size(changeValue) / unitsXSecond; }

		public override void EvaluateAndApply(NoOptions options, Tween t, bool isRelative, DOGetter<T> getter, DOSetter<T> setter, float elapsed, T startValue, T changeValue, float duration)
		{
			T v = add(startValue, mul(changeValue, elapsed / duration));
			setter(fixValue == null ? v : fixValue(v));
		}
	}

	static class LerpPlugin
	{
		static Vector3 Round(Vector3 v) { return new Vector3(MathF.Round(v.x), MathF.Round(v.y), MathF.Round(v.z)); }
		// The shortest turn on each axis.
		static float Wrap(float a) { return a - 360 * MathF.Round(a / 360); }

		internal static readonly LerpPlugin<float> Float = new LerpPlugin<float>((a, b) => a + b, (a, b) => a - b, (a, f) => a * f, MathF.Abs);
		internal static readonly LerpPlugin<float> FloatSnap = new LerpPlugin<float>((a, b) => a + b, (a, b) => a - b, (a, f) => a * f, MathF.Abs, null, MathF.Round);
		internal static readonly LerpPlugin<int> Int = new LerpPlugin<int>((a, b) => a + b, (a, b) => a - b, (a, f) => (int)MathF.Round(a * f), a => Math.Abs(a));
		internal static readonly LerpPlugin<Vector2> V2 = new LerpPlugin<Vector2>((a, b) => a + b, (a, b) => a - b, (a, f) => a * f, a => a.magnitude);
		internal static readonly LerpPlugin<Vector3> V3 = new LerpPlugin<Vector3>((a, b) => a + b, (a, b) => a - b, (a, f) => a * f, a => a.magnitude);
		internal static readonly LerpPlugin<Vector3> V3Snap = new LerpPlugin<Vector3>((a, b) => a + b, (a, b) => a - b, (a, f) => a * f, a => a.magnitude, null, Round);
		internal static readonly LerpPlugin<Vector3> Angles = new LerpPlugin<Vector3>((a, b) => a + b, (a, b) => a - b, (a, f) => a * f, a => a.magnitude, a => new Vector3(Wrap(a.x), Wrap(a.y), Wrap(a.z)));
		internal static readonly LerpPlugin<Color> Col = new LerpPlugin<Color>((a, b) => a + b, (a, b) => a - b, (a, f) => a * f, a => MathF.Sqrt(a.r * a.r + a.g * a.g + a.b * a.b + a.a * a.a));
	}

	// Reveals the end text a character at a time over the start text.
	sealed class StringPlugin : ABSTweenPlugin<string, string, NoOptions>
	{
		public override string ConvertToStartValue(TweenerCore<string, string, NoOptions> t, string value) { return value ?? ""; }
		public override void SetRelativeEndValue(TweenerCore<string, string, NoOptions> t) { t.endValue = t.startValue + t.endValue; }
		public override void SetChangeValue(TweenerCore<string, string, NoOptions> t) { t.changeValue = t.endValue ?? ""; }
		public override float GetSpeedBasedDuration(NoOptions options, float unitsXSecond, string changeValue) { return changeValue.Length / unitsXSecond; }

		public override void EvaluateAndApply(NoOptions options, Tween t, bool isRelative, DOGetter<string> getter, DOSetter<string> setter, float elapsed, string startValue, string changeValue, float duration)
		{
			int n = Math.Clamp((int)MathF.Round(changeValue.Length * elapsed / duration), 0, changeValue.Length);
			setter(changeValue.Substring(0, n) + (startValue.Length > n ? startValue.Substring(n) : ""));
		}
	}

	// Turns by Euler angles about the world or the local axes from the start rotation; blend adds each step to the current rotation.
	sealed class AxisAddPlugin : ABSTweenPlugin<Quaternion, Vector3, NoOptions>
	{
		readonly bool local, blend;
		Quaternion start;
		Vector3 last;

		internal AxisAddPlugin(bool local, bool blend) { this.local = local; this.blend = blend; }

		public override Vector3 ConvertToStartValue(TweenerCore<Quaternion, Vector3, NoOptions> t, Quaternion value) { start = value; return last = Vector3.zero; }
		public override void SetRelativeEndValue(TweenerCore<Quaternion, Vector3, NoOptions> t) { t.endValue = t.startValue + t.endValue; }
		public override void SetChangeValue(TweenerCore<Quaternion, Vector3, NoOptions> t) { t.changeValue = t.endValue - t.startValue; }
		public override float GetSpeedBasedDuration(NoOptions options, float unitsXSecond, Vector3 changeValue) { return changeValue.magnitude / unitsXSecond; }

		public override void EvaluateAndApply(NoOptions options, Tween t, bool isRelative, DOGetter<Quaternion> getter, DOSetter<Quaternion> setter, float elapsed, Vector3 startValue, Vector3 changeValue, float duration)
		{
			Vector3 v = startValue + changeValue * (elapsed / duration);
			Quaternion by = Quaternion.Euler(blend ? v - last : v), from = blend ? getter() : start;
			last = v;
			setter(local ? from * by : by * from);
		}
	}

	// The start value plus an offset that is a function of the fraction (shakes and punches).
	class CurvePlugin : ABSTweenPlugin<Vector3, Vector3, NoOptions>
	{
		internal Func<float, Vector3> offset;
		internal bool snap;

		public override Vector3 ConvertToStartValue(TweenerCore<Vector3, Vector3, NoOptions> t, Vector3 value) { return value; }
		public override void SetRelativeEndValue(TweenerCore<Vector3, Vector3, NoOptions> t) { }
		public override void SetChangeValue(TweenerCore<Vector3, Vector3, NoOptions> t) { }
		public override float GetSpeedBasedDuration(NoOptions options, float unitsXSecond, Vector3 changeValue) { return unitsXSecond; }

		public override void EvaluateAndApply(NoOptions options, Tween t, bool isRelative, DOGetter<Vector3> getter, DOSetter<Vector3> setter, float elapsed, Vector3 startValue, Vector3 changeValue, float duration)
		{
			Vector3 v = startValue + offset(elapsed / duration);
			setter(snap ? new Vector3(MathF.Round(v.x), MathF.Round(v.y), MathF.Round(v.z)) : v);
		}
	}

	// A Catmull-Rom curve from the start through the waypoints, walked at constant speed.
	sealed class PathPlugin : CurvePlugin
	{
		readonly Vector3[] waypoints;
		readonly int resolution;
		readonly Transform transform;
		readonly bool local;
		readonly PathMode mode;
		readonly List<Vector3> points = new List<Vector3>();
		readonly List<float> lengths = new List<float>();
		internal float lookAhead = -1;
		internal Vector3 forward;

		internal PathPlugin(Vector3[] waypoints, int resolution, Transform transform, bool local, PathMode mode)
		{
			this.waypoints = waypoints; this.resolution = Math.Max(1, resolution); this.transform = transform; this.local = local; this.mode = mode;
		}

		public override Vector3 ConvertToStartValue(TweenerCore<Vector3, Vector3, NoOptions> t, Vector3 value)
		{
			var p = new List<Vector3> { value };
			p.AddRange(waypoints);
			points.Clear();
			points.Add(value);
			lengths.Clear();
			lengths.Add(0);
			for (int i = 0; i + 1 < p.Count; i++)
			{
				Vector3 a = p[Math.Max(i - 1, 0)], b = p[i], c = p[i + 1], d = p[Math.Min(i + 2, p.Count - 1)];
				for (int k = 1; k <= resolution; k++)
				{
					float u = (float)k / resolution;
					points.Add(0.5f * (2 * b + (c - a) * u + (2 * a - 5 * b + 4 * c - d) * (u * u) + (3 * b - a - 3 * c + d) * (u * u * u)));
					lengths.Add(lengths[lengths.Count - 1] + Vector3.Distance(points[points.Count - 2], points[points.Count - 1]));
				}
			}
			return Vector3.zero;
		}

		public override float GetSpeedBasedDuration(NoOptions options, float unitsXSecond, Vector3 changeValue) { return lengths[lengths.Count - 1] / unitsXSecond; }

		Vector3 At(float p)
		{
			float d = Mathf.Clamp01(p) * lengths[lengths.Count - 1];
			int i = 1;
			while (i < lengths.Count - 1 && lengths[i] < d) i++;
			if (i >= points.Count) return points[0];
			float seg = lengths[i] - lengths[i - 1];
			return Vector3.Lerp(points[i - 1], points[i], seg > 0 ? (d - lengths[i - 1]) / seg : 1);
		}

		public override void EvaluateAndApply(NoOptions options, Tween t, bool isRelative, DOGetter<Vector3> getter, DOSetter<Vector3> setter, float elapsed, Vector3 startValue, Vector3 changeValue, float duration)
		{
			float p = elapsed / duration;
			setter(At(p));
			if (lookAhead < 0) return;
			Vector3 dir = p + lookAhead <= 1 ? At(p + lookAhead) - At(p) : At(p) - At(p - lookAhead);
			if (dir.sqrMagnitude <= 0) return;
			Quaternion r = mode == PathMode.TopDown2D ? Quaternion.Euler(0, 0, MathF.Atan2(dir.y, dir.x) * Mathf.Rad2Deg) : Quaternion.FromToRotation(forward, dir);
			if (local) transform.localRotation = r; else transform.rotation = r;
		}
	}
}
