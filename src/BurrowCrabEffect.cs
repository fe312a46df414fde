using System;
using DG.Tweening;

/// <summary>
/// Plays the burrow sequence. A crack and dirt burst appear at 0.5 s and the zoom-in starts at 1.2
/// s. Four seconds of digging follow, then a zoom-out, and after completion a second burst where
/// the crab comes up.
/// </summary>
public class BurrowCrabEffect : VisualEffect
{
	public tk2dCamera gameCamera;

	public UnityEngine.Camera effectCamera;

	public UnityEngine.Transform backgroundTransform;

	public UnityEngine.SpriteRenderer[] backgroundSprites;

	public tk2dSpriteAnimator crabLegAnimator;

	public UnityEngine.Transform crabTransform;

	public tk2dSpriteGroup crabSpriteGroup;

	public tk2dBaseSprite overlay;

	public UnityEngine.ParticleSystem crabLandParticleSystem;

	public UnityEngine.ParticleSystem[] crabMoveParticleSystems;

	public UnityEngine.SpriteRenderer backgroundCrack;

	public UnityEngine.GameObject burrowCrabEffectContainer;

	public float effectCameraZoomOutSize = 1920f;

	public float effectCameraZoomInSize = 960f;

	public float gameCameraZoomOutSize = 1f;

	public float gameCameraZoomInSize = 2f;

	public int backgroundPositionLoops = 8;

	public float crabLegAnimationClipFpsSlow = 2f;

	public float crabLegAnimationClipFpsFast = 16f;

