using UnityEngine;

/// <summary>
/// The Golden Ray: the gold of many monsters of the current distance at once, raised by the
/// Golden Ray gold boost stat.
/// </summary>
public class MassiveGoldSpecialPowerUp : PowerUp
{
	/// <summary>
	/// How many monsters' gold one ray gives.
	/// </summary>
	public float monsterGoldMultiplier;

	protected override void ActivateInternal()
	{
		base.ActivateInternal();
		BigNumber gold = CalculateGold();
		PlayerSystem.Instance.AddGold(gold);
		MonoSingleton<CoinManager>.Instance.CreateCoinExplosion(gold, 20);
	}

	public override string GetDescriptionDynamicValueString()
	{
		return NumberUtils.ToGameDisplayString(CalculateGold());
	}

	private BigNumber CalculateGold()
	{
		// A boost of 50 gives 1.5 times the gold.
		float multiplier = monsterGoldMultiplier * (1f + MonoSingleton<GlobalStatSystem>.Instance.GoldenRayGoldBoost / 100f);
		return PlayerSystem.Instance.GetCurrentLevelMonsterGold() * (BigNumber)multiplier;
	}
}
