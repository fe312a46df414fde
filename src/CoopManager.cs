using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Parse;
using CodeStage.AntiCheat.ObscuredTypes;
using Debug = UnityEngine.Debug;

public partial class CoopManager : MonoSingleton<CoopManager>, ISaveGameDataHandler
{
    #region Public Fields

    public const float ENTRY_COOLDOWN = 2 * 60 * 60f;
    public const int SPECIAL_REPTILE_COUNT = 5;
    public const int CHEST_PARTS_COUNT = 3;

    public ObscuredInt[] monsterExp;

    #endregion

    #region Private Fields

    //Progress
    ObscuredInt playerLevel = 1;
    ObscuredInt currentLevelExp;
    ObscuredInt pooledExp = 0;
    ObscuredInt pooledAllyExp = 0;
    ObscuredInt unopenedChests = 0;
    ObscuredInt unopenedEventChests = 0;

    /// <summary>
    /// This value is used to determine the last read time of the button
    /// store it to memory only
    /// </summary>
    float lastEntryTime;

    System.DateTime lastFreeEntryDate = System.DateTime.MinValue;
    ObscuredInt selectedDifficulty = 1;

    ObscuredInt reptileKillCount = 0;

    System.DateTime? lastContributionTime;
    
    List<CoopHelper> helpersList = new List<CoopHelper>();

    int[] thanksTokens;

    long contributionToken;

    long lastRetrievedTotalContributionAmount;
    long lastRetrievedPlayerContributionAmount;
    long lastRetrievedTotalReptilesCount;
    long lastRetrievedPlayerReptilesCount;

    long lastRetrievedThanksTotalAmount;

    List<CoopHelper> recentThanksList = new List<CoopHelper>();
    System.DateTime lastThanksRetrieveDate = System.DateTime.MinValue;
    System.DateTime? lastContributionDate = null;

    int newThanksAmount = 0;

    int adjustedChests = 0;

    bool isGettingThanks = false;

    #endregion

    #region Observers

    protected override void Awake()
    {
        base.Awake();
        // Recalculation returns early until server time is synced, so it is redone when sync
        // arrives.
        MonoSingleton<TimeManager>.Instance.OnServerTimeSynced += ServerTimeSyncedHandler;
    }

    #endregion

    #region MonoSingleton Implementations

    protected override void init()
    {
        base.init();

        //Set to below 7200 to make sure the entry time is valid for the first time
        lastEntryTime = -ENTRY_COOLDOWN;

        SaveGameSystem.Instance.RegisterSaveGameData("Coop", this);
    }

    #endregion

    #region Observers


    private void ServerTimeSyncedHandler()
    {
        RecalculateLastEntryTime();
    }

    #endregion

    #region API

    public bool IsUserLoggedIn
    {
        get { return ParseUser.CurrentUser != null; }
    }

    public int PlayerLevel
    {
        get { return playerLevel; }
    }

    public int CurrentLevelExp
    {
        get { return currentLevelExp; }
    }
    
    public int ExpToNextLevel
    {
        get { return FormulaCalculations.CalculateExpForCoopLevel(playerLevel); }
    }

    public int PooledExp
    {
        get { return pooledExp; }
    }

    public int PooledAllyExp
    {
        get { return pooledAllyExp; }
    }
    
    public int UnopenedChests
    {
        get { return unopenedChests; }
    }
    
    public int UnopenedEventChests
    {
        get { return unopenedEventChests; }
    }

    public float TimeUntilNextFreeEntry
    {
        get
        {
            return Mathf.Max(lastEntryTime + ENTRY_COOLDOWN - Time.time, 0);
        }
    }

    public bool IsFreeEntryAvailable
    {
        get
        {
            return TimeUntilNextFreeEntry <= 0;
        }
    }

    public int SelectedDifficulty
    {
        get { return selectedDifficulty; }
    }

    public int NormalReptileKillCount
    {
        get
        {
            return reptileKillCount;
        }
    }
    
    public List<CoopHelper> CoopHelpersList
    {
        get
        {
            return helpersList;
        }
    }

    public int[] ThankTokens
    {
        get { return thanksTokens; }
    }

    public long LastRetrievedTotalContributionAmount
    {
        get { return lastRetrievedTotalContributionAmount; }
    }

    public long LastRetrievedPlayerContributionAmount
    {
        get { return lastRetrievedPlayerContributionAmount; }
    }

