/// <summary>
/// Looping sound ids, each played on its own AudioSource by AudioManager.
/// </summary>
public enum LoopAudio
{
	NONE = 0,
	BURROW_CRAB_DIG,
	EGGROLL_LOOP,
	FAIRY_LOOP,
	GOLDEN_LEECH_WINGS_LOOP,
	JADE_LASER_LOOP,
	PEARL_CRAB_WINGS_LOOP,
	SPECIAL_TAPPER_CRAB_LOOP,
}
