/*
 * TutorialManager's save: one flag per tutorial step or feature unlock already seen.
 */
public class TutorialManagerSaveData
{
    /// <summary>
    /// All flags start false in a new instance, so a fresh save counts every step as not yet seen.
    /// The class holds only data, with no order or rule that ties one flag to another.
    /// </summary>
    public bool StartedGame;
    public bool FirstCrab;
    public bool TenCrab;
    public bool FirstQueen;
    public bool FirstPowerUp;
    public bool FirstBossExpired;
    public bool FirstRelic;
    public bool FirstFairy;
    public bool FirstPrestige;
    public bool FirstEvolution;
    public bool FirstTalent;
    public bool GiftedGold;
    public bool FirstCrystal;
    public bool SkillTree;
    public bool FirstTournamentAvailable;
    public bool FirstTournamentJoin;
    public bool RemindVipSubscription;
    public bool GeneLabUnlock;
    public bool CoopUnlock;
    public bool DgnUnlock;
    public bool FirstDgn;
    public bool FirstJade;
}
