/*
 * Central store of balancing constants: damage and cost coefficients for player and auto
 * creatures, monster health and gold curves, offline gold limits, feature unlock thresholds,
 * tournament prize and tier tables, and fixed follow and rate rewards. The nested structs hold
 * values only, with no logic. A lazy singleton exposes the asset: Instance returns the copy that
 * registered in OnEnable, or loads Settings/FormulaSettings from Resources.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class FormulaSettings : ScriptableObject
{
	#region Members
	
	/// <summary>
	/// Data saved under the old field name playerCreatureDamage still loads into this array.
	/// </summary>
	[UnityEngine.Serialization.FormerlySerializedAs("playerCreatureDamage")]
    public PlayerCreatureDamageVariables[] playerCreatureDamageVars;
    public PlayerCreatureCostVariables[] playerCreatureCostVars;
    public AutoCreatureDamageVariables autoCreatureDamageVars;
	public AutoCreatureCostVariables autoCreatureCostVars;
    public MonsterHealthVariables monsterHealthVars;
    public MonsterGoldVariables monsterGoldVars;
    public GameVariables gameVars;
	public TournamentVariables tournamentVars;
	public RewardVariables rewardVars;

    /// <summary>
    /// Each struct is marked serializable so its fields are saved inline in this asset and edited
    /// in the inspector.
    /// </summary>
    [System.Serializable]
    public struct PlayerCreatureDamageVariables
    {
        public double x;
        public double a;
        public double b;
        public float multiplier;
    }

    [System.Serializable]
    public struct PlayerCreatureCostVariables
    {
        public double x;
        public double y;
        public double a;
    }

    [System.Serializable]
    public struct AutoCreatureDamageVariables
    {
    	public double powerBaseX;
    	public double powerBaseY;
    	public double powerBaseZ;
    	public double multiplierX;
		public double multiplierY;
		public double multiplierZ;
    	public float evolveMultiplier;
    	public int evolveConstant;
    }

	[System.Serializable]
    public struct AutoCreatureCostVariables
    {
    	public double x;
    	public float evolveCostMultiplier;
    	public float evolveUpgradeMultiplier;
    }

    [System.Serializable]
    public struct MonsterHealthVariables
    {
        public double x;
        public double y;
        public double z;
        public double bossMultiplier;

		public int dailyDungeonLevelBuff;
		public int curveLvl;
		/// <summary>
		/// ObscuredInt keeps these health values masked in memory, and they convert back to int
		/// when read.
		/// </summary>
		public ObscuredInt[] dailyDungeonHealth;
    }

    [System.Serializable]
    public struct MonsterGoldVariables
    {
        public double x;
        public double y;
        public double bossMultiplier;
        public double goldenMultiplier;
        public double goldenBossMultiplier;
        public float offlineGoldMultiplier;
        public float offlineGoldHoursLimit;
        public int[] offlineGoldLimitProgress;
        public float[] offlineGoldMaxMultiplier;
        public float[] offlineGoldModifiers;
        public float offlineGoldBonusMultiplier;

        public float monsterGoldBoostMultiplier;
        public int monsterGoldBoostUnlockProgressRequirement;
        public int prestigeMultiplier;
    }

    [System.Serializable]
    public struct GameVariables
    {
		public int prestigeLevelRequirement;

		public int dailyDungeonProgressRequirement;

        public int massiveGoldPowerUpProgressRequirement;
        public int fairyBasicUnlockProgressRequirement;
        public int fairyAdvancedUnlockProgressRequirement;

        public int goldenMonsterUnlockProgressRequirement;

        public int monthlyEventUnlockProgressRequirement;
    }
	
	[System.Serializable]
	public struct TournamentVariables
	{
		public int defaultMaxPlayersPerRoom;
		
		public TournamentPrizeSettings[] prizes;
        public TournamentTierSettings[] tiers;
		public TournamentTierSettings[] allTiers;
	}

	[System.Serializable]
	public struct RewardVariables
	{
		public RewardItemData followReward;
		public RewardItemData rateReward;
	}

    #endregion
    
    #region Singleton
    
    private static FormulaSettings instance;
    
    public static FormulaSettings Instance
    {
        get
        {
            // Resources.Load returns null when no FormulaSettings asset exists at that path.
            // Instance then returns null and retries the load on the next access.
            if (instance == null)
            {
                instance = LoadFromResources();
            }
            
            return instance;
        }
    }
    
    private static FormulaSettings LoadFromResources()
    {
        return Resources.Load("Settings/FormulaSettings") as FormulaSettings;
    }
    
    public void OnEnable()
    {
        // The first enabled asset is kept. Any other copy only logs a warning, so Instance keeps
        // pointing at the first one.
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
