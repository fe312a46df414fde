/*
 * Banner for a completed artifact set. The background fades in, the text springs in with an
 * elastic scale, and particles play for a while before the text and background fade out together.
 * At the end the object is deactivated.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;
using DG.Tweening;

public class ArtifactSetCompleteEffect : VisualEffect
{
	public tk2dBaseSprite background;

	public tk2dTextMesh textMesh;

	/// <summary>
	/// Maps data serialized under the name particleSystem onto this field.
	/// </summary>
	[FormerlySerializedAs("particleSystem")]
	public ParticleSystem effectsParticleSystem;

	public override void PlayEffect(Action onCompleteHandler, Action onTriggerHandler)
	{
		base.PlayEffect(onCompleteHandler, onTriggerHandler);
		// Resets alpha and scale so that every play starts from the same hidden state.
		this.background.SetAlpha(0f);
		this.textMesh.transform.localScale = Vector3.zero;
		this.textMesh.SetAlpha(1f);
		// Insert places each step at an absolute time: background fades 0–0.3s, text scales
		// 0.2–0.7s, particles run from 0.2s to 2s, and both fade out from 2.5s to 3.5s, when the
		// object hides.
		DOTween.Sequence().Insert(0f, DOTweenUtils.DOToAlpha(this.background, 1f, 0.3f)).Insert(0.2f, this.textMesh.transform.DOScale(1f, 0.5f).SetEase(Ease.OutElastic)).InsertCallback(0.2f, delegate
		{
			this.effectsParticleSystem.Play();
		}).InsertCallback(2f, delegate
		{
			this.effectsParticleSystem.Stop();
		}).Insert(2.5f, DOTweenUtils.DOToAlpha(this.textMesh, 0f, 1f)).Insert(2.5f, DOTweenUtils.DOToAlpha(this.background, 0f, 1f)).OnComplete(delegate
		{
			base.gameObject.SetActive(false);
		});
		base.gameObject.SetActive(true);
	}
}
