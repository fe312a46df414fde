using System;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.Serialization;

/// <summary>
/// Singleton that turns game events into objective triggers and fans each trigger out to every
/// registered mission. It also saves and restores all missions as one JSON block under the
/// "Mission" key.
/// </summary>
public class MissionManager : MonoSingleton<MissionManager>, ISaveGameDataHandler
{
    public enum Objective
    {
        AdsWatched,
        EventFairyActivated,
        Clicks,
        FairyActivated,
        CoopFragments,
        Coop2Fragments,
        FairyFragments,
        DepthAdvanced,
        AbilitiesUsed,
        CrabLevelUpgraded,
        QueenSpawnUnlocked,
        FairiesCollected,
        ReptilesKilled,
        EcdysisDone,
        EnterCoopMode,
        GoldenRayFragments,
        BurrowerCrabFragments,
        MiniCrabFragments,
    }

    /// <summary>
    /// One mission moving through a list of targets. Each finished round moves it to the next
    /// target, and the last target repeats once the list runs out.
    /// </summary>
    public class Mission
    {
        private ObscuredInt currentProgress;
        private ObscuredInt currentTarget;
        private ObscuredInt completedRounds;

        private Func<bool> activeDelegate;

        public event Action OnTargetComplete;

        public event Action OnProgressChange;

        private bool[] rewardsClaimed = new bool[0];

        protected MissionData missionData;

        public virtual String Id { get { return missionData.id; } }
        public Objective MissionObjective { get { return missionData.objective; } }
        public virtual Int32 CurrentProgress { get { return currentProgress; } }
        public virtual Int32 Target { get { return currentTarget; } }
        public RewardItemData[] Rewards { get { return missionData.rewards; } }
        public MissionData Data { get { return missionData; } }

        /// <summary>
        /// A mission with no delegate always counts as active.
        /// </summary>
        public Boolean IsActive { get { return activeDelegate == null ? true : activeDelegate(); } }
        public Boolean IsTargetComplete { get { return CurrentProgress >= Target; } }
        public Single ProgressRatio { get { return Mathf.Clamp01(((float)CurrentProgress / Target)); } }
        public Boolean IsRepeatable { get { return missionData.isRepeatable; } }
        public Boolean IsRolloverProgress { get { return missionData.isRolloverProgress; } }
        public Boolean IsClearProgressWhenRepeating { get { return missionData.isClearProgressWhenRepeating; } }

        public Int32 CompletedRounds { get { return completedRounds; } }
        /// <summary>
        /// A maximumCompletions of 0 means unlimited rounds, so such a mission never reports
        /// complete.
        /// </summary>
        public Boolean IsMissionComplete { get { return (completedRounds >= missionData.maximumCompletions) && (Int32)missionData.maximumCompletions > 0; } }

        public Boolean[] RewardsClaimed { get { return rewardsClaimed; } }

        /// <summary>
        /// The last entry in the targets list, which is the target used for every round past the
        /// end of the list.
        /// </summary>
        public Int32 FinalTarget { get { return Data.targets[Data.targets.Length - 1]; } }

        public Mission(MissionData data)
        {
            InitMission(data);
        }

        /// <summary>
        /// Starts on the first target with no rounds, no claimed rewards and no progress. Every
        /// MissionData must have at least one target.
        /// </summary>
        protected virtual void InitMission(MissionData data)
        {
            missionData = data;
            rewardsClaimed = new bool[data.rewards.Length];
            for (int i = 0; i < rewardsClaimed.Length; i++)
                rewardsClaimed[i] = false;
            currentTarget = missionData.targets[0];
            completedRounds = 0;
            SetProgress(0);
        }

        public void MissionObjectiveTriggeredHandler(Objective missionObjective, Int32 objectiveCount)
        {
            if (MissionObjective == missionObjective)
            {
                IncreaseProgress(objectiveCount);
            }
        }

        /// <summary>
        /// Restores state from a save; null leaves the mission untouched. Rounds are restored first
        /// so the target matches them. Progress is set last so OnTargetComplete is checked against
        /// that restored target.
        /// </summary>
        public virtual void SetProgress(MissionSaveData saveData)
        {
            if (saveData != null)
            {
                completedRounds = saveData.Completed;
                ResetCurrentTarget();
                if (saveData.ClaimedRewards != null)
                {
                    for (int i = 0; i < saveData.ClaimedRewards.Count; i++)
                    {
                        // Claimed indices outside the current reward list are skipped.
                        if (rewardsClaimed.HasIndex(saveData.ClaimedRewards[i]))
                        {
                            rewardsClaimed[saveData.ClaimedRewards[i]] = true;
                        }
                    }
                }
                SetProgress(saveData.Progress);
            }
        }

