/*
 * Drives the golden creature of the gold ability. It flies in from below, latches onto the active
 * monster, grows with each accepted tap and flies back out when the monster dies or is
 * deactivated. After the fly-in tween finishes, Activate subscribes to the monster died, settled
 * and deactivated events, which route to Detach and Attach; Deactivate unsubscribes and hides it.
 * While attached, LateUpdate shifts it by however far the monster's centre transform moved that
 * frame. Attach and Detach tween the root scale, while IncreaseSize and ResetSize set the body
 * scale and track it in currentSize.
 */
using UnityEngine;
using DG.Tweening;

public class GoldCreature : MonoBehaviour
{
	private const string STAND_ANIMATION_NAME = "golden_leech_stand";
	private const string FLY_ANIMATION_NAME = "golden_leech_fly";

	public tk2dSpriteAnimator mainAnimator;
	public tk2dSpriteAnimator bodyAnimator;
	public Transform shadowTransform;
	public Transform bodyTransform;
	public tk2dBaseSprite bodySprite;
	public Area shootGoldArea;

	[HideInInspector]
	public Transform attachedTransform;
	public string standAnimationName = STAND_ANIMATION_NAME;
	public string flyAnimationName = FLY_ANIMATION_NAME;
	public string standBodyAnimationName = string.Empty;
	public string flyBodyAnimationName = string.Empty;

	public float initialSize = 0.2f;
	public float maxSize = 1f;
	/// <summary>
	/// Growth per accepted tap. Going from 0.2 to a maximum of 1 allows about 100 steps.
	/// </summary>
	public float sizeIncreasePerClick = 0.008f;

	public float shadowStandY = -150f;
	public float shadowFlyY = -300f;
	public Vector3 shadowStandScale = new Vector3 (1f, 1f, 1f);
	public Vector3 shadowFlyScale = new Vector3 (0.6f, 0.6f, 1f);

	private Transform thisTransform;
	/// <summary>
	/// World position of attachedTransform in the previous frame, used to work out that frame's
	/// movement.
	/// </summary>
	private Vector3 previousAttachedTransformPosition;
	/// <summary>
	/// Resting spot captured in Awake. Activate flies to it and Detach returns to it.
	/// </summary>
	private Vector3 startingLocalPosition;

	/// <summary>
	/// Body scale built up by taps. Attach targets it when the root and body are the same
	/// transform.
	/// </summary>
	private float currentSize = 0.2f;

	private void Awake ()
	{
		thisTransform = transform;
		startingLocalPosition = thisTransform.localPosition;
		if (attachedTransform != null)
		{
			previousAttachedTransformPosition = attachedTransform.position;
		}
		// Kept hidden until Activate is called.
		gameObject.SetActive (false);
	}

	private void LateUpdate ()
	{
		if (attachedTransform != null)
		{
			// Moves by the monster's per-frame delta instead of snapping to it, so the creature
			// keeps its own offset from the monster's centre.
			Vector3 attachedOffset = attachedTransform.position - previousAttachedTransformPosition;
			thisTransform.position = thisTransform.position + attachedOffset;
			previousAttachedTransformPosition = attachedTransform.position;
		}
	}

	public void Attach (Monster monster)
	{
		// Running tweens are killed first so the new scale and shadow tweens do not compete with
		// them.
		if (DOTween.IsTweening (thisTransform))
		{
			thisTransform.DOKill ();
		}
		if (DOTween.IsTweening (shadowTransform))
		{
			shadowTransform.DOKill ();
		}
		float referenceSize = -0.2f;
		float referenceTime = 0.5f;
		// Relative scale change toward the attached size, which is fixed at 0.8 when root and body
		// differ. Duration is 0.5 s per 0.2 of change. Example: root scale 1 to 0.8 gives an
		// offset of -0.2 and 0.5 s.
		float offset = currentSize - thisTransform.localScale.x;
		if (thisTransform != bodyTransform)
		{
			offset = 0.8f - thisTransform.localScale.x;
		}
		float time = Mathf.Abs (offset / referenceSize) * referenceTime;
		thisTransform.DOScale (offset, time).SetRelative (true).SetEase (Ease.InOutSine).OnComplete (() =>
			{
				// The creature attaches only after shrinking. If the monster has no
				// centreVertexController it stays unattached, no stand animation plays and the
				// wing loop keeps going.
				attachedTransform = monster.animationController.centerVertexController;
				if (attachedTransform != null)
				{
					previousAttachedTransformPosition = attachedTransform.position;
		            mainAnimator.Play(standAnimationName);
		            if (bodyAnimator != null)
		            {
		                bodyAnimator.Play(standBodyAnimationName);
		            }

        			MonoSingleton<AudioManager>.Instance.StopLoopSound(LoopAudio.GOLDEN_LEECH_WINGS_LOOP, 0f);
				}
			});
		shadowTransform.DOScale (shadowStandScale, time).SetEase (Ease.InOutSine);
		shadowTransform.DOLocalMoveY (shadowStandY, time).SetEase (Ease.InOutSine);
	}

