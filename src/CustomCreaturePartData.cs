/*
 * One custom creature part of the player's collection. Level is the number of copies owned; a part
 * with none is still locked. Its stat bonuses grow with the level.
 */
using System.Collections.Generic;

public class CustomCreaturePartData
{
	public CustomCreaturePartData(CustomCreaturePartSettings partSettings)
	{
		PartSettings = partSettings;
	}

	public CustomCreaturePartSettings PartSettings { get; private set; }

	public int Level { get; set; }

	public bool IsNew { get; set; }

	public bool IsUnlocked { get { return Level > 0; } }

	/// <summary>
	/// A new list on each read: each bonus of the settings times the level.
	/// </summary>
	public List<Stat> StatBonus
	{
		get
		{
			var stats = new List<Stat>();
			if (PartSettings.statBonus != null)
			{
				foreach (var stat in PartSettings.statBonus)
				{
					stats.Add(new Stat(stat.type, stat.amount * Level));
				}
			}
			return stats;
		}
	}
}
