/// <summary>
/// Instant Kill: the monster in view dies at once, as one the crabs kill, with its gold, drops
/// and progress.
/// </summary>
public class InstantKillSpecialPowerUp : PowerUp
{
	protected override void ActivateInternal()
	{
		base.ActivateInternal();
		MonsterSystem.Instance.ActiveMonster.Kill();
	}
}
