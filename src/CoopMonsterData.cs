/*
 * Editor-creatable asset giving a co-op monster's prefab and sprite Resources paths. Its name is
 * read from the Game sheet under "monster_{shortKey}_name".
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

[CreateAssetMenu(fileName = "New CoopMonsterData", menuName = "CoopMonsterData")]
public class CoopMonsterData : ScriptableObject 
{  
	public const string LOCALIZATION_SHEET_NAME = "Game";
	[Path(PathAttribute.PresetPath.Resources)]
	public string monsterPrefabPath;
	[Path(PathAttribute.PresetPath.Resources)]
	public string monsterSpritePath;

	public string shortKey;

	public string Name
	{
		get
		{
			string key = string.Format("monster_{0}_{1}", shortKey, "name");
			return Language.Get(key, LOCALIZATION_SHEET_NAME);
		}
	}
}