        /// <summary>
        /// Raises OnTargetComplete on every call that leaves progress at or above the target,
        /// including loads and clears, not just the call that crosses it.
        /// </summary>
        protected virtual void SetProgress(Int32 progress)
        {
            currentProgress = progress;
            if (IsTargetComplete && OnTargetComplete != null)
                OnTargetComplete();
        }

        /// <summary>
        /// Once the target is reached, more progress is dropped unless the mission rolls progress
        /// over. Inactive or fully completed missions ignore increases.
        /// </summary>
        public virtual void IncreaseProgress(Int32 increase)
        {
            if (!IsTargetComplete || IsRolloverProgress)
            {
                if (IsActive && !IsMissionComplete)
                {
                    SetProgress(currentProgress + increase);
                    if (OnProgressChange != null)
                        OnProgressChange();
                }
            }
        }

        public void SetActiveDelegate(Func<bool> activeDelegate)
        {
            this.activeDelegate = activeDelegate;
        }

        /// <summary>
        /// Rollover keeps the overshoot. With progress 12 and target 10, progress becomes 2.
        /// Without rollover it drops to 0.
        /// </summary>
        public void ClearProgress()
        {
            if (IsRolloverProgress)
                SetProgress(currentProgress - Target);
            else
                SetProgress(0);
        }

        /// <summary>
        /// Round count picks the target, clamped to the last entry. With targets [5,10,20] and 7
        /// rounds, the target is 20.
        /// </summary>
        protected void ResetCurrentTarget()
        {
            currentTarget = missionData.targets[Mathf.Clamp(completedRounds, 0, missionData.targets.Length - 1)];
        }

        protected void ResetProgress()
        {
            currentProgress = 0;
            completedRounds = 0;
            ResetCurrentTarget();
        }

        /// <summary>
        /// Counts a round while rounds remain, or always when maximumCompletions is 0.
        /// ClearProgress runs before ResetCurrentTarget so it subtracts the target just met. With
        /// targets [10,20] and progress 12, progress becomes 2 and the target becomes 20.
        /// </summary>
        public void Complete()
        {
            if (completedRounds < missionData.maximumCompletions || (Int32)missionData.maximumCompletions == 0)
            {
                completedRounds += 1;
                if (IsRepeatable)
                {
                    if (IsClearProgressWhenRepeating)
                    {
                        ClearProgress();
                    }
                    ResetCurrentTarget();
                }
            }
        }

        /// <summary>
        /// Each reward index counts as a round only once. This path does not check
        /// maximumCompletions, and it leaves progress untouched.
        /// </summary>
        public void Complete(Int32 rewardIndex)
        {
            if (rewardsClaimed.HasIndex(rewardIndex) && !rewardsClaimed[rewardIndex])
            {
                rewardsClaimed[rewardIndex] = true;
                completedRounds += 1;
                ResetCurrentTarget();
            }
        }

        public virtual MissionSaveData GetSaveDataClass()
        {
            return new MissionSaveData()
            {
                Id = Id,
                Progress = CurrentProgress,
                Completed = CompletedRounds
            };
        }
    }

    /// <summary>
    /// Mission tied to a server event code. Its Id is the id of the event it was played in, and
    /// that id comes from the save or the server, not from MissionData.
    /// </summary>
    public class EventMission : Mission
    {
        private Boolean isEventChecked = false;
        private String eventId = String.Empty;
        private String eventCode = String.Empty;

        /// <summary>
        /// The base constructor runs SetProgress(0) before eventCode is assigned here. CheckEvent
        /// therefore does nothing during construction.
        /// </summary>
        public EventMission(MissionData data, string eventCode) : base(data)
        {
            this.eventCode = eventCode;
        }

