using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// Prize for a rank bracket. The reward amounts are Anti-Cheat Toolkit obscured ints, so they are
/// not stored as plain values in memory.
/// </summary>
[System.Serializable]
public class TournamentPrizeSettings {
    public int rankLowerBound;
    public ObscuredInt trophyRewardAmount;
    public ObscuredInt gemRewardAmount;
    public ObscuredInt crystalRewardAmount;
    public ObscuredInt skillPointRewardAmount;
}
    
[CreateAssetMenu(fileName = "New TournamentTierSettings", menuName = "TournamentTierSettings")]
public class TournamentTierSettings : ScriptableObject {
    public int tier;
    public int minimumTrophies;
    public tk2dSpriteData tierIcon;
    public string tierNameKey;
    public TournamentPrizeSettings[] prizes;

    public ObscuredInt promotionGemRewardAmount;
    public ObscuredInt promotionCrystalRewardAmount;
    public ObscuredInt promotionSkillPointRewardAmount;

    /// <summary>
    /// tierNameKey is resolved on the "Game" sheet, not the "Skills" sheet.
    /// </summary>
    public string TierName {
        get {
            return Language.Get (tierNameKey, "Game");

        }
    }
}