	public void Detach ()
	{
		if (DOTween.IsTweening (thisTransform))
		{
			thisTransform.DOKill ();
		}
		if (DOTween.IsTweening (shadowTransform))
		{
			shadowTransform.DOKill ();
		}

		// Cleared before the tweens start so LateUpdate stops following during the fly-back.
		attachedTransform = null;
		float referenceSize = 0.2f;
		float referenceTime = 0.5f;
		// Flying size is 0.2 above the attached size. Example with separate root and body: root
		// 0.8 gives an offset of 0.2 and 0.5 s, returning to the scale of 1 that Activate uses.
		float offset = currentSize + referenceSize - thisTransform.localScale.x;
		if (thisTransform != bodyTransform)
		{
			offset = 0.8f + referenceSize - thisTransform.localScale.x;
		}
		float time = Mathf.Abs (offset / referenceSize) * referenceTime;
        mainAnimator.Play(flyAnimationName);
        if (bodyAnimator != null)
        {
            bodyAnimator.Play(flyBodyAnimationName);
        }

		thisTransform.DOScale (offset, time).SetRelative (true).SetEase (Ease.InOutSine);
		// Returns to the resting spot, because following the monster may have moved the creature
		// away from it.
		thisTransform.DOLocalMove (startingLocalPosition, time).SetEase (Ease.InOutSine);
		shadowTransform.DOScale (shadowFlyScale, time).SetEase (Ease.InOutSine);
		shadowTransform.DOLocalMoveY (shadowFlyY, time).SetEase (Ease.InOutSine);

		MonoSingleton<AudioManager>.Instance.PlayLoopSound(LoopAudio.GOLDEN_LEECH_WINGS_LOOP, 0f);
	}

	#region Event handler
	/// <summary>
	/// Also handles OnMonsterDeactivated, so a monster leaving counts the same as a monster dying.
	/// </summary>
	private void MonsterDiedHandler (Monster monster)
	{
		Detach ();
	}

	private void MonsterSettledHandler (Monster monster)
	{
		Attach (monster);
	}
	#endregion

	public void IncreaseSize ()
	{
		// A step that would pass maxSize is skipped whole, so the size stops at or just below
		// maxSize.
		if (currentSize + sizeIncreasePerClick > maxSize)
		{
			return;
		}
		Vector3 localAddScale = new Vector3 (sizeIncreasePerClick, sizeIncreasePerClick, 0f);
		bodyTransform.localScale = bodyTransform.localScale + localAddScale;
		currentSize = currentSize + sizeIncreasePerClick;
	}

	public void ResetSize ()
	{
		// Z stays 1 while X and Y restart at initialSize. IncreaseSize never changes Z.
		Vector3 localSetScale = new Vector3 (1f * initialSize, 1f * initialSize, 1f);
		bodyTransform.localScale = localSetScale;
		currentSize = initialSize;
	}

	public void Activate ()
	{
		if (DOTween.IsTweening (thisTransform))
		{
			thisTransform.DOKill ();
		}

		// The enhanced sprite is shown whenever the gold-enhance stat is positive, the same test
		// GoldPowerUp uses for its per-tap payout.
		if (MonoSingleton<GlobalStatSystem>.Instance.SkillGoldEnhance > 0)
		{
			bodySprite.SetSprite (MonoSingleton<SpriteSettingManager>.Instance.powerupGoldCreatureBodyEnhanced);
		}
		else
		{
			bodySprite.SetSprite (MonoSingleton<SpriteSettingManager>.Instance.powerupGoldCreatureBodyNormal);
		}

		gameObject.SetActive (true);
		ResetSize ();
		thisTransform.localScale = Vector3.one;
		// Starts far below the resting spot and rises to it over 3 s.
		thisTransform.localPosition = new Vector3 (0f, -2100f, 0f);
		shadowTransform.localScale = shadowFlyScale;
		shadowTransform.SetLocalPositionY (shadowFlyY);
        mainAnimator.Play(flyAnimationName);
        if (bodyAnimator != null)
        {
            bodyAnimator.Play(flyBodyAnimationName);
        }

		thisTransform.DOLocalMove (startingLocalPosition, 3f).SetEase (Ease.OutSine).OnComplete (() =>
			{
				// Attaches straight away only if the active monster is already stationary and
				// alive. Otherwise it waits for the settled event.
				if (MonsterSystem.Instance.ActiveMonster.CurrentMovementState == Monster.MovementState.Stationary && MonsterSystem.Instance.ActiveMonster.CurrentState == Monster.State.Alive)
				{
					Attach (MonsterSystem.Instance.ActiveMonster);
				}
				// Subscribed only after the fly-in, so monster events during the 3 s approach are
				// not handled.
				MonsterSystem.Instance.OnMonsterDied += MonsterDiedHandler;
				MonsterSystem.Instance.OnMonsterSettled += MonsterSettledHandler;
				MonsterSystem.Instance.OnMonsterDeactivated += MonsterDiedHandler;
			});
			
        MonoSingleton<AudioManager>.Instance.PlayLoopSound(LoopAudio.GOLDEN_LEECH_WINGS_LOOP, 0f);
	}

	public void Deactivate ()
	{
		// Unsubscribing is a no-op for events that were never subscribed, for example when the
		// fly-in has not finished.
		MonsterSystem.Instance.OnMonsterDied -= MonsterDiedHandler;
		MonsterSystem.Instance.OnMonsterSettled -= MonsterSettledHandler;
		MonsterSystem.Instance.OnMonsterDeactivated -= MonsterDiedHandler;
		thisTransform.DOKill ();
		attachedTransform = null;
		gameObject.SetActive (false);

		MonoSingleton<AudioManager>.Instance.StopLoopSound(LoopAudio.GOLDEN_LEECH_WINGS_LOOP, 0f);
	}

	public Vector3 GetShootGoldPosition ()
	{
		// Random point in shootGoldArea, used by GoldPowerUp as the origin of per-tap coin drops.
		return shootGoldArea.GetRandomPosition ();
	}
}
