/*
 * Lists the co-op monster data for normal, special and event encounters. The asset is reached
 * through a lazy singleton that prefers the instance registered in OnEnable, otherwise loads
 * Settings/MonsterSettings from Resources, and only warns when a second copy is enabled.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "New MonsterSettings", menuName = "MonsterSettings")]
public class MonsterSettings : ScriptableObject
{
	public CoopMonsterData coopNormalMonsterData;
	public CoopMonsterData[] coopSpecialMonsterDataList;

	public CoopMonsterData coopEventNormalMonsterData;
	public CoopMonsterData coopEventSpecialMonsterData;

	#region Singleton
	
	private static MonsterSettings instance;
	
	public static MonsterSettings Instance
	{
		get
		{
			if (instance == null)
			{
				instance = LoadFromResources();
			}
			
			return instance;
		}
	}
	
	private static MonsterSettings LoadFromResources()
	{
		return Resources.Load("Settings/MonsterSettings") as MonsterSettings;
	}
	
	public void OnEnable()
	{
		if (instance == null)
		{
			instance = this;
		}
		else
		{
			Debug.LogWarning("Already has an instance!");
		}
	}
	
	#endregion
}