        /// <summary>
        /// The saved id is in place before the restore, so a check during it compares the server's
        /// event with the saved one, and a restore is checked again even after an earlier check.
        /// When the check finds another event, the saved progress stored after it is cleared too.
        /// </summary>
        public override void SetProgress(MissionSaveData saveData)
        {
            if (saveData != null)
            {
                eventId = saveData.Id;
                isEventChecked = false;
                base.SetProgress(saveData);
                if (eventId != saveData.Id)
                {
                    ResetProgress();
                }
            }
        }

        public override String Id { get { return eventId; } }

        public void SetEventCode(string eventCode)
        {
            this.eventCode = eventCode;
        }

        public override Int32 CurrentProgress
        {
            get
            {
                CheckEvent();
                return base.CurrentProgress;
            }
        }

        public override Int32 Target
        {
            get
            {
                CheckEvent();
                return base.Target;
            }
        }

        /// <summary>
        /// CheckEvent runs first so a change of event clears old state before the new progress is
        /// stored.
        /// </summary>
        protected override void SetProgress(Int32 progress)
        {
            CheckEvent();
            base.SetProgress(progress);
        }

        /// <summary>
        /// Runs only once events are loaded from the server and this event is active, and it keeps
        /// retrying on every access until then. If the server's event id differs from the stored
        /// one, progress and rounds restart for the new event.
        /// </summary>
        private void CheckEvent()
        {
            if (!isEventChecked && !string.IsNullOrEmpty(eventCode) && MonoSingleton<EventsManager>.Instance.IsEventLoadedFromServer && MonoSingleton<EventsManager>.Instance.CheckIsEventActive(eventCode, true))
            {
                string eventId = MonoSingleton<EventsManager>.Instance.GetEventByEventCode(eventCode).id;
                if (eventId != this.eventId)
                {
                    ResetProgress();
                    this.eventId = eventId;
                }
                isEventChecked = true;
            }
        }
    }

    public MissionData watchAdMissionData;
    public MissionData eventMissionData;
    public MissionData coopEventMissionData;
    public MissionData coop2EventMissionData;
    public MissionData[] tournamentMissionDataList;
    [FormerlySerializedAs("goldenRayIdolEventMission")]
    public IdolEventMission goldenRayIdolQuest;
    [FormerlySerializedAs("burrowerCrabIdolEvent")]
    public IdolEventMission burrowerCrabIdolQuest;
    [FormerlySerializedAs("evmevanMiniCrabIdolEvent")]
    public IdolEventMission evmevanMiniCrabIdolQuest;
    public IdolQuestManager.IdolQuests idolQuestActivated = IdolQuestManager.IdolQuests.None;
    /// <summary>
    /// Private so only TriggerMissionObjective raises it. Missions subscribe through
    /// RegisterMission.
    /// </summary>
    private event Action<Objective, Int32> OnMissionObjectiveTriggered;

    private List<Mission> allMissions = new List<Mission>();

    private Mission watchAdMission;
    private Mission fairyEventMission;
    private Mission coopEventMission;
    private Mission coop2EventMission;
    private Mission tournamentMission;
    /// <summary>
    /// Returns null for any objective that is not one of the three idol fragment objectives.
    /// </summary>
    public IdolEventMission GetIdolEventMissionQuest(Objective objective)
    {
        switch (objective)
        {
            case Objective.GoldenRayFragments: 
                return goldenRayIdolQuest;
            case Objective.BurrowerCrabFragments:
                return burrowerCrabIdolQuest;
            case Objective.MiniCrabFragments:
                return evmevanMiniCrabIdolQuest;
            default:
                return null;
        }
    }
    public Mission WatchAdMission { get { return watchAdMission; } }
    public Mission FairyEventMission { get { return fairyEventMission; } }
    public Mission CoopEventMission { get { return coopEventMission; } }
    public Mission Coop2EventMission { get { return coop2EventMission; } }
    public Mission TournamentMission { get { return tournamentMission; } }

    protected override void init()
    {
        base.init();
        MonoSingleton<IdolQuestManager>.Instance.Initialize();
        goldenRayIdolQuest.Initialize();
        burrowerCrabIdolQuest.Initialize();
        evmevanMiniCrabIdolQuest.Initialize();
    }

