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
			string text = string.Format("{0}_{1}", (object)creatureData.shortKey, (object)"name");

			return Language.Get(text, "PlayerCreatures");
		}
	}
}
