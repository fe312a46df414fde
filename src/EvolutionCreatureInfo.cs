using Newtonsoft.Json;

public class EvolutionCreatureInfo
{
	public CreatureData creatureData;

	public int slotIndex;

	public int evolutionCount;

	public bool isNewEvolution;

	public int gildLevel;

	/// <summary>
	/// Looked up as "&lt;shortKey&gt;_name" in the PlayerCreatures table.
	/// </summary>
	public string CreatureName {
		get {
			string nameKey = string.Format("{0}_{1}", creatureData.shortKey, "name");

			return Language.Get(nameKey, "PlayerCreatures");
		}
	}
}