    public long LastRetrievedTotalReptilesCount
    {
        get { return lastRetrievedTotalReptilesCount; }
    }

    public long LastRetrievedPlayerReptilesCount
    {
        get { return lastRetrievedPlayerReptilesCount; }
    }

    public long LastRetrievedThanksTotalAmount
    {
        get { return lastRetrievedThanksTotalAmount; }
    }

    public List<CoopHelper> RecentThanksList
    {
        get { return recentThanksList; }
    }

    /// <summary>
    /// This is the date of last contribution obtained from the server
    /// In UTC
    /// Used to check if the contribution reward is due
    /// </summary>
    public System.DateTime? LastContributionDate
    {
        get { return lastContributionDate; }
    }

    public int NewThanksAmount
    {
        get { return newThanksAmount; }
    }

    public event System.Action UnopenedChestsUpdated;
    
    public int AddExp(int exp)
    {
        currentLevelExp += exp;
        int leveledUpCount = 0;
        // Can level up several times for one call, and each level-up makes the free entry
        // available again. Example with level costs 100 then 200: 150 exp gives one level with 50
        // left. The level cost must be positive or this loop never ends.
        while (currentLevelExp >= FormulaCalculations.CalculateExpForCoopLevel(playerLevel))
        {
            currentLevelExp -= FormulaCalculations.CalculateExpForCoopLevel(playerLevel);
            playerLevel++;
            leveledUpCount++;
            ResetFreeEntry();
        }
        return leveledUpCount;
    }

    public void PoolExp(int exp)
    {
        pooledExp += exp;
    }

    public void ResetPooledExp()
    {
        pooledExp = 0;
    }

    public void PoolAllyExp(int exp)
    {
        pooledAllyExp += exp;
    }

    public void ResetPooledAllyExp()
    {
        pooledAllyExp = 0;
    }
    
    public void AddChest(int count)
    {
        unopenedChests += count;

        if (UnopenedChestsUpdated != null)
            UnopenedChestsUpdated();
    }

    public void AddEventChest(int count)
    {
        unopenedEventChests += count;

        if (UnopenedChestsUpdated != null)
            UnopenedChestsUpdated();
    }
    
    private void RecalculateLastEntryTime()
    {
        if (!MonoSingleton<TimeManager>.Instance.IsServerTimeSync)
        {
            return;
        }
        
        // Maps the UTC time of the last free entry onto the Time.time clock. Example: entry taken
        // 1800 s ago with Time.time at 100 gives lastEntryTime -1700, so 5400 s of the 7200 s
        // cooldown remain. With lastFreeEntryDate at DateTime.MinValue the gap is huge, so entry
        // is available.
        lastEntryTime = Time.time - Mathf.Max(System.Convert.ToSingle(MonoSingleton<TimeManager>.Instance.ServerUtcTime.Subtract(lastFreeEntryDate).TotalSeconds), 0.0f);
    }

    public bool GiveFreeEntry()
    {
        // Without synced server time no entry is granted.
        if (!MonoSingleton<TimeManager>.Instance.IsServerTimeSync)
        {
            return false;
        }
        if (IsFreeEntryAvailable)
        {
            // Uses server UTC time, so the cooldown survives restarts and device clock changes.
            // Afterwards lastEntryTime equals Time.time, leaving the full 7200 s.
            lastFreeEntryDate = MonoSingleton<TimeManager>.Instance.ServerUtcTime;
            RecalculateLastEntryTime();
            return true;
        }
        return false;
    }

    public void ResetFreeEntry()
    {
        lastFreeEntryDate = System.DateTime.MinValue;
        // Set before recalculating so that entry stays available even when the recalculation
        // returns early on unsynced server time.
        lastEntryTime = -ENTRY_COOLDOWN;
        RecalculateLastEntryTime();
    }



    public void SetDifficulty(int difficulty)
    {
        selectedDifficulty = difficulty;
    }

    public void IncreaseReptileKillCount()
    {
        // Caps the count at SPECIAL_REPTILE_COUNT (5).
        if (reptileKillCount < SPECIAL_REPTILE_COUNT)
        {
            reptileKillCount++;
        }
    }

    public void ResetReptileKillCount()
    {
        reptileKillCount = 0;
    }