    /// <summary>
    /// Hooks game events to objectives, builds the fixed missions and registers for saving. The
    /// save handler is registered last because LoadSaveGameData dereferences the missions created
    /// here.
    /// </summary>
    public void Load()
    {
        MonoSingleton<AdManager>.Instance.OnVideoAdCompleted += (String location) =>
        {
            TriggerMissionObjective(Objective.AdsWatched);
        };
        MonoSingleton<InputManager>.Instance.OnTap += (Vector3 tapPosition) =>
        {
            TriggerMissionObjective(Objective.Clicks);
        };
        MonoSingleton<FairyManager>.Instance.OnFairyActivated += (Fairy fairy) =>
        {
            // An event fairy counts toward three objectives. Every fairy counts toward
            // FairyActivated, and the later handler also counts it for FairiesCollected.
            if (fairy.type == Fairy.Type.Event)
            {
                TriggerMissionObjective(Objective.EventFairyActivated);
                TriggerMissionObjective(Objective.FairyFragments);
            }
            TriggerMissionObjective(Objective.FairyActivated);
        };
        MonoSingleton<CoopGameManager>.Instance.OnCoopMonsterDied += (Monster monster) =>
        {
            // Coop kills feed both coop fragment objectives only while this event is active. A
            // boss counts as 2, and other monster types count as nothing.
            if (MonoSingleton<EventsManager>.Instance.CheckIsEventActive("EASTER2018_COOPMONSTER", true))
            {
                switch (monster.type)
                {
                    case Monster.Type.CoopNormal:
                        TriggerMissionObjective(Objective.CoopFragments);
                        TriggerMissionObjective(Objective.Coop2Fragments);
                        break;
                    case Monster.Type.CoopBoss:
                        TriggerMissionObjective(Objective.CoopFragments, 2);
                        TriggerMissionObjective(Objective.Coop2Fragments, 2);
                        break;
                }
            }
        };

        PlayerSystem.Instance.OnProgressIncrease += (Int32 i) => { TriggerMissionObjective(Objective.DepthAdvanced, i); };
        MonoSingleton<PowerUpManager>.Instance.OnPowerUpActivated += () => { TriggerMissionObjective(Objective.AbilitiesUsed); };
        PlayerCreatureSystem.Instance.OnPlayerCrabUpgraded += (Int32 i) => { TriggerMissionObjective(Objective.CrabLevelUpgraded, i); };
        MonoSingleton<CreatureSpawnManager>.Instance.OnQueenSpawnUnlock += () => { TriggerMissionObjective(Objective.QueenSpawnUnlocked); };
        MonoSingleton<FairyManager>.Instance.OnFairyActivated += (Fairy a) => { TriggerMissionObjective(Objective.FairiesCollected); };
        MonsterSystem.Instance.OnMonsterDied += (Monster a) => { TriggerMissionObjective(Objective.ReptilesKilled); };
        PlayerSystem.Instance.OnPrestige += () => { TriggerMissionObjective(Objective.EcdysisDone); };
        MonoSingleton<CoopGameManager>.Instance.OnEnterCoopMode += () => { TriggerMissionObjective(Objective.EnterCoopMode); };

        watchAdMission = new Mission(watchAdMissionData);

        fairyEventMission = new EventMission(eventMissionData, "EASTER2018_BFLY");
        coopEventMission = new EventMission(coopEventMissionData, "EASTER2018_COOP");
        coop2EventMission = new EventMission(coop2EventMissionData, "CNY2018_COOP2");
        // Coop missions take progress only while their event is active. The fairy event mission
        // has no delegate and is always active.
        coopEventMission.SetActiveDelegate(() => { return MonoSingleton<EventsManager>.Instance.CheckIsEventActive("EASTER2018_COOP", true); });
        coop2EventMission.SetActiveDelegate(() => { return MonoSingleton<EventsManager>.Instance.CheckIsEventActive("CNY2018_COOP2", true); });

        RegisterMission(watchAdMission);
        RegisterMission(fairyEventMission);
        RegisterMission(coopEventMission);
        RegisterMission(coop2EventMission);

        //IdolQuests
        goldenRayIdolQuest.Initialize();
        burrowerCrabIdolQuest.Initialize();
        evmevanMiniCrabIdolQuest.Initialize();
        SaveGameSystem.Instance.RegisterSaveGameData("Mission", this);
    }

    /// <summary>
    /// Sent to every registered mission, and each one keeps only triggers that match its own
    /// objective. The default count is 1.
    /// </summary>
    public void TriggerMissionObjective(Objective objective, Int32 objectiveCount = 1)
    {
        if (OnMissionObjectiveTriggered != null)
        {
            OnMissionObjectiveTriggered(objective, objectiveCount);
        }
    }

