/// <summary>
/// A creature slot whose creatures AutoSpawnCreature spawns on its own.
/// </summary>
public interface IAutoSpawnCreatureSlot
{
	float AutoSpawnInterval { get; }

	bool IsAutoSpawnEnabled { get; }
}
