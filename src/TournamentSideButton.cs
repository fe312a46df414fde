using UnityEngine;

public class TournamentSideButton : SpriteButton
{
	public tk2dBaseSprite sprite;

	public tk2dSpriteData availableSpriteData;

	public tk2dSpriteData inProgressSpriteData;

	public tk2dSpriteData endedSpriteData;

	public GameObject availableEffectObject;

	protected override void Start()
	{
		base.Start();
		// Checks every second, but only the ended state is set automatically. The other states
		// come from callers.
		MonoSingleton<PollingHelper>.Instance.OnOneSecondInterval += PollingHelperOneSecondIntervalHandler;
	}

	private void PollingHelperOneSecondIntervalHandler()
	{
		// All four conditions must hold. Without server time sync or a known end time, the ended
		// check is not trusted.
		if (MonoSingleton<TimeManager>.Instance.IsServerTimeSync && MonoSingleton<TournamentManager>.Instance.HasTournamentRoomId && MonoSingleton<TournamentManager>.Instance.HasValueForTournamentEndTime && MonoSingleton<TournamentManager>.Instance.HasTournamentEnded)
		{
			SetStatusEnded();
		}
	}

	public void SetStatusAvailable()
	{
		sprite.SetSprite(availableSpriteData);
		availableEffectObject.SetActiveWithCheck(true);
	}

	public void SetStatusInProgress()
	{
		sprite.SetSprite(inProgressSpriteData);
		availableEffectObject.SetActiveWithCheck(false);
	}

	public void SetStatusEnded()
	{
		sprite.SetSprite(endedSpriteData);
		availableEffectObject.SetActiveWithCheck(false);
	}

	/// <summary>
	/// Uses the same sprite as available, but without the highlight effect.
	/// </summary>
	public void SetStatusNotAvailable()
	{
		sprite.SetSprite(availableSpriteData);
		availableEffectObject.SetActiveWithCheck(false);
	}
}
