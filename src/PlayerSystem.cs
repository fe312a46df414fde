using System;
using System.Collections.Generic;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// Singleton player state. Reading Instance creates it lazily, and the constructor registers it
/// with SaveGameSystem under the key "Player", so the first read also registers it.
/// </summary>
public class PlayerSystem : ISaveGameDataHandler
{
    #region ISaveGameData implementation
    private string cloudSaveId = string.Empty;
    public int GoldBoostAdWatchCount;
    /// <summary>
    /// The 1900 date part never equals today's date, so the first RecordGoldBoostAdWatched starts
    /// the count from zero.
    /// </summary>
    public DateTime GoldBoostAdPreviousWatchTime = new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    public string Name { get; private set; }

    public bool IsCheater { get; set; }

    private List<string> CheatAttempts { get; set; }

    public ObscuredBigNumber Gold { get; private set; }
    public ObscuredInt Gems { get; private set; }
    public ObscuredInt Relics { get; private set; }
    public ObscuredInt Progress { get; private set; }
    public int PrestigeCount { get; private set; }

    public DateTime LastLoginDate { get; private set; }
    public ObscuredBigNumber UncollectedOfflineGold { get; set; }
    public DateTime LastDailyDungeonDate { get; set; }
    public int DailyDungeonConsecutiveDays { get; private set; }
    public DateTime LastPrestigeDate { get; private set; }
    public int SavedAreaSettingIndex { get; set; }
    public GameManager.GameMode SavedGameMode { get; set; }
    public DailyDungeonManager.Reward UncollectedDailyDungeonReward { get; set; }

    public BigNumber DisplayedGold { get; private set; }
    public int DisplayedGems { get; private set; }
    public int DisplayedRelics { get; private set; }
    public bool IsOfflineGoldChecked { get; set; }

    public int QueenDiggingRewardCollected { get; private set; }
    public DateTime QueenDiggingRewardCollectedDate { get; private set; }

    private int gemSetCount;
    private int relicSetCount;
    private bool isPlayerLostCoopFragments;
    private bool hasPlayerReceivedCompensation;

    #region Evmevan Premium Offer
    private ObscuredInt burrowCrabCount = 0;
    public DateTime LastEvmevanCrabOfferDate { get; private set; }
    /// <summary>
    /// Seconds left in the 72-hour window after the last offer, measured against server UTC. For an
    /// offer made 10 hours ago this is 62 × 3600 = 223200; it goes negative once the window has
    /// ended.
    /// </summary>
    public float EvmevanCrabOfferRemainingTime
    {
        get
        {
            return Convert.ToSingle(Instance.LastEvmevanCrabOfferDate.AddHours(72)
                .Subtract(MonoSingleton<TimeManager>.Instance.ServerUtcTime).TotalSeconds);
        }
    }
    public bool EvmevanCrabOfferDateRequiresSetting
    {
        get
        {
            // True once the 72-hour window has ended, including for the 1970 reset value.
            return (Instance.LastEvmevanCrabOfferDate.AddHours(72).CompareTo(MonoSingleton<TimeManager>.Instance.ServerUtcTime) < 0);
        }
    }

    public string CloudSaveId
    {
        get 
        { 
            return cloudSaveId; 
        }
        set 
        {
            // Write-once rule: the first value stored while the id is empty sticks. A different
            // later value is only logged and dropped; repeating the same value is silent.
            if (string.IsNullOrEmpty(cloudSaveId))
            {
                cloudSaveId = value;
            }
            else if (cloudSaveId != value)
            {
                Debug.LogWarning("Trying to overwrite cloud save id!");
            }
        }
    }
    public bool IsPayingUser { get; set; }

    public List<GiftData> PendingGiftData { get; private set; }
    public DateTime LastGiftCheckDate { get; private set; }

    /* Events */
    public event Action OnGoldUpdated;
    public event Action OnGemUpdated;
    public event Action OnRelicsUpdated;
    public event Action OnDisplayedGoldUpdated;
    public event Action OnDisplayedGemsUpdated;
    public event Action OnDisplayedRelicsUpdated;
    public event Action OnProgressUpdated;
    public event Action OnNameChanged;
    public event Action<int> OnProgressIncrease;
    public event Action OnPrestige;

