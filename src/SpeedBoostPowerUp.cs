/// <summary>
/// The fairy's speed boost: while it runs, the crabs that taps send move faster.
/// </summary>
public class SpeedBoostPowerUp : PowerUp
{
	/// <summary>
	/// Percent added to the speed of the crabs spawned while it runs.
	/// </summary>
	public int speedIncrease;

	private Stat speedBuff;

	protected override void ActivateInternal()
	{
		base.ActivateInternal();
		speedBuff = new Stat(Stat.Type.SpawnedPlayerCreatureSpeedIncrease, speedIncrease);
		MonoSingleton<GlobalStatSystem>.Instance.AddStat(speedBuff);
	}

	public override void Deactivate()
	{
		base.Deactivate();
		if (speedBuff != null)
		{
			MonoSingleton<GlobalStatSystem>.Instance.RemoveStat(speedBuff);
			speedBuff = null;
		}
	}
}