    /// <summary>
    /// The Contains check stops a second handler subscription, which would double every increase.
    /// Null is ignored.
    /// </summary>
    public void RegisterMission(Mission mission)
    {
        if (mission != null && !allMissions.Contains(mission))
        {
            allMissions.Add(mission);
            OnMissionObjectiveTriggered += mission.MissionObjectiveTriggeredHandler;
        }
    }

    public void UnregisterMission(Mission mission)
    {
        if (mission != null)
        {
            if (allMissions.Contains(mission))
            {
                allMissions.Remove(mission);
            }
            // Unsubscribes even when the mission was not in the list; removing a handler that is
            // not attached has no effect.
            OnMissionObjectiveTriggered -= mission.MissionObjectiveTriggeredHandler;
        }
    }

    /// <summary>
    /// Runs only when no tournament mission exists, so an existing one is kept until
    /// RemoveTournamentMission.
    /// </summary>
    public void CreateTournamentMission(DateTime tournamentDate)
    {
        if (tournamentMission == null)
        {
            // Packs the date as a yyyymmdd integer, giving each calendar day its own seed. This
            // reseeds the shared UnityEngine.Random state for all later callers.
            int key = (tournamentDate.Year * 10000) + (tournamentDate.Month * 100) + tournamentDate.Day;
            UnityEngine.Random.InitState(key);
            MissionData missionData = tournamentMissionDataList.Choice();
            tournamentMission = new Mission(missionData);
            tournamentMission.SetActiveDelegate(() => { return !MonoSingleton<TournamentManager>.Instance.HasPlayerTournamentEnded && MonoSingleton<TournamentManager>.Instance.CurrentPlayerStatus == TournamentManager.PlayerStatus.Joined; });
            RegisterMission(tournamentMission);
        }
    }
    public void RemoveTournamentMission()
    {
        if (tournamentMission != null)
        {
            UnregisterMission(tournamentMission);
            tournamentMission = null;
        }
    }

    /// <summary>
    /// Tournament is written as null when absent so loading skips it.
    /// </summary>
    public string GetSaveGameData()
    {
        MissionManagerSaveData missionManagerSaveData = new MissionManagerSaveData();
        missionManagerSaveData.WatchAd = watchAdMission.GetSaveDataClass();
        missionManagerSaveData.FairyEvent = fairyEventMission.GetSaveDataClass();
        if (tournamentMission != null)
        {
            missionManagerSaveData.Tournament = tournamentMission.GetSaveDataClass();
        }
        else
        {
            missionManagerSaveData.Tournament = null;
        }
        missionManagerSaveData.CoopEvent = coopEventMission.GetSaveDataClass();
        missionManagerSaveData.Coop2Event = coop2EventMission.GetSaveDataClass();
        // Only the coop2 mission stores claimed reward indices. They are rebuilt from
        // RewardsClaimed with each index listed once.
        missionManagerSaveData.Coop2Event.ClaimedRewards = new List<Int32>();
        for (int i = 0; i < coop2EventMission.RewardsClaimed.Length; i++)
        {
            if (coop2EventMission.RewardsClaimed[i] && (!missionManagerSaveData.Coop2Event.ClaimedRewards.Contains(i)))
            {
                missionManagerSaveData.Coop2Event.ClaimedRewards.Add(i);
            }
        }
        missionManagerSaveData.IdolQuestActivated = idolQuestActivated;
        missionManagerSaveData.GoldenRayIdolMission = new IdolQuestSaveData()
        {
            MainMission = goldenRayIdolQuest.MainMission.GetSaveDataClass()
        };
        missionManagerSaveData.BurrowerCrabIdolMission = new IdolQuestSaveData()
        {
            MainMission = burrowerCrabIdolQuest.MainMission.GetSaveDataClass()
        };
        missionManagerSaveData.EvmevanMiniCrabIdolMission = new IdolQuestSaveData()
        {
            MainMission = evmevanMiniCrabIdolQuest.MainMission.GetSaveDataClass()
        };
        // Sub-missions are saved only for the idol quest that is currently active. The other two
        // store their main mission alone.
        if (idolQuestActivated == IdolQuestManager.IdolQuests.GoldenRayIdol)
        {
            missionManagerSaveData.GoldenRayIdolMission.SubMissions = new MissionSaveData[goldenRayIdolQuest.MissionList.Count];
            for (int i = 0; i < goldenRayIdolQuest.MissionList.Count; i++)
            {
                missionManagerSaveData.GoldenRayIdolMission.SubMissions[i] = goldenRayIdolQuest.MissionList[i].GetSaveDataClass();
            }
        }
        else if (idolQuestActivated == IdolQuestManager.IdolQuests.BurrowerCrabIdol)
        {
            missionManagerSaveData.BurrowerCrabIdolMission.SubMissions = new MissionSaveData[burrowerCrabIdolQuest.MissionList.Count];
            for (int i = 0; i < burrowerCrabIdolQuest.MissionList.Count; i++)
            {
                missionManagerSaveData.BurrowerCrabIdolMission.SubMissions[i] = burrowerCrabIdolQuest.MissionList[i].GetSaveDataClass();
            }
        }
        else if (idolQuestActivated == IdolQuestManager.IdolQuests.MiniCrabIdol)
        {
            missionManagerSaveData.EvmevanMiniCrabIdolMission.SubMissions = new MissionSaveData[evmevanMiniCrabIdolQuest.MissionList.Count];
            for (int i = 0; i < evmevanMiniCrabIdolQuest.MissionList.Count; i++)
            {
                missionManagerSaveData.EvmevanMiniCrabIdolMission.SubMissions[i] = evmevanMiniCrabIdolQuest.MissionList[i].GetSaveDataClass();
            }
        }
        return Newtonsoft.Json.JsonConvert.SerializeObject(missionManagerSaveData);
    }

