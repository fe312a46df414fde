using System;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

/// <summary>
/// Monthly level and experience; each level gained grants one monthly skill point. Everything
/// resets when the monthly event id changes.
/// </summary>
public class MonthlyLevelManager : MonoSingleton<MonthlyLevelManager>, ISaveGameDataHandler
{
    /// <summary>
    /// Levels range from 1 to 999.
    /// </summary>
    private const Int32 MIN_LEVEL = 1;
    private const Int32 MAX_LEVEL = 999;

    public Action OnInit;
    public Action OnLevelUp;
    public Action OnLevelCountChanged;
    public Action OnExpChanged;

    private ObscuredInt currentExp = 0;
    private ObscuredInt requiredExpForNextLevel = 100;
    private ObscuredInt currentLevel = MIN_LEVEL;

    public Single CurrentExp { get { return currentExp.GetDecrypted(); } }
    public Int32 NewLevelCount { get; private set; }

    public void ClearNewLevelCount()
    {
        NewLevelCount = 0;
        if (OnLevelCountChanged != null)
            OnLevelCountChanged();
    }
    public Int32 RequiredExpForNextLevel { get { return requiredExpForNextLevel; } }
    public Single GetExpFraction()
    {
        return (float)currentExp / requiredExpForNextLevel;
    }
    private Boolean isWaitingForMonthlySkillPointFix = false;
    private String savedEventId;

    /// <summary>
    /// The skill point fix runs here only if a save from version 44 or 45 was loaded before this
    /// call.
    /// </summary>
    public void Load()
    {
        SaveGameSystem.Instance.RegisterSaveGameData("MonthlyLevel", this);
        if (isWaitingForMonthlySkillPointFix)
        {
            FixSkillPoints();
        }
        UpdateExpRequired(currentLevel);
        MonoSingleton<EventsManager>.Instance.OnEventLoaded += CheckEventHandler;
        MonoSingleton<EventsManager>.Instance.OnEventUpdated += CheckEventHandler;
        if (OnInit != null)
        {
            OnInit();
        }
    }
    /// <summary>
    /// Resets whenever the monthly event id differs from the saved one. A save with no stored id
    /// therefore resets on the first event load.
    /// </summary>
    void CheckEventHandler()
    {
        EventsManager.Event eventSchedule = MonoSingleton<EventsManager>.Instance.GetEventByEventCode("MONTHLY");
        if (eventSchedule != null && eventSchedule.id != savedEventId)
        {
            ResetOnMonthly();
            savedEventId = eventSchedule.id;
        }
    }

    /// <summary>
    /// Negative experience is treated as 0. At most one level is gained per call, and experience
    /// beyond the threshold stays for the next call. Returns whether a level was gained.
    /// </summary>
    public Boolean AddExp(Int32 exp)
    {
        currentExp += Mathf.Clamp(exp, 0, Int32.MaxValue);
        if (OnExpChanged != null)
            OnExpChanged();
        return CheckIfLevelUp();
    }

    /// <summary>
    /// Fires none of the change callbacks.
    /// </summary>
    public void ResetOnMonthly()
    {
        currentExp = 0;
        requiredExpForNextLevel = 0;
        currentLevel = 1;
        UpdateExpRequired(currentLevel);
        NewLevelCount = 0;
    }

    private Boolean CheckIfLevelUp()
    {
        if (currentExp >= requiredExpForNextLevel)
        {
            LevelUp(1);
            return true;
        }
        return false;
    }

    /// <summary>
    /// At MAX_LEVEL the level and skill points stay put, but experience is still spent and
    /// OnLevelUp still fires.
    /// </summary>
    private void LevelUp(Int32 i)
    {
        if (currentLevel < MAX_LEVEL)
        {
            AddLevel(i);
        }
        currentExp -= requiredExpForNextLevel;
        UpdateExpRequired(currentLevel);
        if (OnLevelUp != null)
        {
            OnLevelUp();
        }
    }

