using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Combo effect: spawns the player's crab plus one crab per co-op helper, fades in the big crab,
/// swings its claws, hits the active monster, then flies off screen.
/// </summary>
public class VoltronCrabEffect : VisualEffect
{
	private const int DAMAGE_MULTIPLIER = 10;
	private const float TIME_PER_SPAWN = 0.1f;

	public Transform[] crabContainers;

	public tk2dBaseSprite[] crabSprites;

	public Transform crabContainer;

	public Transform[] clawTransforms;

	public VisualEffect[] crabSpawnVisualEffects;

	private List<CustomCreature> customCreatures = new List<CustomCreature>();

	public override void PlayEffect(Action onCompleteHandler, Action onTriggerHandler)
	{
		base.PlayEffect(onCompleteHandler, onTriggerHandler);
		for (int i = 0; i < crabSprites.Length; i++)
		{
			crabSprites[i].SetAlpha(0f);
		}
		// Pose, alpha and claw angles are reset on every play so a reused instance starts from the
		// same state.
		base.transform.SetLocalPositionY(-500f);
		for (int i = 0; i < clawTransforms.Length; i++)
		{
			clawTransforms[i].localEulerAngles = new Vector3(0f, 0f, 0f);
		}
		// The fade-in waits 0.1 s per co-op helper. With 2 helpers, fade starts at 0.2 s, claws
		// swing from 0.7 s to 1.3 s, the hit lands at 1.3 s, and the sequence completes at 1.7 s.
		float time = MonoSingleton<CoopManager>.Instance.CoopHelpersList.Count * TIME_PER_SPAWN;
		Sequence s = DOTween.Sequence();
		s.InsertCallback(0f, delegate
		{
			crabSpawnVisualEffects[0].PlayEffect(null, delegate
			{
				// Slot 0 always holds the player's crab. Helper crabs use slots 1 and up.
				CustomCreature customCreature = MonoSingleton<CustomCreatureManager>.Instance.SpawnPlayerCustomCreature(crabContainers[0].position);
				customCreature.DisableMovement();
				// The collider stays off while the crab rides the effect. It is turned back on in
				// OnComplete.
				customCreature.CrabCollider.enabled = false;
				customCreature.ChangeParent(crabContainers[0]);
				customCreature.transform.localPosition = Vector3.zero;
				customCreature.transform.localEulerAngles = Vector3.zero;
				customCreatures.Add(customCreature);
			});
			MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.GENETIC_SPLIT_ACTIVATE);
		});
		// crabSpawnVisualEffects and crabContainers need at least helper count + 1 entries.
		for (int i = 0; i < MonoSingleton<CoopManager>.Instance.CoopHelpersList.Count; i++)
		{
			VisualEffect effect = crabSpawnVisualEffects[i + 1];
			Transform container = crabContainers[i + 1];
			// Copy the index so each callback keeps its own helper number.
			int index = i;
			s.InsertCallback(0f, delegate
			{
				effect.PlayEffect(null, delegate
				{
					CustomCreature customCreature = MonoSingleton<CustomCreatureManager>.Instance.SpawnHelperCustomCreature(container.position, index);
					customCreature.DisableMovement();
					customCreature.CrabCollider.enabled = false;
					customCreature.ChangeParent(container);
					customCreature.transform.localPosition = Vector3.zero;
					customCreature.transform.localEulerAngles = Vector3.zero;
					customCreatures.Add(customCreature);
				});
			});
		}
		for (int i = 0; i < crabSprites.Length; i++)
		{
			s.Insert(time, crabSprites[i].DOToAlpha(1f, 0.3f).SetEase(Ease.OutQuart));
		}
		// Appended at the current end of the sequence, which is the end of the fade (time + 0.3
		// s).
		s.AppendCallback(delegate
		{
			MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.COLOSSAL_CRAB_COMMANDER);
		});
		for (int i = 0; i < clawTransforms.Length; i++)
		{
			Transform clawTransform = clawTransforms[i];
			s.Insert(time + 0.5f, clawTransform.DOLocalRotate(new Vector3(0f, 0f, -40f), 0.6f).SetEase(Ease.InBack, 15f));
		}
		s.AppendCallback(delegate
		{
			// Damage is player crab damage × 10 × the slot's critical damage multiplier.
			MonoSingleton<CoopGameManager>.Instance.ActiveMonster.ReceiveDamage(MonoSingleton<CustomCreatureManager>.Instance.PlayerCustomCreatureDamage * (BigNumber)DAMAGE_MULTIPLIER * (BigNumber)MonoSingleton<CustomCreatureManager>.Instance.PlayerCustomCreatureSlot.FinalCriticalDamageMultiplier);
			MonoSingleton<CoopGameManager>.Instance.ShakeCamera(0.5f, 240f, 60, 40f, 3);
			MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.COLOSSAL_CRAB_HIT);
		});
		// The move is relative, so the effect rises 2200 units from -500 and ends at 1700.
		s.Insert(time + 0.5f, base.transform.DOLocalMoveY(2200f, 1f).SetRelative().SetEase(Ease.InQuad));
		s.OnComplete(delegate
		{
			InvokeCompleteEvent();
			base.gameObject.SetActiveWithCheck(false);
			// Spawned crabs are killed and handed back their parent and collider. The list is then
			// cleared so the next play starts empty.
			for (int i = 0; i < customCreatures.Count; i++)
			{
				customCreatures[i].Die();
				customCreatures[i].ResetParent();
				customCreatures[i].CrabCollider.enabled = true;
			}
			customCreatures.Clear();
		});
		base.gameObject.SetActiveWithCheck(true);
	}
}