    /// <summary>
    /// Versions 43 and below use older save layouts and are converted to the current one. Higher
    /// versions deserialize directly.
    /// </summary>
    public void LoadSaveGameData(int versionNumber, string dataString)
    {
        MissionManagerSaveData missionManagerSaveData;
        if (versionNumber <= 19)
        {
            MissionManagerSaveData_v19 missionManagerSaveData_v19 = Newtonsoft.Json.JsonConvert.DeserializeObject<MissionManagerSaveData_v19>(dataString);
            missionManagerSaveData = new MissionManagerSaveData();
            missionManagerSaveData.ParseFrom(missionManagerSaveData_v19);
        }
        else if (versionNumber <= 20)
        {
            MissionManagerSaveData_v20 missionManagerSaveData_v20 = Newtonsoft.Json.JsonConvert.DeserializeObject<MissionManagerSaveData_v20>(dataString);
            missionManagerSaveData = new MissionManagerSaveData();
            missionManagerSaveData.ParseFrom(missionManagerSaveData_v20);
        }
        else if (versionNumber <= 43)
        {
            MissionManagerSaveData_v43 missionManagerSaveData_v43 = Newtonsoft.Json.JsonConvert.DeserializeObject<MissionManagerSaveData_v43>(dataString);
            missionManagerSaveData = new MissionManagerSaveData();
            missionManagerSaveData.ParseFrom(missionManagerSaveData_v43);
        }
        else
        {
            missionManagerSaveData = Newtonsoft.Json.JsonConvert.DeserializeObject<MissionManagerSaveData>(dataString);
        }
        // Each version check applies on its own and they run in order. A very old save passes
        // through every later adjustment as well.
        if (versionNumber < 25)
        {
            missionManagerSaveData.FairyEvent.Progress = 0;
        }
        if (versionNumber < 31)
        {
            missionManagerSaveData.FairyEvent.Progress = 0;
        }
        if (versionNumber < 33)
        {
            if (missionManagerSaveData.CoopEvent.Completed == 5)
            {
                missionManagerSaveData.CoopEvent.Progress = 0;
            }
        }
        if (versionNumber < 37)
        {
            missionManagerSaveData.FairyEvent.Progress = 0;
        }
        if (versionNumber < 38)
        {
            // Before version 38, coop2 rounds are rebuilt as the number of claimed rewards.
            missionManagerSaveData.Coop2Event.Completed = missionManagerSaveData.Coop2Event.ClaimedRewards.Count;
        }
        if (versionNumber < 40)
        {
            missionManagerSaveData.FairyEvent.Progress = 0;
        }
        if (versionNumber < 42)
        {
            missionManagerSaveData.CoopEvent.Progress = 0;
            missionManagerSaveData.CoopEvent.Completed = 0;
            missionManagerSaveData.CoopEvent.ClaimedRewards = null;
        }
        watchAdMission.SetProgress(missionManagerSaveData.WatchAd);
        fairyEventMission.SetProgress(missionManagerSaveData.FairyEvent);
        coopEventMission.SetProgress(missionManagerSaveData.CoopEvent);
        coop2EventMission.SetProgress(missionManagerSaveData.Coop2Event);
        if (missionManagerSaveData.Tournament != null)
        {
            MissionData missionData = null;
            // Looks up the saved mission id in the tournament list, and the last match wins. If
            // the id is missing from the list, no tournament mission is restored.
            for (int i = 0; i < tournamentMissionDataList.Length; i++)
            {
                if (tournamentMissionDataList[i].id == missionManagerSaveData.Tournament.Id)
                {
                    missionData = tournamentMissionDataList[i];
                }
            }
            if (missionData != null)
            {
                tournamentMission = new Mission(missionData);
                tournamentMission.SetProgress(missionManagerSaveData.Tournament);
                tournamentMission.SetActiveDelegate(() => { return !MonoSingleton<TournamentManager>.Instance.HasPlayerTournamentEnded && MonoSingleton<TournamentManager>.Instance.CurrentPlayerStatus == TournamentManager.PlayerStatus.Joined; });
                RegisterMission(tournamentMission);
            }
        }

        //IdolQuests
        if (missionManagerSaveData.IdolQuestActivated != IdolQuestManager.IdolQuests.None)
        {
            idolQuestActivated = missionManagerSaveData.IdolQuestActivated;
        }

        // An idol quest is restored only when both its save entry and its configured main mission
        // data exist. Sub-missions without a saved entry keep their current state.
        if (missionManagerSaveData.GoldenRayIdolMission != null && goldenRayIdolQuest.mainMissionData != null)
        {
           
            goldenRayIdolQuest.MainMission.SetProgress(missionManagerSaveData.GoldenRayIdolMission.MainMission);
            for (int i = 0; i < goldenRayIdolQuest.MissionList.Count; i++)
            {
                if (missionManagerSaveData.GoldenRayIdolMission.SubMissions.HasIndex(i) && missionManagerSaveData.GoldenRayIdolMission.SubMissions[i] != null)
                {
                    goldenRayIdolQuest.MissionList[i].SetProgress(missionManagerSaveData.GoldenRayIdolMission.SubMissions[i]);
                }
            }
           
        }
       
        if (missionManagerSaveData.BurrowerCrabIdolMission != null && burrowerCrabIdolQuest.mainMissionData !=null){
         
            burrowerCrabIdolQuest.MainMission.SetProgress(missionManagerSaveData.BurrowerCrabIdolMission.MainMission);
            for (int i = 0; i < burrowerCrabIdolQuest.MissionList.Count; i++)
            {
                if (missionManagerSaveData.BurrowerCrabIdolMission.SubMissions.HasIndex(i) && missionManagerSaveData.BurrowerCrabIdolMission.SubMissions[i] != null)
                {
                    burrowerCrabIdolQuest.MissionList[i].SetProgress(missionManagerSaveData.BurrowerCrabIdolMission.SubMissions[i]);
                }
            }
            
        }
       
        if (missionManagerSaveData.EvmevanMiniCrabIdolMission != null && evmevanMiniCrabIdolQuest.mainMissionData !=null)
        {
            
            evmevanMiniCrabIdolQuest.MainMission.SetProgress(missionManagerSaveData.EvmevanMiniCrabIdolMission.MainMission);
            for (int i = 0; i < evmevanMiniCrabIdolQuest.MissionList.Count; i++)
            {
                if (missionManagerSaveData.EvmevanMiniCrabIdolMission.SubMissions.HasIndex(i) && missionManagerSaveData.EvmevanMiniCrabIdolMission.SubMissions[i] != null)
                {
                    evmevanMiniCrabIdolQuest.MissionList[i].SetProgress(missionManagerSaveData.EvmevanMiniCrabIdolMission.SubMissions[i]);
                }
            }
           
        }
       
         // Runs after every idol mission is restored so the quest starts from loaded state.
         MonoSingleton<IdolQuestManager>.Instance.InitQuest();

    }
}
