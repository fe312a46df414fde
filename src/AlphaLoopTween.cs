using DG.Tweening;
using UnityEngine;

/// <summary>
/// Fades the sprite and/or text between minAlpha and maxAlpha and back, forever. One leg takes
/// tweenDuration, so a full cycle takes twice that.
/// </summary>
public class AlphaLoopTween : MonoBehaviour
{
	public tk2dSprite sprite;

	public tk2dTextMesh textMesh;

	public float minAlpha;

	public float maxAlpha;

	public float tweenDuration;

	private void OnEnable()
	{
		StartTween();
	}

	private void OnDisable()
	{
		if (DOTween.IsTweening(this))
		{
			this.DOKill();
		}
	}

	private void OnDestroy()
	{
		this.DOKill();
	}

	public void StartTween()
	{
		// Kill the running loops first so repeated calls do not stack tweens.
		if (DOTween.IsTweening(this))
		{
			this.DOKill();
		}
		if (sprite != null)
		{
			sprite.SetAlpha(minAlpha);
			sprite.DOToAlpha(maxAlpha, tweenDuration).SetEase(Ease.InOutSine).SetLoops(-1, LoopType.Yoyo)
				.SetRecyclable()
				.SetId(this);
		}
		if (textMesh != null)
		{
			textMesh.SetAlpha(minAlpha);
			// Both loops share the id this, so one DOKill stops them together.
			textMesh.DOToAlpha(maxAlpha, tweenDuration).SetEase(Ease.InOutSine).SetLoops(-1, LoopType.Yoyo)
				.SetRecyclable()
				.SetId(this);
		}
	}
}
