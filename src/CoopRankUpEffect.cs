using DG.Tweening;
using UnityEngine;

public class CoopRankUpEffect : VisualEffect
{
	public Transform glowEffectContainer;

	public Transform iconContainer;

	public tk2dTextMesh nameText;

	private void Awake()
	{
		// Started once in Awake and looping forever, so the glow keeps turning 30° per second
		// whether or not the effect is playing.
		glowEffectContainer.DORotate(new Vector3(0f, 0f, -30f), 1f, RotateMode.Fast).SetRelative(true).SetLoops(-1, LoopType.Incremental);
	}

	public override void PlayEffect(System.Action onCompleteHandler = null, System.Action onTriggerHandler = null)
	{
		base.PlayEffect(onCompleteHandler, onTriggerHandler);
		GetEffectTween().Play();
	}

	/// <summary>
	/// The first callback resets scales and alpha, so every play starts hidden. Total length is 0.3
	/// s in, 2 s hold and 0.3 s out.
	/// </summary>
	public Tween GetEffectTween()
	{
		return DOTween.Sequence().AppendCallback(delegate
		{
			glowEffectContainer.localScale = Vector3.zero;
			iconContainer.localScale = Vector3.zero;
			nameText.SetAlpha(0f);
			base.gameObject.SetActive(true);
		})
			.Append(glowEffectContainer.DOScale(1f, 0.3f))
			.Join(iconContainer.DOScale(1f, 0.3f))
			.Join(DOTweenUtils.DOToAlpha(nameText, 1f, 0.3f))
			.AppendInterval(2f)
			.Append(glowEffectContainer.DOScale(0f, 0.3f))
			.Join(iconContainer.DOScale(0f, 0.3f))
			.Join(DOTweenUtils.DOToAlpha(nameText, 0f, 0.3f))
			.OnComplete(delegate
			{
				base.gameObject.SetActive(false);
			});
	}
}
