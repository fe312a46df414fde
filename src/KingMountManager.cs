using UnityEngine;
using System.Collections;
using DG.Tweening;
using System;

/// <summary>
/// Owns the single KingMount and mirrors its state. It registers under the "KingMount" save key and
/// resets the skill cooldown whenever the monthly event changes or disappears.
/// </summary>
public class KingMountManager : MonoSingleton<KingMountManager>, ISaveGameDataHandler
{
    public KingMount kingMount;

    private const int REQSKILLPOINTS = 0;

    /// <summary>
    /// A time far in the past marks that no activation is recorded. ResetAttackSkillCooldown writes
    /// the same value back.
    /// </summary>
    public DateTime lastActivatedDateTime = new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    private Stat kingMountEligibleStat = new Stat(Stat.Type.KingMountCreature, 1);

    private string savedEventId;
    private bool _hasKingMount;
    public bool HasKingMount
    {
        get { return _hasKingMount; }
        // Init runs before the flag is stored and only when setting true, so assigning true again
        // re-runs Init.
        set
        {
            if (value)
                kingMount.Init();
            _hasKingMount = value;
        }
    }
    public Transform KingMountTransform { get { return kingMount.transform; } }

    public bool IsKingMountActive
    {
        get { return kingMount.gameObject.activeSelf; }
        set
        {
            // Init runs before activation so the mount is prepared before it becomes visible.
            if (value)
                kingMount.Init();
            kingMount.gameObject.SetActiveWithCheck(value);
        }
    }

    //skill properties

    public float TimeWhenSkillReady
    {
        get { return kingMount.GetTimeRemainingUntilSkillReady(); }
    }

    public float SkillCooldown
    {
        get { return kingMount.CurrentCooldown; }
    }

    public float SkillDuration
    {
        get { return kingMount.CurrentDuration; }
    }

    public float SkillDamageMultiplier
    {
        get { return kingMount.CurrentDamageMultiplier; }
    }

    public float SkillLaserCount
    {
        get { return kingMount.CurrentLaserCount; }
    }

    public bool IsAttacking
    {
        get { return kingMount.IsAttacking; }
    }

    public string DPSText { get { return kingMount.GetDPSText(); } }

    public bool IsPaused { get { return kingMount.isPaused; } }

    public IEnumerator Pause()
    {
        return PauseRoutine();
    }

    public IEnumerator Resume()
    {
        return ResumeRoutine();
    }

    public void InstantResume()
    {
        if (MonoSingleton<KingMountManager>.Instance.IsPaused)
        {
            kingMount.Resume();
        }
    }

    public IEnumerator PauseRoutine()
    {
        // Does nothing when already paused. Otherwise it ends once any running attack finishes and
        // the mount is back at the centre point.
        if (!MonoSingleton<KingMountManager>.Instance.IsPaused)
        {
            kingMount.Pause();

            // Polls every frame with no timeout. An attack that never ends keeps the pause
            // waiting.
            yield return new WaitUntil(() => !MonoSingleton<KingMountManager>.Instance.IsAttacking);

            //lets the lasers flicker on the return journey.
            yield return kingMount.MoveToCenterPointStatic().WaitForCompletion();
            
            //lets the lasers stop flickering before showing boss to pause finishes.
            yield return new WaitForSeconds(0.1f);
        }
    }

    public IEnumerator ResumeRoutine()
    {
        if (MonoSingleton<KingMountManager>.Instance.IsPaused)
        {
            //time to update upgrade screen data at least once
            yield return new WaitForSeconds(0.5f);

            kingMount.Resume();
        }
    }

    void Update()
    {
    }

    public void Load()
    {
        SaveGameSystem.Instance.RegisterSaveGameData("KingMount", this);
        // Both events use one handler, so eligibility is checked on first load and on every
        // refresh.
        MonoSingleton<EventsManager>.Instance.OnEventLoaded += CheckEventHandler;
        MonoSingleton<EventsManager>.Instance.OnEventUpdated += CheckEventHandler;
        kingMount.RecalculateStats();
    }

    void CheckEventHandler()
    {
        // A new monthly id resets the cooldown once. The id is stored after the comparison, so a
        // null saved id also triggers a reset. With no monthly event, every call resets.
        if (MonoSingleton<EventsManager>.Instance.GetEventByEventCode("MONTHLY") != null)
        {
            if (MonoSingleton<EventsManager>.Instance.GetEventByEventCode("MONTHLY").id != savedEventId)
            {
                ResetOnMonthly();
            }
            savedEventId = MonoSingleton<EventsManager>.Instance.GetEventByEventCode("MONTHLY").id;
        }
        else if (MonoSingleton<EventsManager>.Instance.GetEventByEventCode("MONTHLY") == null)
        {
            ResetOnMonthly();
        }
        CheckMount();
    }

    void ResetOnMonthly()
    {
        ResetAttackSkillCooldown();
    }

    public void Init()
    {
        kingMount.InitOnLoad(0);
    }

    public void ActivateSkill()
    {
        if (!HasKingMount)
            return;
        kingMount.ActivateAttackSkill(false);
    }

    public void UpdateActivatedTime()
    {
        lastActivatedDateTime = MonoSingleton<TimeManager>.Instance.ServerUtcTime;
    }

    public void ResetAttackSkillCooldown()
    {
        lastActivatedDateTime = new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        kingMount.ResetCooldown();
    }