    public void GetCoopStats(System.Action<ServerResult> callback)
    {
        if (!NetworkUtils.IsConnectionReachable())
        {
            if (callback != null)
                callback(ServerResult.NO_INTERNET);
            return;
        }
        StartCoroutine(GetCoopStatsCoroutine(callback));
    }

    IEnumerator GetCoopStatsCoroutine(System.Action<ServerResult> callback)
    {
        var valueParams = new Dictionary<string, object>
        {
            { "platform", MonoSingleton<GameSettings>.Instance.Platform },
        };

        if (lastContributionDate != null)
        {
            valueParams.Add("lastContributionDateInUnix", lastContributionDate.Value.ToUnix());
        }

        Task<string> getCoopStatsTask = ParseCloud.CallFunctionAsync<string>("getCoopContributionStats", SecureUtils.EncryptCloudCodeParams(valueParams));

        // Polls each frame so the result fields and callback are handled on Unity's main thread.
        while (!getCoopStatsTask.IsCompleted)
        {
            yield return null;
        }

        if (getCoopStatsTask.IsFaulted || getCoopStatsTask.IsCanceled)
        {
            Debug.Log(getCoopStatsTask.Exception.InnerExceptions[0].Message);
            if (callback != null)
            {
                callback(ServerResult.FAILED);
                callback = null;
            }
        }
        else
        {
            var getCoopStatsTaskResult = SecureUtils.DecryptDictionary(getCoopStatsTask.Result);

            // Each value must arrive boxed as long, or the cast throws.
            lastRetrievedTotalContributionAmount = (long)getCoopStatsTaskResult["totalContributionAmount"];
            lastRetrievedPlayerContributionAmount = (long)getCoopStatsTaskResult["playerContributionAmount"];

            lastRetrievedTotalReptilesCount = (long)getCoopStatsTaskResult["totalReptilesCount"];
            lastRetrievedPlayerReptilesCount = (long)getCoopStatsTaskResult["playerReptilesCount"];

            if (callback != null)
            {
                callback(ServerResult.SUCCESS);
                callback = null;
            }
        }
    }

    public void EnterCoopBattle(System.Action<CoopHelper, int, string> helperInitFunction, System.Action<ServerResult> callback)
    {
        if (!NetworkUtils.IsConnectionReachable())
        {
            if (callback != null)
                callback(ServerResult.NO_INTERNET);
            return;
        }
        if (!IsUserLoggedIn)
        {
            MonoSingleton<CloudSaveManager>.Instance.SignInAsAnonymous((result) =>
                {
                    if (result == CloudSaveManager.CloudResult.SUCCESS)
                    {
                        StartCoroutine(EnterCoopBattleCoroutine(helperInitFunction, callback));
                    }
                    else
                    {
                        if (callback != null)
                        {
                            callback(ServerResult.FAILED);
                            callback = null;
                        }
                    }
                }
            );
        }
        else
        {
            StartCoroutine(EnterCoopBattleCoroutine(helperInitFunction, callback));
        }
    }

    public void SendContribution(System.Action<ServerResult> callback)
    {
        if (!NetworkUtils.IsConnectionReachable())
        {
            if (callback != null)
                callback(ServerResult.NO_INTERNET);
            return;
        }
        StartCoroutine(SendContributionCoroutine(callback));
    }

    IEnumerator SendContributionCoroutine(System.Action<ServerResult> callback)
    {
        // isBoss is true only when no normal reptile kills are counted.
        var valueParams = new Dictionary<string, object>
        {
            { "contributionToken", contributionToken },
            { "difficulty", SelectedDifficulty },
            { "isBoss", reptileKillCount == 0 },
            { "platform", MonoSingleton<GameSettings>.Instance.Platform }
        };

        Task<string> sendContributionTask = ParseCloud.CallFunctionAsync<string>("sendContribution", SecureUtils.EncryptCloudCodeParams(valueParams));

        while (!sendContributionTask.IsCompleted)
        {
            yield return null;
        }

        if (sendContributionTask.IsFaulted || sendContributionTask.IsCanceled)
        {
            Debug.Log(sendContributionTask.Exception.InnerExceptions[0].Message);
            if (callback != null)
            {
                callback(ServerResult.FAILED);
                callback = null;
            }
        }
        else
        {
            lastContributionDate = System.DateTime.Parse(SecureUtils.Decrypt(sendContributionTask.Result)).ToUniversalTime();

            if (callback != null)
            {
                callback(ServerResult.SUCCESS);
                callback = null;
            }
        }
    }

