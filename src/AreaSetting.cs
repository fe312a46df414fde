/*
 * Describes one area: its background sprite, groups of regular monster prefab paths, and the
 * Resources paths of its boss, golden monster and golden boss prefabs.
 */
using System.Collections.Generic;
using UnityEngine;

public class AreaSetting : ScriptableObject
{
	public Sprite background;

	public List<MonsterSet> monsterSets;

	[System.Serializable]
	public class MonsterSet
	{
		[Path(PathAttribute.PresetPath.Resources)]
		public string[] monstersPrefabPath;
	}

	[Path(PathAttribute.PresetPath.Resources)]
	public string bossPrefabPath;
	[Path(PathAttribute.PresetPath.Resources)]
	public string goldenMonsterPrefabPath;
	[Path(PathAttribute.PresetPath.Resources)]
	public string goldenBossPrefabPath;
}