    public bool CheckMount()
    {
        // Eligible only while MONTHLY is active, MONTHLY_GENE is not, and at least one skill point
        // is unspent or activated. Otherwise the stat is removed and the mount retreats.
        if (MonoSingleton<EventsManager>.Instance.CheckIsEventActive("MONTHLY", true)
                && !MonoSingleton<EventsManager>.Instance.CheckIsEventActive("MONTHLY_GENE", true)
                && MonoSingleton<MonthlySkillManager>.Instance.SkillPoints + MonoSingleton<MonthlySkillManager>.Instance.ActivatedSkillsCount > 0)
        {
            MonoSingleton<GlobalStatSystem>.Instance.AddStat(kingMountEligibleStat);
            return true;
        }
        else
        {
            MonoSingleton<GlobalStatSystem>.Instance.RemoveStat(kingMountEligibleStat);
            RetreatMount();
            return false;
        }
    }

    private float GetCurrentCooldown()
    {
        double timePass = MonoSingleton<TimeManager>.Instance.ServerUtcTime.Subtract(lastActivatedDateTime).TotalSeconds;
        return Mathf.Clamp(Time.realtimeSinceStartup - Convert.ToSingle(timePass), float.MinValue, float.MaxValue);
    }

    /// <summary>
    /// This is the realtime stamp at which the skill was last used. For example, 100 s since
    /// startup and an activation 30 s ago give 70. The 1900 value gives a huge negative number.
    /// </summary>
    private float CheckCooldown()
    {
        double timePass = MonoSingleton<TimeManager>.Instance.ServerUtcTime.Subtract(lastActivatedDateTime).TotalSeconds;
        return Mathf.Clamp(Time.realtimeSinceStartup - Convert.ToSingle(timePass), float.MinValue, float.MaxValue);
    }

    public void SwitchToUiState(Action onComplete)
    {
        if (!HasKingMount)
            return;
        kingMount.SwitchToUiState(onComplete);
    }

    public void SwitchToGameState(Action onComplete)
    {
        if (!HasKingMount)
            return;
        kingMount.SwitchToGameState(onComplete);
    }

    public Sequence SwitchToUiSequence()
    {
        if (!HasKingMount)
            return DOTween.Sequence();
        return kingMount.SwitchToUiSequence();
    }

    public Sequence SwitchToGameSequence()
    {
        if (!HasKingMount)
            return DOTween.Sequence();
        return kingMount.SwitchToGameSequence();
    }

    public Sequence LandSequence()
    {
        if (!HasKingMount)
            return DOTween.Sequence();
        return kingMount.LandSequence();
    }

    public void ShowMount(bool isVisible)
    {
        if (isVisible)
            kingMount.Init();
        kingMount.gameObject.SetActiveWithCheck(isVisible);
    }

    Coroutine retreatRoutine;
    bool isPlayingRetreatKingMountSequence = false;
    public void RetreatMount()
    {
        // The flag stops a second retreat routine from starting while one runs. An inactive mount
        // is left alone.
        if (!isPlayingRetreatKingMountSequence && IsKingMountActive)
            retreatRoutine = StartCoroutine(RetreatKingMount());
    }

    public void ResetKingMount()
    {
        kingMount.Reset();
    }

    //forced mount reset. make sure player has dead or cannot react on screen.
    public void UnsummonKingMount()
    {
        // Clearing the flag lets a later RetreatMount start again after a forced stop.
        if (isPlayingRetreatKingMountSequence)
        {
            StopCoroutine(retreatRoutine);
            isPlayingRetreatKingMountSequence = false;
        }
        ResetKingMount();
    }

    public IEnumerator RetreatKingMount()
    {
        isPlayingRetreatKingMountSequence = true;
        // Waits frame by frame, with no timeout, until the mount is in game layer, unpaused, not
        // attacking and not frozen.
        while (kingMount.CurrentLayerState == KingMount.LayerState.UI || kingMount.isPaused || kingMount.IsAttacking || kingMount.IsFrozen)
            yield return null;
        ResetKingMount();
        // Flies 2000 units up relative to its position over 1 s. The mount is deactivated only
        // afterwards.
        yield return kingMount.transform.DOMoveY(2000f,1f).SetRelative().WaitForCompletion();
        IsKingMountActive = false;
        isPlayingRetreatKingMountSequence = false;
    }

    public Sequence DissolveMountSequence(float duration)
    {
        return kingMount.DissolveSequence(duration);
    }

    public void ToggleKingCrabVisible(bool isVisible)
    {
        kingMount.ToggleKingCrabVisible(isVisible);
    }

    public void ToggleMountLightningPoints(bool isVisible)
    {
        kingMount.ToggleLightningPoints(isVisible);
    }

    public Sequence ShellSequence(bool isOpen)
    {
        return kingMount.ShellSequence(isOpen);
    }

    public string GetSaveGameData()
    {
        KingMountManagerSaveData saveData = new KingMountManagerSaveData();
        saveData.EventId = savedEventId;
        saveData.LastActivateSkill = lastActivatedDateTime;
        saveData.KingMount = _hasKingMount;
        return Newtonsoft.Json.JsonConvert.SerializeObject(saveData);
    }

    public void LoadSaveGameData(int versionNumber, string dataString)
    {
        KingMountManagerSaveData saveData = Newtonsoft.Json.JsonConvert.DeserializeObject<KingMountManagerSaveData>(dataString);

        // If the data is rejected, the fields keep their defaults and InitOnLoad is not called.
        if (saveData != null && versionNumber > 43 && saveData.EventId != null) // when userdata save is valid with  previous savedata version.
        {
            savedEventId = saveData.EventId;
            lastActivatedDateTime = saveData.LastActivateSkill;
            // Writes the backing field so the HasKingMount setter's Init does not run here.
            // InitOnLoad follows instead.
            _hasKingMount = saveData.KingMount;

            float timePass = CheckCooldown();
            kingMount.InitOnLoad(timePass);
        }
    }
}