    public void GetCoopReward(System.Action<ServerResult> callback)
    {
        if (!NetworkUtils.IsConnectionReachable())
        {
            if (callback != null)
                callback(ServerResult.NO_INTERNET);
            return;
        }
        
        StartCoroutine(GetCoopRewardCoroutine(callback));
    }

    IEnumerator GetCoopRewardCoroutine(System.Action<ServerResult> callback)
    {
        var valueParams = new Dictionary<string, object>
        {
            { "platform", MonoSingleton<GameSettings>.Instance.Platform },
        };

        if (lastContributionDate != null)
        {
            valueParams.Add("lastContributionDateInUnix", lastContributionDate.Value.ToUnix());
        }
        
        Task<string> getCoopReward = ParseCloud.CallFunctionAsync<string>("getCoopReward", SecureUtils.EncryptCloudCodeParams(valueParams));

        while (!getCoopReward.IsCompleted)
        {
            yield return null;
        }

        if (getCoopReward.IsFaulted || getCoopReward.IsCanceled)
        {
            Debug.Log(getCoopReward.Exception.InnerExceptions[0].Message);
            if (callback != null)
            {
                callback(ServerResult.FAILED);
                callback = null;
            }
        }
        else
        {
            var getCoopRewardResult = SecureUtils.DecryptDictionary(getCoopReward.Result);

            int contributionBonus = System.Convert.ToInt32(System.Math.Round(System.Convert.ToDouble(getCoopRewardResult["contributionBonus"])));

            // A missing or null date clears lastContributionDate, so later stats and reward
            // requests send no date parameter.
            if (getCoopRewardResult.ContainsKey("nextContributionDate") && getCoopRewardResult["nextContributionDate"] != null)
                lastContributionDate = System.DateTime.Parse((string)getCoopRewardResult["nextContributionDate"]).ToUniversalTime();
            else
                lastContributionDate = null;

            // Scales the rounded server bonus by a percentage. Example: 200 with a 15 increase
            // gives round(200 * 1.15) = 230. The result goes to the pool, not straight into level
            // exp.
            contributionBonus = Mathf.RoundToInt(contributionBonus * (1 + MonoSingleton<GlobalStatSystem>.Instance.ContributionExpRewardIncrease / 100f));
            

            PoolExp(contributionBonus);

            // Cached stats are zeroed after a claim so the reward is not shown as still due.
            lastRetrievedTotalContributionAmount = 0;
            lastRetrievedPlayerContributionAmount = 0;
            lastRetrievedTotalReptilesCount = 0;
            lastRetrievedPlayerReptilesCount = 0;

            if (callback != null)
            {
                callback(ServerResult.SUCCESS);
                callback = null;
            }
        }
    }

    public void SendThanks(CoopHelper coopHelper, int thankToken, System.Action<ServerResult> callback)
    {
        if (!NetworkUtils.IsConnectionReachable())
        {
            if (callback != null)
                callback(ServerResult.NO_INTERNET);
            return;
        }
        StartCoroutine(SendThanksCoroutine(coopHelper, thankToken, callback));
    }

    IEnumerator SendThanksCoroutine(CoopHelper coopHelper, int thankToken, System.Action<ServerResult> callback)
    {
        string thankUserId = coopHelper.UserId;

        var valueParams = new Dictionary<string, object>
        {
            { "thankUserId", thankUserId },
            { "thankToken", thankToken }
        };

        Task<bool> sendThanksTask = ParseCloud.CallFunctionAsync<bool>("sendThanks", SecureUtils.EncryptCloudCodeParams(valueParams));

        while (!sendThanksTask.IsCompleted)
        {
            yield return null;
        }

        if (sendThanksTask.IsFaulted || sendThanksTask.IsCanceled)
        {
            Debug.Log(sendThanksTask.Exception.InnerExceptions[0].Message);
            if (callback != null)
            {
                callback(ServerResult.FAILED);
                callback = null;
            }
        }
        else
        {
            if (callback != null)
            {
                callback(ServerResult.SUCCESS);
                callback = null;
            }
        }
    }

