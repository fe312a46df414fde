/// <summary>
/// Background music ids.
/// </summary>
public enum Music
{
	NONE = 0,
	BGM_INTRO,
	BGM_LOOP,
}
