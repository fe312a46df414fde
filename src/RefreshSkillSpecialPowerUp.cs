/// <summary>
/// Refresh Skills: ends the cooldown of every ability that is waiting for one, the abilities the
/// shop prices it from. Each skill button plays its refresh effect.
/// </summary>
public class RefreshSkillSpecialPowerUp : PowerUp
{
	protected override void ActivateInternal()
	{
		base.ActivateInternal();
		foreach (PowerUp powerUp in MonoSingleton<PowerUpManager>.Instance.powerUps)
		{
			if (!powerUp.IsActive && powerUp.IsInCooldown)
			{
				powerUp.ResetCooldown();
			}
		}
	}
}
