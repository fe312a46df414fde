using UnityEngine;
using DG.Tweening;

/// <summary>
/// This is a missing class of ClippedProgressBar that we want to base on for progress bar behaviours.
/// </summary>
public class ClippedProgressBar : MonoBehaviour
{
	public tk2dClippedSprite clippedSpriteBar;

	#region methods
	public void SetActive(bool active)
	{
		this.gameObject.SetActive(active);
	}

	/// <summary>
	/// The percent is clamped to 0..100, then scaled to 0..1. For example, 150 becomes 1.0 and 45
	/// becomes 0.45. The other axis keeps its current clip value.
	/// </summary>
	protected void SetBarPercentageHeight(int percent)
	{
		percent = Mathf.Clamp(percent, 0, 100);

		SetBarValueInternal(new Vector2(clippedSpriteBar.clipTopRight.x, (float)percent/100f));
	}

	protected void SetBarPercentageWidth(int percent)
	{
		percent = Mathf.Clamp(percent, 0, 100);

		SetBarValueInternal(new Vector2((float)percent/100f, clippedSpriteBar.clipTopRight.y));
	}

	protected void SetBarValueHeight(float value)
	{
		value = Mathf.Clamp01(value);

		SetBarValueInternal(new Vector2(clippedSpriteBar.clipTopRight.x, value));
	}

	protected void SetBarValueWidth(float value)
	{
		value = Mathf.Clamp01(value);

		SetBarValueInternal(new Vector2(value, clippedSpriteBar.clipTopRight.y));
	}

	/// <summary>
	/// Sets the bar's width immediately, clamped between 0 and 1.
	/// </summary>
	/// <param name="value">Target width value.</param>
	protected void TweenBarValueWidth(float value)
	{
		value = Mathf.Clamp01(value);

		SetBarValueInternal(new Vector2(value, clippedSpriteBar.clipTopRight.y));
	}

	/// <summary>
	/// clipTopRight holds the visible fraction: x is the width fraction and y is the height
	/// fraction.
	/// </summary>
	protected void SetBarValueInternal(Vector2 value)
	{
		clippedSpriteBar.clipTopRight = value;
	}

	/// <summary>
	/// The default tween is linear (Ease.Linear).
	/// </summary>
	/// <param name="width"></param>
	/// <param name="duration"></param>
	/// <param name="ease"></param>
	protected void TweenBarValueWidth(float width, float duration, Ease ease = Ease.Linear)
	{
		// The tween methods do not clamp, so values outside 0..1 go to DOClip unchanged. The
		// untouched axis is read when the tween is created.
		TweenBarValueInternal(new Vector2(width, clippedSpriteBar.clipTopRight.y), duration, ease);
	}

	protected void TweenBarValueHeight(float height, float duration, Ease ease = Ease.Linear)
	{
		TweenBarValueInternal(new Vector2(clippedSpriteBar.clipTopRight.x, height), duration, ease);
	}

	protected void TweenBarValueInternal(Vector2 value, float duration, Ease ease = Ease.Linear)
	{
		// The tween is neither stored nor returned, so callers cannot chain it or kill it through
		// this class.
		clippedSpriteBar.DOClip(value, duration).SetEase(ease);
	}
	#endregion
}
