/*
 * PlayerSystem's save: currencies, distance, prestige, dates, the daily dungeon, gifts and the
 * cheat record. Timestamp is the server time of the save, used to pick the newer of two saves.
 */
using System;
using System.Collections.Generic;

public class PlayerSystemSaveData
{
    public string Name;
    public bool Cheat;
    public List<string> CheatAttempts;
    public BigNumber Gold;
    public BigNumber OfflineGold;
    public int Gem;
    public int Relics;
    public int Progress;
    public int Prestige;
    public int AreaIndex;
    public int BoostCount;
    public int DailyDgnDays;
    public int BurrowCrabCount;
    public DateTime Timestamp;
    public DateTime LastLogin;
    public DateTime LastPrestige;
    public DateTime LastDailyDgn;
    public DateTime BoostLastWatch;
    public DateTime GiftCheckDate;
    public DateTime EvmevanCrabOffer;
    public DailyDungeonManager.Reward DailyDgnReward;
    public GameManager.GameMode GameMode;
    public string CloudId;
    public bool Paying;
    public bool PlayerGotCompensation;
    public bool PlayerLostCoopFragments;
    public List<GiftData> PendingGift;

    /// <summary>
    /// Takes over a save from before version 10, when gold was still a double.
    /// </summary>
    public void ParseFrom(PlayerSystemSaveData_v09 data)
    {
        Name = data.Name;
        Cheat = data.Cheat;
        Gold = data.Gold;
        OfflineGold = data.OfflineGold;
        Gem = data.Gem;
        Relics = data.Relics;
        Progress = data.Progress;
        Prestige = data.Prestige;
        DailyDgnDays = data.DailyDgnDays;
        LastLogin = data.LastLogin;
        LastPrestige = data.LastPrestige;
        LastDailyDgn = data.LastDailyDgn;
        CloudId = data.CloudId;
    }
}