	public override void PlayEffect(System.Action onCompleteHandler = null, System.Action onTriggerHandler = null)
	{
		base.PlayEffect(onCompleteHandler, onTriggerHandler);
		// Reset every piece the sequence animates, so each play starts from the top of the
		// background, invisible sprites and the zoomed-out camera.
		backgroundTransform.SetPositionY(0f);
		for (int i = 0; i < backgroundSprites.Length; i++)
		{
			backgroundSprites[i].SetAlpha(0f);
		}
		crabSpriteGroup.SetAlpha(0f);
		effectCamera.orthographicSize = effectCameraZoomOutSize;
		effectCamera.gameObject.SetActiveWithCheck(true);
		crabLegAnimator.ClipFps = crabLegAnimationClipFpsSlow;
		crabLegAnimator.Play("burrow_crab_leg_drop");
		backgroundCrack.DOKill(true);
		backgroundCrack.gameObject.SetActiveWithCheck(false);
		backgroundCrack.transform.SetPositionY(gameCamera.transform.position.y);
		backgroundCrack.SetAlpha(1f);
		overlay.SetAlpha(0f);
		overlay.gameObject.SetActiveWithCheck(true);
		backgroundTransform.localScale = UnityEngine.Vector3.one;
		burrowCrabEffectContainer.SetActiveWithCheck(true);
		DOTween.Sequence().AppendInterval(0.5f).AppendCallback(delegate
		{
			backgroundCrack.gameObject.SetActiveWithCheck(true);
			MonoSingleton<EffectsManager>.Instance.PlayEffect(EffectsManager.Effects.DirtBurst, backgroundCrack.transform.position);
			MonoSingleton<GameManager>.Instance.ShakeCamera(0.7f, 100f, 60, 40f);
			MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.BURROW_CRAB_LAND);
		})
			.AppendInterval(0.7f)
			.Append(effectCamera.DOOrthoSize(effectCameraZoomInSize, 0.5f).SetEase(Ease.InCubic))
			.Join(DOTweenUtils.DOZoomFactor(gameCamera, gameCameraZoomInSize, 0.5f).SetEase(Ease.InCubic))
			.Join(GetBackgroundAlphaTween(1f, 0.5f).SetEase(Ease.InCubic))
			.Join(DOTweenUtils.DOToAlpha(overlay, 0.6f, 0.2f).SetEase(Ease.InCubic))
			.Join(crabSpriteGroup.DOToAlpha(1f, 0.5f).SetEase(Ease.InCubic))
			.AppendInterval(0.2f)
			.AppendCallback(delegate
			{
				effectCamera.DOShakePosition(5f, new UnityEngine.Vector3(100f, 0f, 0f), 40, 40f, true);
				for (int i = 0; i < crabMoveParticleSystems.Length; i++)
				{
					crabMoveParticleSystems[i].Play();
				}
			})
			.AppendCallback(delegate
			{
				backgroundCrack.gameObject.SetActiveWithCheck(false);
				crabLegAnimator.Play("burrow_crab_leg_move");
				MonoSingleton<AudioManager>.Instance.PlayLoopSound(LoopAudio.BURROW_CRAB_DIG);
				MonoSingleton<UIManager>.Instance.MoveProgressRuler(100, 4f);
				// The trigger event fires as digging starts, not when it ends.
				InvokeTriggerEvent();
				// The dig loop stops at 3 s, one second before the 4 s movement finishes.
				DOVirtual.DelayedCall(3f, delegate
				{
					MonoSingleton<AudioManager>.Instance.StopLoopSound(LoopAudio.BURROW_CRAB_DIG);
				}, false);
			})
			.Append(GetBackgroundPositionTween(backgroundPositionLoops, 4f))
			.Join(GetLegAnimatorTween(crabLegAnimationClipFpsFast, 4f))
			.AppendCallback(delegate
			{
				for (int i = 0; i < crabMoveParticleSystems.Length; i++)
				{
					crabMoveParticleSystems[i].Stop();
				}
			})
			.Append(effectCamera.DOOrthoSize(effectCameraZoomOutSize, 0.5f).SetEase(Ease.InCubic))
			.Join(DOTweenUtils.DOZoomFactor(gameCamera, gameCameraZoomOutSize, 0.5f).SetEase(Ease.InCubic))
			.Join(GetBackgroundAlphaTween(0f, 0.5f).SetEase(Ease.InCubic))
			.Join(DOTweenUtils.DOToAlpha(overlay, 0f, 0.5f))
			.AppendCallback(delegate
			{
				effectCamera.gameObject.SetActiveWithCheck(false);
			})
			.OnComplete(delegate
			{
				// Completion is reported before the exit burst; the container stays active for the
				// 3 s crack fade after this.
				InvokeCompleteEvent();
				backgroundCrack.transform.SetPositionY(gameCamera.transform.position.y);
				backgroundCrack.gameObject.SetActiveWithCheck(true);
				MonoSingleton<EffectsManager>.Instance.PlayEffect(EffectsManager.Effects.DirtBurst, backgroundCrack.transform.position);
				MonoSingleton<GameManager>.Instance.ShakeCamera(0.5f, 100f, 60, 40f);
				backgroundCrack.DOFade(0f, 3f).OnComplete(delegate
				{
					burrowCrabEffectContainer.SetActiveWithCheck(false);
					overlay.gameObject.SetActiveWithCheck(false);
				});
			});
	}

	private Tween GetBackgroundAlphaTween(float alpha, float duration)
	{
		Sequence sequence = DOTween.Sequence();
		for (int i = 0; i < backgroundSprites.Length; i++)
		{
			sequence.Join(DOTweenUtils.DOToAlpha(backgroundSprites[i], alpha, duration));
		}
		return sequence;
	}

	private Tween GetBackgroundPositionTween(int loops, float duration)
	{
		Sequence sequence = DOTween.Sequence();
		// Each relative loop moves the background down 1342. With 8 loops over 4 s, each lap takes
		// 0.5 s; the next line snaps it back to 0.
		sequence.Append(backgroundTransform.DOLocalMoveY(-1342f, duration / loops).SetRelative().SetLoops(loops));
		sequence.Append(backgroundTransform.DOLocalMoveY(0f, 0f));
		sequence.SetEase(Ease.InOutSine);
		return sequence;
	}

	private Tween GetLegAnimatorTween(float clipFps, float duration)
	{
		// Read when the sequence is built, after PlayEffect set the slow rate, so the legs go 2 →
		// 16 fps over 2 s and back to 2 over 2 s.
		float originalClipFps = crabLegAnimator.ClipFps;
		Sequence sequence = DOTween.Sequence();
		sequence.Append(DOTweenUtils.DOClipFps(crabLegAnimator, clipFps, duration / 2f)).Append(DOTweenUtils.DOClipFps(crabLegAnimator, originalClipFps, duration / 2f));
		sequence.SetEase(Ease.InOutSine);
		return sequence;
	}
}
