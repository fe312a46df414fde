using Newtonsoft.Json;

public class CrystalData
{
	public int crystalIndex;

	public CrystalManager.CrystalType crystalType;

	public int crystalCount;

	public bool isNewCrystal;

	/// <summary>
	/// Copies every field, so the clone does not follow later changes to the managed record.
	/// </summary>
	public CrystalData Clone()
	{
		return new CrystalData
		{
			crystalIndex = crystalIndex,
			crystalType = crystalType,
			crystalCount = crystalCount,
			isNewCrystal = isNewCrystal
		};
	}
}