    #endregion

    #endregion

    private static PlayerSystem instance;
    public static PlayerSystem Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new PlayerSystem();
            }
            return instance;
        }
    }

    public static bool IsInstanceReady
    {
        get
        {
            // Checks without creating, unlike Instance.
            return !(instance == null);
        }
    }

    public static void DestroyInstance()
    {
        // The next Instance read builds a fresh object with constructor defaults, which registers
        // with SaveGameSystem again.
        instance = null;
    }

    #region Methods

    public PlayerSystem()
    {
        Name = string.Empty;
        IsCheater = false;
        CheatAttempts = new List<string>();
        // Distance starts at 1, not 0; the ten-metre block maths in IncreaseProgress works on
        // (Progress - 1) / 10.
        Progress = 1;
        Gold = default(ObscuredBigNumber);
        DisplayedGold = default(BigNumber);
        LastLoginDate = DateTime.UtcNow;
        UncollectedOfflineGold = default(ObscuredBigNumber);
        LastDailyDungeonDate = new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        LastPrestigeDate = DateTime.UtcNow;
        SavedAreaSettingIndex = 0;
        SavedGameMode = GameManager.GameMode.Normal;
        // The 1970 value marks "no offer yet": its 72 hours and 24 days are long past, so the
        // offer counts as available once the other conditions hold.
        LastEvmevanCrabOfferDate = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        PendingGiftData = new List<GiftData>();
        QueenDiggingRewardCollectedDate = DateTime.Now;

        SaveGameSystem.Instance.RegisterSaveGameData("Player", this);
    }

    // Returns whether evmevan crab offer should be available or not
    public bool IsEvmevanCrabOfferAvailable
    {
        get
        {
            // Device UTC is used until server time has been synced.
            DateTime serverTimeNow = DateTime.UtcNow;
            if (MonoSingleton<TimeManager>.Instance.IsServerTimeSync)
            {
                serverTimeNow = MonoSingleton<TimeManager>.Instance.ServerUtcTime;
            }

            // The offer is only considered while the crab slot is still locked; an unlocked slot
            // always gives false.
            if (SpecialCreatureSystem.Instance.GetCreatureSlotByCreatureType(SpecialCreatureSystem.CreatureType.EvmevanCrab).IsLocked)
            {
                // A. Player hasn't prestiged yet and hasn't passed distance 350 yet
                if (PrestigeCount <= 0 && (int)Progress <= 350)
                {
                    return false;
                }

                // B. The last offer is still running within its 72h OR 24 days have passed since it was offered
                if (Instance.LastEvmevanCrabOfferDate.AddHours(72).CompareTo(serverTimeNow) >= 0 ||
                    Instance.LastEvmevanCrabOfferDate.AddDays(24).CompareTo(serverTimeNow) < 0)
                {
                    // Between 72 hours and 24 days after an offer it stays hidden: offered 5 days
                    // ago gives false, 25 days ago gives true.
                    return true;
                }
            }
            return false;
        }
    }
    public int BurrowCrabCount { get { return burrowCrabCount; } }

    public bool IsPlayerLostCoopFragments {  get { return isPlayerLostCoopFragments; } }
    public bool HasPlayerReceivedCompensation { 
        get { return hasPlayerReceivedCompensation; }
        set
        {
            hasPlayerReceivedCompensation = value;
        }
    }
    #endregion

    #region Gold

    public void AddGold(BigNumber amount)
    {
        // Rounding after each addition keeps the stored gold whole.
        Gold = BigNumber.Round((BigNumber)Gold + amount);

        if (OnGoldUpdated != null)
        {
            OnGoldUpdated();
        }
    }

    public void SetGold(BigNumber amount)
    {
        Gold = BigNumber.Round(amount);

        if (OnGoldUpdated != null)
        {
            OnGoldUpdated();
        }
    }

    public void AddDisplayedGold(BigNumber amount)
    {
        // Displayed counters move independently of the real balances; the Sync methods copy the
        // real value over them.
        DisplayedGold = BigNumber.Round(DisplayedGold + amount);

        if (OnDisplayedGoldUpdated != null)
        {
            OnDisplayedGoldUpdated();
        }
    }

    public void SyncDisplayedGold()
    {
        DisplayedGold = Gold;

        if (OnDisplayedGoldUpdated != null)
        {
            OnDisplayedGoldUpdated();
        }
    }

    #endregion

    #region Gem
    private int HighestDistanceReachedSaved = 0;
    public int HighestDistanceReached
    {
        get
        {
            // Zero or less means not cached yet, so the all-time statistic is read. If that
            // statistic is itself 0, it is read again on every access.
            if (HighestDistanceReachedSaved <= 0)
            {
                HighestDistanceReachedSaved = Convert.ToInt32(MonoSingleton<StatisticsManager>.Instance.GetStatistic(StatisticsManager.AllTimeStatisticsType.HighestDistanceReached));
            }
            return HighestDistanceReachedSaved;
        }
    }

    public void AddGems(int amount)
    {
        int gems;
        try
        {
            // Overflow clamps to int.MaxValue and a negative result clamps to 0, so 5 gems plus -8
            // gives 0.
            gems = checked((int)Gems + amount);
        }
        catch (OverflowException)
        {
            gems = int.MaxValue;
        }

        if (gems < 0)
        {
            gems = 0;
        }
        Gems = gems;

        // Every fifth write re-keys the obscured value.
        gemSetCount++;
        if (gemSetCount >= 5)
        {
            Gems.RandomizeCryptoKey();
            gemSetCount = 0;
        }

        if (OnGemUpdated != null)
        {
            OnGemUpdated();
        }
    }

    public void AddDisplayedGems(int amount)
    {
        int displayedGems;
        try
        {
            displayedGems = checked(DisplayedGems + amount);
        }
        catch (OverflowException)
        {
            displayedGems = int.MaxValue;
        }
        DisplayedGems = displayedGems;
        if (DisplayedGems < 0)
        {
            DisplayedGems = 0;
        }

        if (OnDisplayedGemsUpdated != null)
        {
            OnDisplayedGemsUpdated();
        }
    }

    public void SyncDisplayedGems()
    {
        DisplayedGems = Gems;

        if (OnDisplayedGemsUpdated != null)
        {
            OnDisplayedGemsUpdated();
        }
    }

    #endregion

    #region Relic
    public void AddRelics(int amount)
    {
        int relics;
        try
        {
            relics = checked((int)Relics + amount);
        }
        catch (OverflowException)
        {
            relics = int.MaxValue;
        }

        if (relics < 0)
        {
            relics = 0;
        }
        Relics = relics;

        relicSetCount++;
        if (relicSetCount >= 5)
        {
            Relics.RandomizeCryptoKey();
            relicSetCount = 0;
        }

        if (OnRelicsUpdated != null)
        {
            OnRelicsUpdated();
        }
    }

    public void AddDisplayedRelics(int amount)
    {
        int displayedRelics;
        try
        {
            displayedRelics = checked(DisplayedRelics + amount);
        }
        catch (OverflowException)
        {
            displayedRelics = int.MaxValue;
        }
        if (displayedRelics < 0)
        {
            displayedRelics = 0;
        }
        DisplayedRelics = displayedRelics;

        if (OnDisplayedRelicsUpdated != null)
        {
            OnDisplayedRelicsUpdated();
        }
    }

    public void SyncDisplayedRelics()
    {
        DisplayedRelics = Relics;

        if (OnDisplayedRelicsUpdated != null)
        {
            OnDisplayedRelicsUpdated();
        }
    }

    #endregion

    public void IncreaseProgress(int progress = 1)
    {
        int lastProgress = Progress;
        Progress += progress;

        int currentProgress = Progress;
        // Read before UpdateHighestDistanceReached changes it, so the analytics range below starts
        // at the old record.
        int lastHighestProgress = HighestDistanceReached;


        bool isUpdateHighestDistanceReached = UpdateHighestDistanceReached(currentProgress);

        if (OnProgressIncrease != null)
        {
            OnProgressIncrease(progress);
        }

        // Fires only when crossing into a new block of ten (1–10, 11–20, …). 10→11 fires; 9→10
        // does not.
        if ((currentProgress - 1) / 10 > (lastProgress - 1) / 10)
        {
            if (OnProgressUpdated != null)
            {
                OnProgressUpdated();
            }

            // If player reached more distance than highest
            if (isUpdateHighestDistanceReached)
            {
                // Number of legacy progressions (starting from previous save's highest progress, multiple of 10)
                int numOfProgressions = ((currentProgress - 1) / 10 - (lastHighestProgress - 1) / 10);

                // For an old record of 25 and a new distance of 41: numOfProgressions is 4 - 2 = 2
                // and the range starts at 20, so events go out for 30 and 40.
                int distanceRangeStart = ((lastHighestProgress - 1) / 10) * 10;

                for (int i = 0; i < numOfProgressions; i++)
                {
                    // Zero-padded to seven digits plus "m", e.g. "0000030m".
                    string progressionKey = (distanceRangeStart + (i + 1) * 10).ToString("D7") + "m";
                    GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GAProgressionStatus.Complete, progressionKey);
                }
            }
        }

        // Zero makes GetCurrentLevelMonsterGold recompute for the new distance.
        this.currentLevelMonsterGold = 0;
    }

    public void IncreasePrestigeCount()
    {
        this.PrestigeCount += 1;

        // Prestige time is taken from server UTC, not the device clock.
        this.LastPrestigeDate = MonoSingleton<TimeManager>.Instance.ServerUtcTime;

        MonoSingleton<StatisticsManager>.Instance.UpdateStatistic(StatisticsManager.AllTimeStatisticsType.AccumulatedPrestiges, 1);

        if (OnPrestige != null)
        {
            OnPrestige();
        }

        // One design event per prestige up to 50, then a single "50+" event at 51; later prestiges
        // send none here.
        if (PrestigeCount <= 50)
        {
            GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Prestige:Level:" + PrestigeCount.ToString("D2"));
        }
        else if (PrestigeCount == 51)
        {
            GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Prestige:Level:50+");
        }

        // First time analytics for prestige
        if (PrestigeCount == 1)
        {
            int currentProgression = Progress;
            // Buckets of 100: Progress 350 gives "301-400m", Progress 45 gives "001-100m". Any
            // Progress of 2000 or more reports ">2000m".
            int maximumProgressionOfRange = ((currentProgression / 100) + 1) * 100;
            int minimumProgressionOfRange = maximumProgressionOfRange - 99;
            string progressionString;
            if (maximumProgressionOfRange > 2000)
            {
                progressionString = ">2000m";
            }
            else
            {
                progressionString = string.Format("{0:000}-{1:000}m", minimumProgressionOfRange, maximumProgressionOfRange);
            }
            GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Prestige:FirstTimeProgress:" + progressionString);
        }

    }

    public void ResetDailyDungeonConsecutiveDays()
    {
        DailyDungeonConsecutiveDays = 0;
    }

    public void RecordGoldBoostAdWatched()
    {
        DateTime goldBoostPreviousWatchDate = GoldBoostAdPreviousWatchTime.Date;
        // Compares local calendar dates. The first watch on a new local day resets the count, so
        // the daily count starts at 1.
        if (goldBoostPreviousWatchDate.CompareTo(DateTime.Now.Date) != 0)
        {
            // If current date isn't equal to previously watched time date only date part, reset it.
            GoldBoostAdWatchCount = 0;
        }
        GoldBoostAdPreviousWatchTime = DateTime.Now;

        GoldBoostAdWatchCount++;
        GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Ads:GoldBoost:WatchCountPerDay:" + GoldBoostAdWatchCount.ToString());
    }

    public void RecordQueenDiggingRewardCollected()
    {
    }
    public void CheckSendQueenDiggingRewardCollectedAnalytics()
    {
    }

    public void SetEvmevanCrabOfferDate(DateTime offerDate)
    {
        LastEvmevanCrabOfferDate = offerDate;
    }

    public void ResetEvmevanCrabOfferDate()
    {
        // Going back to 1970 makes the offer eligible again under the 24-day rule.
        SetEvmevanCrabOfferDate(new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc));
    }

    public void ChangeName(string name)
    {
        if (Name == name)
        {
            return;
        }

        this.Name = name;

        if (OnNameChanged != null)
        {
            OnNameChanged();
        }
    }
    
    public void AddCheatAttempt(string cheatAttemptKey)
    {
        // Any reported attempt flags the player. Keys are stored once each.
        Instance.IsCheater = true;

        if (CheatAttempts.Contains(cheatAttemptKey) == false)
        {
            CheatAttempts.Add(cheatAttemptKey);
        }
    }

    public List<string> GetCheatAttempts()
    {
        // A copy, so callers cannot change the stored list.
        return new List<string>(CheatAttempts);
    }

    public void RemoveCheatAttempts(List<string> cheatAttemptsToRemove)
    {
        // Keys not present are ignored.
        for (int i = 0; i < cheatAttemptsToRemove.Count; i++)
        {
            if (CheatAttempts.Contains(cheatAttemptsToRemove[i]))
            {
                CheatAttempts.Remove(cheatAttemptsToRemove[i]);
            }
        }
    }

    public void AddPendingGiftData(GiftData userGiftData)
    {
        PendingGiftData.Add(userGiftData);
    }

    public void ClearPendingGiftData()
    {
        PendingGiftData.Clear();
    }

    private BigNumber currentLevelMonsterGold = 0;

    public BigNumber GetCurrentLevelMonsterGold()
    {
        // Zero is the "not computed" marker; if the formula itself yields 0, it is recalculated on
        // every call.
        if (currentLevelMonsterGold == 0)
        {
            this.RecalculateCurrentLevelMonsterGold();
        }

        return currentLevelMonsterGold;
    }

    public void RecalculateCurrentLevelMonsterGold()
    {
        this.currentLevelMonsterGold = FormulaCalculations.CalculateMonsterGold(FormulaCalculations.GetLevelFromProgress(Progress), Monster.Type.Normal);
    }

    public int GetPrestigeStartProgress()
    {
        int prestigeStartProgress = 0;
        if (MonoSingleton<GlobalStatSystem>.Instance.PrestigeStartProgress > 0)
        {
            // PrestigeStartProgress is in thousandths, and the result is rounded up to a multiple
            // of 10. With 250 and Progress 347: 0.25 × 347 / 10 = 8.675, which rounds up to 9,
            // giving 90.
            float prestigeMultiplier = MonoSingleton<GlobalStatSystem>.Instance.PrestigeStartProgress / 1000.0f;

            prestigeStartProgress = Mathf.CeilToInt(prestigeMultiplier * (int)Progress / 10f) * 10;
        }
        return prestigeStartProgress;
    }

    public void SetLastGiftCheckDate(DateTime lastGiftCheckDate)
    {
        // Only moves forward; equal or older dates are ignored.
        if (lastGiftCheckDate.CompareTo(LastGiftCheckDate) > 0)
        {
            LastGiftCheckDate = lastGiftCheckDate;
        }
    }

    public void AddBurrowCrabCount(int count)
    {
        burrowCrabCount += count;
    }

    public bool UpdateHighestDistanceReached(int progress)
    {
        // Returns true only for a new record, and then also writes the all-time statistic.
        if (progress > HighestDistanceReached)
        {
            HighestDistanceReachedSaved = progress;
            MonoSingleton<StatisticsManager>.Instance.UpdateStatistic(StatisticsManager.AllTimeStatisticsType.HighestDistanceReached, progress);

            return true;
        }
        return false;
    }

    public string GetSaveGameData()
    {
        // Until offline gold has been checked this session, the loaded login time is saved back
        // unchanged.
        if (IsOfflineGoldChecked)
        {
            LastLoginDate = MonoSingleton<TimeManager>.Instance.ServerUtcTime;
        }

        PlayerSystemSaveData playerSaveData = new PlayerSystemSaveData();

        playerSaveData.Name             = this.Name;
        playerSaveData.Cheat            = this.IsCheater;
        playerSaveData.Gold             = new BigNumber(this.Gold);
        playerSaveData.Gem              = this.Gems;
        playerSaveData.Relics           = this.Relics;
        playerSaveData.Progress         = this.Progress;
        playerSaveData.Prestige         = this.PrestigeCount;
        playerSaveData.LastLogin        = this.LastLoginDate;
        playerSaveData.OfflineGold      = new BigNumber(this.UncollectedOfflineGold);
        playerSaveData.LastDailyDgn     = this.LastDailyDungeonDate;
        playerSaveData.DailyDgnDays     = this.DailyDungeonConsecutiveDays;
        playerSaveData.LastPrestige     = this.LastPrestigeDate;
        playerSaveData.AreaIndex        = this.SavedAreaSettingIndex;
        playerSaveData.GameMode         = this.SavedGameMode;
        playerSaveData.DailyDgnReward   = this.UncollectedDailyDungeonReward;

        playerSaveData.BoostLastWatch   = GoldBoostAdPreviousWatchTime;
        playerSaveData.BoostCount       = GoldBoostAdWatchCount;
        playerSaveData.EvmevanCrabOffer = LastEvmevanCrabOfferDate;
        playerSaveData.CloudId          = cloudSaveId;
        // An unlocked crab slot sets the paying flag; this method never clears it.
        if (SpecialCreatureSystem.Instance.GetCreatureSlotByCreatureType(SpecialCreatureSystem.CreatureType.EvmevanCrab).IsLocked == false)
        {
            IsPayingUser = true;
        }
        playerSaveData.Paying           = IsPayingUser;
        playerSaveData.CheatAttempts    = this.CheatAttempts;

        playerSaveData.PendingGift      = new List<GiftData>(PendingGiftData);
        playerSaveData.GiftCheckDate    = LastGiftCheckDate;
        playerSaveData.BurrowCrabCount  = burrowCrabCount;
        playerSaveData.PlayerLostCoopFragments  = isPlayerLostCoopFragments;
        playerSaveData.PlayerGotCompensation    = hasPlayerReceivedCompensation;
        playerSaveData.Timestamp        = MonoSingleton<TimeManager>.Instance.ServerUtcTime;

        return Newtonsoft.Json.JsonConvert.SerializeObject(playerSaveData);
    }

    public void LoadSaveGameData(int versionNumber, string dataString)
    {
        PlayerSystemSaveData playerSaveData = ParseSaveData(versionNumber, dataString);

        // Cheat flags from saves before version 3 are dropped.
        if (playerSaveData.Cheat && versionNumber < 3)
        {
            playerSaveData.Cheat = false;
        }

        Name                        = playerSaveData.Name;
        Gold                        = playerSaveData.Gold;
        Gems                        = playerSaveData.Gem;
        Relics                      = playerSaveData.Relics;
        Progress                    = playerSaveData.Progress;
        PrestigeCount               = playerSaveData.Prestige;
        LastLoginDate               = playerSaveData.LastLogin;
        UncollectedOfflineGold      = playerSaveData.OfflineGold;
        LastDailyDungeonDate        = playerSaveData.LastDailyDgn;
        DailyDungeonConsecutiveDays = playerSaveData.DailyDgnDays;
        LastPrestigeDate            = playerSaveData.LastPrestige;
        SavedAreaSettingIndex       = playerSaveData.AreaIndex;
        SavedGameMode               = playerSaveData.GameMode;
        UncollectedDailyDungeonReward = playerSaveData.DailyDgnReward;
        isPlayerLostCoopFragments   = playerSaveData.PlayerLostCoopFragments;
        hasPlayerReceivedCompensation = playerSaveData.PlayerGotCompensation;

        if (playerSaveData.Cheat)
        {
            // Loading can only set the cheater flag, never clear one already set.
            IsCheater = true;
        }

        GoldBoostAdPreviousWatchTime = playerSaveData.BoostLastWatch;
        GoldBoostAdWatchCount       = playerSaveData.BoostCount;
        LastEvmevanCrabOfferDate = playerSaveData.EvmevanCrabOffer;
        // Resets only when migrating into exactly save version 13 (or 16 below). A version-12 save
        // loaded by a build whose save version is 17 keeps its date.
        if (versionNumber < 13 &&
            MonoSingleton<GameVersion>.Instance.GetSaveVersionNumber() == 13)
        {
            LastEvmevanCrabOfferDate = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        }
        if (versionNumber < 16 &&
            MonoSingleton<GameVersion>.Instance.GetSaveVersionNumber() == 16)
        {
            LastEvmevanCrabOfferDate = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        }
        // Written to the field directly, bypassing the write-once setter.
        cloudSaveId                 = playerSaveData.CloudId;
        IsPayingUser                = playerSaveData.Paying;
        // A null list keeps the current attempts.
        if (playerSaveData.CheatAttempts != null)
        {
            CheatAttempts               = playerSaveData.CheatAttempts;
        }


        // Saves before version 22 keep their attempts only for players flagged as cheaters.
        if (versionNumber < 22 && IsCheater == false)
        {
            CheatAttempts.Clear();
        }

        if (playerSaveData.PendingGift != null)
        {
            PendingGiftData          = new List<GiftData>(playerSaveData.PendingGift);
        }
        LastGiftCheckDate           = playerSaveData.GiftCheckDate;

        if (versionNumber < 14)
        {
            // Dates from saves before version 14 are shifted by today's local UTC offset, not the
            // offset at the stored date.
            TimeSpan utcOffset = TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now);
            LastDailyDungeonDate = LastDailyDungeonDate.Add(utcOffset);
        }

        // Only saves of exactly version 33 are marked as having lost coop fragments.
        if (versionNumber == 33)
        {
            isPlayerLostCoopFragments = true;
        }

        burrowCrabCount = playerSaveData.BurrowCrabCount;

        // Cleared so that saving does not refresh LastLoginDate before offline gold is checked.
        // The displayed values then take the loaded balances.
        IsOfflineGoldChecked = false;
        SyncDisplayedGold();
        SyncDisplayedGems();
        SyncDisplayedRelics();
    }

    public static PlayerSystemSaveData ParseSaveData(int versionNumber, string dataString)
    {
        PlayerSystemSaveData playerSaveData;
        // Version 10 and above use the current shape; older data is read as the v09 shape and
        // converted.
        if (versionNumber >= 10)
        {
            playerSaveData = Newtonsoft.Json.JsonConvert.DeserializeObject<PlayerSystemSaveData>(dataString);
        }
        else
        {
            PlayerSystemSaveData_v09 playerSystemSaveData_v09 = Newtonsoft.Json.JsonConvert.DeserializeObject<PlayerSystemSaveData_v09>(dataString);
            playerSaveData = new PlayerSystemSaveData();
            playerSaveData.ParseFrom(playerSystemSaveData_v09);
        }
        return playerSaveData;
    }

    public void PrestigeReset(bool applyStartDistance = true)
    {
        // Without the start distance, the reset always gives distance 1 and zero gold. With it,
        // Progress is 1 + startProgress, and gold is the monster gold at startProgress's level
        // times prestigeMultiplier.
        if (applyStartDistance)
        {
            int startProgress = GetPrestigeStartProgress();
            Progress = 1 + startProgress;
            if (MonoSingleton<GlobalStatSystem>.Instance.PrestigeStartProgress > 0)
            {
                BigNumber startGold = FormulaCalculations.CalculateMonsterGold(FormulaCalculations.GetLevelFromProgress(startProgress), Monster.Type.Normal)
                    * FormulaSettings.Instance.monsterGoldVars.prestigeMultiplier;
                Gold = (ObscuredBigNumber)startGold;
            }
            else
            {
                Gold = ObscuredBigNumber.ZERO;
            }
        } else
        {
            Progress = 1;
            Gold = ObscuredBigNumber.ZERO;
        }
        // The display follows the new gold, offline gold is dropped and the cached monster gold is
        // cleared.
        SyncDisplayedGold();
        UncollectedOfflineGold = ObscuredBigNumber.ZERO;

        this.currentLevelMonsterGold = 0;
    }
}
