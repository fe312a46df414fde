using System;
using UnityEngine;

/// <summary>
/// Reward burst of gems, crystals, skill points, trophies and chests. The variant without a sprite
/// plays only the burst, from the given position.
/// </summary>
public class ReceiveTournamentRewardEffect : ClaimMissionGemEffect
{
	public void PlayEffectWithNoSprite(Action onCompleteHandler, Action onTriggerHandler, Vector3 position)
	{
		base.transform.position = position;
		sprite.gameObject.SetActive(false);
		glowTransform.gameObject.SetActive(false);
		PlayEffect(delegate
		{
			sprite.gameObject.SetActive(true);
			glowTransform.gameObject.SetActive(true);
			if (onCompleteHandler != null)
			{
				onCompleteHandler();
			}
		}, onTriggerHandler);
	}
}
