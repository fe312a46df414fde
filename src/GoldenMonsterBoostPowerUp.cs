/// <summary>
/// While active every normal monster comes golden; a fairy grants it (GameManager reads IsActive).
/// </summary>
public class GoldenMonsterBoostPowerUp : PowerUp
{
}