    public void GetRecentThanks(System.Action<CoopHelper, int, string> helperInitFunction, System.Action<ServerResult> callback)
    {
        if (!NetworkUtils.IsConnectionReachable())
        {
            if (callback != null)
                callback(ServerResult.NO_INTERNET);
            return;
        }
        if (isGettingThanks)
        {
            if (callback != null)
                callback(ServerResult.FAILED);
            return;
        }
        // Requests are throttled to one per 30 minutes of server UTC time. isGettingThanks also
        // refuses a request while another is running.
        var lastSaved = lastThanksRetrieveDate.AddMinutes(30);
        if (lastSaved.CompareTo(MonoSingleton<TimeManager>.Instance.ServerUtcTime) > 0)
        {
            if (callback != null)
                callback(ServerResult.FAILED);
            return;
        }

        isGettingThanks = true;
        StartCoroutine(GetRecentThanksCoroutine(helperInitFunction, callback));
    }

    IEnumerator GetCoopExp()
    {
        Task<string> getCoopExpTask = ParseCloud.CallFunctionAsync<string>("getCoopExp", null);
        while (!getCoopExpTask.IsCompleted)
        {
            yield return null;
        }
        if (getCoopExpTask.IsFaulted || getCoopExpTask.IsCanceled)
        {
            Debug.Log(getCoopExpTask.Exception.InnerExceptions[0].Message);
            yield break;
        }
    }
    public int GetRecommendedLevel()
    {
        // The int overload of Random.Range excludes its upper bound, so this returns 1 to 5.
        return UnityEngine.Random.Range(1, 6);
    }
    #endregion

    #region ISaveGameDataHandler implementation
    public string GetSaveGameData()
    {
        // Pooled exp is folded into Exp here. After a load it comes back as level exp, and
        // pooledExp is not restored. The level is not raised until the next AddExp call.
        return JsonConvert.SerializeObject(new CoopManagerSaveData()
            {
                Lvl = playerLevel,
                Exp = currentLevelExp + pooledExp,

                AllyExp = pooledAllyExp,
                Entry = lastFreeEntryDate,
                Diff = selectedDifficulty,
                Kill = reptileKillCount,
                Chest = unopenedChests,
                LastContribution = lastContributionDate,
                Thanks = lastRetrievedThanksTotalAmount,
                AdjustedChests = adjustedChests,
                EventChest = unopenedEventChests
            });
    }

    public void LoadSaveGameData(int versionNumber, string dataString)
    {
        // Saves older than version 27 are ignored and the current defaults stay.
        if (versionNumber < 27)
            return;
        var result = JsonConvert.DeserializeObject<CoopManagerSaveData>(dataString);
        playerLevel = result.Lvl;
        currentLevelExp = result.Exp;

        pooledAllyExp = result.AllyExp;

        lastFreeEntryDate = result.Entry;

        selectedDifficulty = result.Diff;

        reptileKillCount = result.Kill;
        unopenedChests = result.Chest;
        lastContributionDate = result.LastContribution;

        lastRetrievedThanksTotalAmount = result.Thanks;

        adjustedChests = result.AdjustedChests;

        unopenedEventChests = result.EventChest;

        //Handle bugs from the beta
        if (versionNumber < 30 && unopenedChests < 0)
        {
            adjustedChests += -unopenedChests;
            unopenedChests = 0;
        }

        // Runs last because it needs the loaded lastFreeEntryDate. It does nothing before server
        // time syncs; the sync handler repeats it then.
        RecalculateLastEntryTime();
    }

    #endregion

    #region Nested Types

    public class CoopHelper
    {
        public CoopHelper(string userId, string playerName)
        {
            UserId = userId;
            PlayerName = playerName;
        }

        public string UserId
        {
            get;
            private set;
        }

        public string PlayerName
        {
            get;
            private set;
        }

        public int Rank
        {
            get;
            private set;
        }

        public CustomCreatureSlot CustomCreatureSlot
        {
            get;
            private set;
        }

        public CustomCreatureData CustomCreatureData
        {
            get;
            private set;
        }

        public void Init(CustomCreatureSlot customCreatureSlot, CustomCreatureData customCreatureData, int playerLevel)
        {
            this.CustomCreatureSlot = customCreatureSlot;
            this.CustomCreatureData = customCreatureData;
            Rank = playerLevel;
        }
    }

    public enum ServerResult
    {
        CHEATER = -1,
        SERVER_ERROR = 0,
        SUCCESS = 1,
        FAILED = 2,
        NO_INTERNET = 3,
        FEATURE_NOT_AVAILABLE = 401,
        VERSION_MISMATCH = 402,
    }

    #endregion
}
