using System;
using DG.Tweening;
using UnityEngine;

public class AncientJadeLootbox : MonoBehaviour
{
	public SpriteButton button;

	[Space(5f)]
	public tk2dSprite head;

	public tk2dSprite behindThing;

	public tk2dSprite wingLeft;

	public tk2dSprite wingRight;

	public tk2dSprite spriteEffect;

	[Space(1f)]
	public AlertIcon alertIcon;

	public tk2dTextMesh alertText;

	public tk2dSlicedSprite effectOverlay;

	private const float ZADJUSTMENT = -1f;

	private Vector3 initialLocalPos;

	public void ToggleEffectOverlay(bool isActive)
	{
		effectOverlay.gameObject.SetActiveWithCheck(isActive);
		// With the overlay on, the box sits 1 unit lower in z than its Awake position. Turning it
		// off restores that z.
		float z = ((!isActive) ? initialLocalPos.z : (initialLocalPos.z + ZADJUSTMENT));
		base.transform.SetLocalPositionZ(z);
	}

	public void SetAlertText(string text)
	{
		alertText.SetText(text, true);
	}

	public void PlayOpenChestEffect(Action onComplete = null)
	{
		// onComplete may be null. CallActionWithCheck skips it in that case.
		OpenChestSequence().OnComplete(delegate
		{
			CallActionWithCheck(onComplete);
		});
	}

	public void PlayCloseChestEffect(Action onComplete = null)
	{
		CloseChestSequence().OnComplete(delegate
		{
			CallActionWithCheck(onComplete);
		});
	}

	private void CallActionWithCheck(Action action)
	{
		if (action != null)
		{
			action();
		}
	}

	public void GiveRewards()
	{
	}

	public void ToggleAlertIcon(bool isActive)
	{
		alertIcon.gameObject.SetActiveWithCheck(isActive);
	}

	/// <summary>
	/// Returned unplayed-wrapped so callers can chain onto it. The chest steps are nested inside.
	/// </summary>
	public Sequence OpenChestSequence()
	{
		Sequence s = DOTween.Sequence();
		s.Append(ChestSequence(true));
		return s;
	}

	public Sequence CloseChestSequence()
	{
		Sequence s = DOTween.Sequence();
		s.Append(ChestSequence(false));
		return s;
	}

	/// <summary>
	/// Opening rotates the wings to ±55° over 0.3 s, then fades the effect in and drops the head to
	/// -85 over 0.3 s, 0.6 s in all. Closing runs the same steps back to 0.
	/// </summary>
	private Sequence ChestSequence(bool isActive)
	{
		Sequence s = DOTween.Sequence();
		float wingAngle = 55f;
		float duration = 0.3f;
		float effectAlpha = 1f;
		float headY = -85f;
		if (!isActive)
		{
			wingAngle = 0f;
			duration = 0.3f;
			effectAlpha = 0f;
			headY = 0f;
		}
		s.Append(wingLeft.transform.DOLocalRotate(new Vector3(0f, 0f, wingAngle), duration));
		// The right wing mirrors the left.
		s.Join(wingRight.transform.DOLocalRotate(new Vector3(0f, 0f, 0f - wingAngle), duration));
		s.Append(spriteEffect.DOToAlpha(effectAlpha, 0.3f));
		s.Join(head.transform.DOLocalMoveY(headY, 0.3f));
		return s;
	}

	private void Init()
	{
		spriteEffect.SetAlpha(0f);
		// This animates to the closed pose over 0.6 s rather than snapping to it.
		CloseChestSequence();
		// Captured before any overlay toggle, so ToggleEffectOverlay always offsets from the Awake
		// position.
		initialLocalPos = base.transform.localPosition;
		effectOverlay.gameObject.SetActiveWithCheck(false);
	}

	private void Awake()
	{
		Init();
	}
}
