/*
 * An assembled custom creature: the part in each slot. It is written as the short keys of its parts
 * (the form of the save, of the cloud's customCrabData and of the set assets), and each part is
 * looked up by its key in the custom creature manager.
 */
using Newtonsoft.Json;

public class CustomCreatureData
{
	public string Body;
	public string ClawLeft;
	public string ClawRight;
	public string Legs;

	[JsonIgnore]
	public CustomCreaturePartSettings bodyPartSettings { get { return Find(Body); } set { Body = value.shortKey; } }

	[JsonIgnore]
	public CustomCreaturePartSettings leftClawPartSettings { get { return Find(ClawLeft); } set { ClawLeft = value.shortKey; } }

	[JsonIgnore]
	public CustomCreaturePartSettings rightClawPartSettings { get { return Find(ClawRight); } set { ClawRight = value.shortKey; } }

	[JsonIgnore]
	public CustomCreaturePartSettings legsPartSettings { get { return Find(Legs); } set { Legs = value.shortKey; } }

	public CustomCreaturePartSettings GetPartSettingsBySlot(CustomCreaturePartSettings.Slot slot)
	{
		switch (slot)
		{
		case CustomCreaturePartSettings.Slot.Body: return bodyPartSettings;
		case CustomCreaturePartSettings.Slot.ClawLeft: return leftClawPartSettings;
		case CustomCreaturePartSettings.Slot.ClawRight: return rightClawPartSettings;
		default: return legsPartSettings;
		}
	}

	/// <summary>
	/// Puts the part in the slot it is made for.
	/// </summary>
	public void SetPartSettings(CustomCreaturePartSettings part)
	{
		switch (part.slot)
		{
		case CustomCreaturePartSettings.Slot.Body: bodyPartSettings = part; break;
		case CustomCreaturePartSettings.Slot.ClawLeft: leftClawPartSettings = part; break;
		case CustomCreaturePartSettings.Slot.ClawRight: rightClawPartSettings = part; break;
		default: legsPartSettings = part; break;
		}
	}

	static CustomCreaturePartSettings Find(string shortKey)
	{
		return CustomCreatureManager.Instance.GetPartSettings(shortKey);
	}
}
