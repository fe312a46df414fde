/*
 * Pop-up shown when the EvmevanCrab creature is bought. A glow spins forever from Awake. Each
 * play shows the creature's thumbnail, grows the glow and icon, fires the trigger event partway
 * through, shrinks them again, and then hides the object and fires the complete event.
 */
using System;
using UnityEngine;
using DG.Tweening;

public class EvmevanCrabBuyEffect : VisualEffect
{
	public Transform glowEffectContainer;

	public Transform iconContainer;

	public tk2dBaseSprite iconSprite;

	private void Awake()
	{
		// Turns the glow by -30 degrees each second. Incremental loops keep adding to the angle,
		// so the spin never resets or stops.
		this.glowEffectContainer.DORotate(new Vector3(0f, 0f, -30f), 1f, RotateMode.Fast).SetRelative().SetLoops(-1, LoopType.Incremental);
	}

	public override void PlayEffect(Action onCompleteHandler, Action onTriggerHandler)
	{
		base.PlayEffect(onCompleteHandler, onTriggerHandler);
		// The thumbnail comes from whichever slot currently holds this creature type.
		SpecialCreatureSlot creatureSlotByCreatureType = SpecialCreatureSystem.Instance.GetCreatureSlotByCreatureType(SpecialCreatureSystem.CreatureType.EvmevanCrab);
		// Both containers start at zero scale so that each play pops in from nothing, even after
		// an earlier run.
		this.glowEffectContainer.localScale = Vector3.zero;
		this.iconContainer.localScale = Vector3.zero;
		this.iconSprite.SetSprite(creatureSlotByCreatureType.CreatureThumbnailSprite);
		// Timeline: grow 0–0.3s, hold until 1.3s, trigger at 1.3s, shrink 1.3–1.6s, then wait
		// until 2.6s before the object hides and the complete event fires.
		DOTween.Sequence().Append(this.glowEffectContainer.DOScale(1f, 0.3f)).Join(this.iconContainer.DOScale(1f, 0.3f)).AppendInterval(1f).AppendCallback(delegate
		{
			base.InvokeTriggerEvent();
		}).Append(this.glowEffectContainer.DOScale(0f, 0.3f)).Join(this.iconContainer.DOScale(0f, 0.3f)).AppendInterval(1f).OnComplete(delegate
		{
			base.gameObject.SetActive(false);
			base.InvokeCompleteEvent();
		});
		base.gameObject.SetActive(true);
	}
}
