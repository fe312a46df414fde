/*
 * Groups artifacts into a set with a shared stat bonus, a UI color and a family.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class ArtifactSetData : ScriptableObject
{ 
	public const string LOCALIZATION_SHEET_NAME = "Artifacts";
	public int id;
	public ArtifactData[] artifacts;
	public Stat setStatBonus;
	public ColorSettingManager.UIArtifactColor setColorSetting;

	public enum ArtifactFamily
	{
		General,
		FamilyA,
		FamilyB,
		FamilyC
	}

	public ArtifactFamily family;

	public string Name
	{
		get
		{
			// The key is built from the numeric id rather than a short key, so id 3 gives
			// "artifact_set_3_name".
			string key = string.Format("artifact_set_{0}_{1}", id.ToString(), "name");
			return Language.Get(key, LOCALIZATION_SHEET_NAME);
		}
	}
}
