using DG.Tweening;
using UnityEngine;
using UnityEngine.Serialization;

public class CompleteQuestEffect : VisualEffect
{
	public tk2dBaseSprite background;

	/// <summary>
	/// Keeps values serialized under the field's older name.
	/// </summary>
	[FormerlySerializedAs("particleSystem")]
	public ParticleSystem effectsParticleSystem;

	public override void PlayEffect(System.Action onCompleteHandler = null, System.Action onTriggerHandler = null)
	{
		base.PlayEffect(onCompleteHandler, onTriggerHandler);
		background.SetAlpha(0f);
		// Background fades in over 0.3 s and particles play from 0.2 s to 2 s. The background
		// fades out from 2.5 s to 3.5 s, then the effect hides and reports completion.
		DOTween.Sequence().Insert(0f, DOTweenUtils.DOToAlpha(background, 0.8f, 0.3f)).InsertCallback(0.2f, delegate
		{
			effectsParticleSystem.Play();
		})
			.InsertCallback(2f, delegate
			{
				effectsParticleSystem.Stop();
			})
			.Insert(2.5f, DOTweenUtils.DOToAlpha(background, 0f, 1f))
			.SetTarget(this)
			.OnComplete(delegate
			{
				base.gameObject.SetActive(false);
				InvokeCompleteEvent();
			});
		base.gameObject.SetActive(true);
		MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.CHEST_BURST);
	}

	private void OnDestroy()
	{
		this.DOKill();
	}
}
