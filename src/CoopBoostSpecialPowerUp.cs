/// <summary>
/// The co-op boost that enough taps in a co-op battle set off; while active the spawned crabs get
/// the boost aura (CoopGameManager reads IsActive).
/// </summary>
public class CoopBoostSpecialPowerUp : PowerUp
{
}