    /// <summary>
    /// Sends one analytics event per point, numbered from the old count and padded to three digits.
    /// An old count of 7 with i of 2 sends 007 and 008.
    /// </summary>
    private void AddLevel(Int32 i)
    {
        Int32 oldSkillPointCount = MonoSingleton<MonthlySkillManager>.Instance.MonthlyCollectedSkillPoints;
        currentLevel += i;
        MonoSingleton<MonthlySkillManager>.Instance.AddSkillPoints(i);
        NewLevelCount += i;
        if (OnLevelCountChanged != null)
        {
            OnLevelCountChanged();
        }
        for (int j = 0; j < i; j++)
        {
            AnalyticsManager.SendDesignEvent(string.Format("Events:{0}:Collected:{1}", MonoSingleton<MonthlySkillManager>.Instance.CurrentUniqueEventCode, (oldSkillPointCount + j).ToString("D3")), 1f);
        }
    }

    private void UpdateExpRequired(Int32 level)
    {
        requiredExpForNextLevel = FormulaCalculations.CalculateMonthlyExpRequired(level);
    }

    /// <summary>
    /// Grants the gap between level and collected points. Level 5 with 3 collected adds 2, which
    /// are reported as 003 and 004. If MonthlySkillManager is not ready, the flag stays set.
    /// </summary>
    private void FixSkillPoints()
    {
        if (MonoSingleton<MonthlySkillManager>.isInstanceReady)
        {
            if (currentLevel > MonoSingleton<MonthlySkillManager>.Instance.MonthlyCollectedSkillPoints)
            {
                Int32 oldSkillPointCollected = MonoSingleton<MonthlySkillManager>.Instance.MonthlyCollectedSkillPoints;
                Int32 actualSkillPointsCollected = currentLevel - MonoSingleton<MonthlySkillManager>.Instance.MonthlyCollectedSkillPoints;
                MonoSingleton<MonthlySkillManager>.Instance.AddSkillPoints(actualSkillPointsCollected);
                for (int j = 0; j < actualSkillPointsCollected; j++)
                {
                    AnalyticsManager.SendDesignEvent(string.Format("Events:{0}:Collected:{1}", MonoSingleton<MonthlySkillManager>.Instance.CurrentUniqueEventCode, (oldSkillPointCollected + j).ToString("D3")), 1f);
                }
            }
            isWaitingForMonthlySkillPointFix = false;
        }
    }

    public string GetSaveGameData()
    {
        MonthlyLevelSystemSaveData monthlyLevelSystemSaveData = new MonthlyLevelSystemSaveData();
        monthlyLevelSystemSaveData.EventId = savedEventId;
        monthlyLevelSystemSaveData.Level = currentLevel;
        monthlyLevelSystemSaveData.Exp = currentExp;
        monthlyLevelSystemSaveData.newLevel = NewLevelCount;
        return Newtonsoft.Json.JsonConvert.SerializeObject(monthlyLevelSystemSaveData);
    }

    /// <summary>
    /// Saves at version 43 or below are ignored and keep the defaults. Versions 44 and 45 also mark
    /// the skill point fix as pending.
    /// </summary>
    public void LoadSaveGameData(int versionNumber, string dataString)
    {
        MonthlyLevelSystemSaveData monthlyLevelSystemSaveData = Newtonsoft.Json.JsonConvert.DeserializeObject<MonthlyLevelSystemSaveData>(dataString);
        if (monthlyLevelSystemSaveData != null && versionNumber > 43)
        {
            savedEventId = monthlyLevelSystemSaveData.EventId;
            currentLevel = monthlyLevelSystemSaveData.Level;
            currentExp = monthlyLevelSystemSaveData.Exp;
            NewLevelCount = monthlyLevelSystemSaveData.newLevel;
            if (versionNumber <= 45)
            {
                isWaitingForMonthlySkillPointFix = true;
            }
        }
    }
}
