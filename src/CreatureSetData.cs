/// <summary>
/// There is no constructor. New instances start with a null key, false and zero.
/// </summary>
public class CreatureSetData
{
	public string shortKey;

	public bool isNew;

	public int noOfSet;
}
