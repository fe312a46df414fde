/// <summary>
/// The monster gold boost ("Claw of Midas"). At level 2 it is the super boost, which also raises
/// the offline gold while it runs.
/// </summary>
public class MonsterGoldBoostSpecialPowerUp : PowerUp
{
	private const int SUPER_LEVEL = 2;

	public bool IsSuperActive
	{
		get
		{
			return IsActive && level >= SUPER_LEVEL;
		}
	}
}
