// Stand-in for DOTween's plug-in hook (ABSTweenPlugin, TweenerCore, NoOptions): own code, lets a game type be tweened.
using DG.Tweening.Plugins.Core;

namespace DG.Tweening.Plugins.Options
{
	public struct NoOptions { }
}

namespace DG.Tweening.Plugins.Core
{
	using DG.Tweening.Core;

	public abstract class ABSTweenPlugin<T1, T2, TPlugOptions> where TPlugOptions : struct
	{
		// The start value, from the getter's value when the tween starts.
		public abstract T2 ConvertToStartValue(TweenerCore<T1, T2, TPlugOptions> t, T1 value);
		// SetRelative: t.endValue becomes t.startValue + t.endValue.
		public abstract void SetRelativeEndValue(TweenerCore<T1, T2, TPlugOptions> t);
		// t.changeValue = t.endValue - t.startValue.
		public abstract void SetChangeValue(TweenerCore<T1, T2, TPlugOptions> t);
		// SetSpeedBased: the seconds that changeValue takes at unitsXSecond.
		public abstract float GetSpeedBasedDuration(TPlugOptions options, float unitsXSecond, T2 changeValue);
		// Sets startValue + changeValue * (elapsed / duration); the ease is already in elapsed, so the fraction may leave 0..1.
		public abstract void EvaluateAndApply(TPlugOptions options, Tween t, bool isRelative, DOGetter<T1> getter, DOSetter<T1> setter, float elapsed, T2 startValue, T2 changeValue, float duration);
	}
}

namespace DG.Tweening.Core
{
	public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct
	{
		public T2 startValue, endValue, changeValue;
		public TPlugOptions plugOptions;
		public DOGetter<T1> getter;
		public DOSetter<T1> setter;
		internal ABSTweenPlugin<T1, T2, TPlugOptions> tweenPlugin;

		internal override void Init()
		{
			startValue = tweenPlugin.ConvertToStartValue(this, getter());
			if (relative) tweenPlugin.SetRelativeEndValue(this);
			if (from) (startValue, endValue) = (endValue, startValue);
			tweenPlugin.SetChangeValue(this);
			if (speedBased) duration = tweenPlugin.GetSpeedBasedDuration(plugOptions, duration, changeValue);
		}

		internal override void Apply(float e, bool fire)
		{
			float d = duration > 0 ? duration : 1;
			tweenPlugin.EvaluateAndApply(plugOptions, this, relative, getter, setter, e * d, startValue, changeValue, d);
		}

		internal override void NextLoop()
		{
			if (loopType != LoopType.Incremental) return;
			startValue = endValue;
			endValue = changeValue;
			tweenPlugin.SetRelativeEndValue(this);
		}
	}
}
