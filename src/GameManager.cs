/*
 * Loads the main scene's systems in a fixed order, then runs the normal game: each monster is
 * spawned from the current distance, its death pays gold and moves the distance on, and the next
 * one follows after a short delay. The shared fields normalMonster, isBossLeft and isInNormalGame
 * decide what spawns and whether kills advance; the boss timer, the mode switches, prestige and
 * pause all read or reset them. StartLoad must finish before StartGame, which subscribes the
 * death, boss-timer and time-sync handlers. Saves are throttled unless forced, and offline gold
 * and gifts are paid out once server data arrives.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Newtonsoft.Json;
using UnityEngine;
using RewardType = RewardItemData.RewardType;

/// <summary>
/// Runs the main scene's game: loading the systems, the normal game (monsters, distance, bosses),
/// pause and resume, the mode switches, prestige and the central save.
/// </summary>
public class GameManager : MonoSingleton<GameManager>
{
    /// <summary>
    /// Special_Charge is set only while the burrow-crab effect of SuperCharge plays; its completion
    /// handler sets Normal again.
    /// </summary>
    public enum GameMode
    {
        Normal,
        Special_Charge
    }

    /// <summary>
    /// Changed only by PauseGame and ResumeGame, each of which does nothing if the state is already
    /// the target one.
    /// </summary>
    public enum GameState
    {
        Normal,
        Paused
    }

    /// <summary>
    /// Distance steps: a boss on every multiple of 10, a big boss and a new area on every multiple
    /// of 50, and a jump of 100 for the super charge. The delays are in seconds.
    /// </summary>
    const int BOSS_PROGRESS_INTERVAL = 10;
    const int AREA_PROGRESS_INTERVAL = 50;
    const int SUPER_CHARGE_PROGRESS = 100;
    const float MONSTER_SPAWN_DELAY = 0.5f;
    const float SAVE_INTERVAL = 5f;

    /// <summary>
    /// Each event is raised only after a null check, so nothing happens when no one listens.
    /// </summary>
    public event Action OnGamePaused;
    public event Action OnGameResumed;
    public event Action OnIntroComplete;
    public event Action OnLeaveBoss;

    public Camera gameCamera;
    public Transform gameCameraContainerTransform;
    public Transform creaturesContainer;
    public Transform bossSpawnPosition;
    public float distancePerProgress = 100f;
    /// <summary>
    /// Base length of a boss fight in seconds; BossTimerCountdown adds the BossTimeIncrease stat to
    /// it.
    /// </summary>
    public float bossFightDuration = 30f;
    public IntroductionController introductionController;
    public FacebookShareObject facebookShareObject;
    public FacebookShareTournament facebookShareTournament;

    public GameMode CurrentGameMode { get; private set; }
    public GameState CurrentGameState { get; private set; }

    /// <summary>
    /// The monster of the normal game, or null between its death or removal and the next spawn; the
    /// spawn coroutine only spawns while it is null, which keeps two monsters from existing at
    /// once.
    /// </summary>
    private Monster normalMonster;
    private bool isInNormalGame;
    /// <summary>
    /// While true, GetMonsterType never picks a boss and kills do not advance the distance.
    /// FightBoss, SuperCharge and PrestigeReset clear it; LeaveBoss sets it.
    /// </summary>
    private bool isBossLeft;
    /// <summary>
    /// The running shake and its priority, kept so that ShakeCamera can tell whether a new shake
    /// may replace it.
    /// </summary>
    private Tweener cameraShakeTween;
    private int previousCameraShakePriority;

    /// <summary>
    /// The save is already loaded, so each system that registers here gets its data at once. The
    /// progress callback runs from 0.4 (main scene loaded) towards 0.99.
    /// </summary>
    public IEnumerator StartLoad(Action<float> onProgress)
    {
        // Each step is awaited before the next starts, and the progress callback is called after
        // each finished step.
        yield return StartCoroutine(MonoSingleton<ObjectPoolManager>.Instance.LoadAsyncCoroutine());
        onProgress(0.45f);

        int progress = PlayerSystem.Instance.Progress;
        AreaSettingManager areaSettingManager = MonoSingleton<AreaSettingManager>.Instance;
        // Loads the area of the current distance and the one fifty metres ahead, so at distance 37
        // the second lookup uses 87.
        yield return StartCoroutine(areaSettingManager.LoadAsyncCoroutine(areaSettingManager.GetAreaSettingByProgress(progress, false, true),
            areaSettingManager.GetAreaSettingByProgress(progress + AREA_PROGRESS_INTERVAL)));
        onProgress(0.55f);

        // These loads run without yielding, so the reported progress jumps straight from 0.55 to
        // 0.65 once all of them return.
        AutoCreatureSystem.Init();
        PlayerCreatureSystem.Init();
        SpecialCreatureSystem.Init();
        MonoSingleton<SkillManager>.Instance.Load();
        MonoSingleton<CrystalManager>.Instance.Load();
        MonoSingleton<ArtifactManager>.Instance.Load();
        MonoSingleton<PowerUpManager>.Instance.Load();
        MonoSingleton<EvolutionManager>.Instance.Load();
        MonoSingleton<KingMountManager>.Instance.Load();
        MonoSingleton<MonthlyLevelManager>.Instance.Load();
        MonoSingleton<DailyDungeonManager>.Instance.Load();
        MonoSingleton<TutorialManager>.Instance.Load();
        MonoSingleton<MissionManager>.Instance.Load();
        MonoSingleton<EventBugManager>.Instance.Load();
        MonoSingleton<AnalyticsManager>.Instance.Load();
        MonoSingleton<ProfanityChecker>.Instance.Load();
        MonoSingleton<AntiCheatHelper>.Instance.Load();
        MonoSingleton<EventsManager>.Instance.Load();
        MonoSingleton<PromotionManager>.Instance.Load();
        onProgress(0.65f);

        yield return StartCoroutine(MonoSingleton<EffectsManager>.Instance.LoadAsyncCoroutine());
        onProgress(0.75f);
        yield return StartCoroutine(MonoSingleton<PopUpManager>.Instance.LoadAsyncCoroutine());
        onProgress(0.85f);
        yield return StartCoroutine(MonoSingleton<UIManager>.Instance.LoadAsyncCoroutine());
        MonoSingleton<KingMountManager>.Instance.Init();
        // The last report here is 0.95; nothing in this method reports higher.
        onProgress(0.95f);
    }

    /// <summary>
    /// Called once, by the loading screen's tap: the systems start and the first monster comes.
    /// </summary>
    public void StartGame()
    {
        // Saving is switched on only here, once play starts.
        SaveGameSystem.Instance.IsSaveEnabled = true;
        // The handlers are added with += and never removed here, so a second call would add them
        // again; the method relies on being called once.
        MonsterSystem.Instance.OnMonsterDied += MonsterDiedHandler;
        MonsterSystem.Instance.OnBossTimerExpired += BossTimerExpiredHandler;
        // CheckOfflineGold returns early until server time is synced, so it is also hooked to the
        // sync event; its checked flag keeps the payout to one per session.
        MonoSingleton<TimeManager>.Instance.OnServerTimeSynced += CheckOfflineGold;

        // Set before the first spawn, since SpawnNextMonsterCoroutine refuses to spawn while it is
        // false.
        isInNormalGame = true;
        MonoSingleton<UIManager>.Instance.HideAllGameModeButton();
        if (MonoSingleton<DailyDungeonManager>.Instance.IsUnlocked)
        {
            MonoSingleton<UIManager>.Instance.ShowDailyDungeonButton();
        }
        else
        {
            MonoSingleton<UIManager>.Instance.HideDailyDungeonButton();
        }
        MonoSingleton<CreatureSpawnManager>.Instance.StartGame();
        SpawnNormalMonster();
        MonoSingleton<BackgroundManager>.Instance.StartGame();
        MonoSingleton<CoinManager>.Instance.StartGame();
        MonoSingleton<FairyManager>.Instance.StartGame();
        MonoSingleton<EventBugManager>.Instance.StartGame();
        MonoSingleton<TutorialManager>.Instance.StartGameCheck();
        CheckIdolQuestButton();
        CheckMonthlyEventButton();
        // The monthly and butterfly event buttons are checked now and again each time the events
        // load or update.
        MonoSingleton<EventsManager>.Instance.OnEventLoaded += CheckMonthlyEventButton;
        MonoSingleton<EventsManager>.Instance.OnEventUpdated += CheckMonthlyEventButton;
        CheckEvmevanPackPromotion();
        StartCoroutine(CheckPromotions());
        MonoSingleton<EventsManager>.Instance.OnEventLoaded += CheckButterflyEvent;
        MonoSingleton<EventsManager>.Instance.OnEventUpdated += CheckButterflyEvent;
        CheckButterflyEvent();
        // Called directly as well as on sync, for the case where server time was already synced
        // before the handler was added.
        CheckOfflineGold();
        CheckGifts();
        if (MonoSingleton<DailyDungeonManager>.Instance.UncollectedReward != null)
        {
            MonoSingleton<UIManager>.Instance.ShowDailyDungeonRewardsPopUp();
        }
        if (PlayerSystem.Instance.IsPlayerLostCoopFragments && !PlayerSystem.Instance.HasPlayerReceivedCompensation)
        {
            MonoSingleton<PopUpManager>.Instance.ShowPopUp(PopUpManager.PopUpType.COMPENSATION);
        }

        // The intro runs as a coroutine, so RefreshAllUI below runs at once and does not wait for
        // it.
        StartCoroutine(IntroCoroutine());
        MonoSingleton<UIManager>.Instance.RefreshAllUI();
    }

    /// <summary>
    /// A new player sees the intro once the loading screen has gone, the frame after the tap.
    /// </summary>
    IEnumerator IntroCoroutine()
    {
        // Waits one frame so the loading screen can go before the intro starts.
        yield return null;
        if (!MonoSingleton<TutorialManager>.Instance.HasStartedGame)
        {
            bool isIntroComplete = false;
            introductionController.Init();
            introductionController.Play(() => isIntroComplete = true);
            // Blocks until the intro's completion callback sets the flag; a returning player skips
            // straight to the event.
            yield return new WaitUntil(() => isIntroComplete);
        }
        if (OnIntroComplete != null)
        {
            OnIntroComplete();
        }
    }

    void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            // Pausing the app forces a save and asks for the cloud upload as well.
            SaveGame(true, true);
        }
    }

    void OnApplicationQuit()
    {
        // Quitting forces a local save only; no cloud upload is asked for.
        SaveGame(true);
    }

    #region Save

    /// <summary>
    /// Saves the registered data; unless forced, at most once per SAVE_INTERVAL seconds.
    /// includePersistent also writes the preferences to storage now, and the copy goes to the
    /// cloud when asked and the account allows it.
    /// </summary>
    public void SaveGame(bool isForced = false, bool saveToServerIfPossible = false, bool includePersistent = false)
    {
        // Example: if the last save or load was at 100 s, an unforced call at 103 s returns here
        // and one at 105.5 s saves.
        if (!isForced && Time.time - SaveGameSystem.Instance.LastSaveLoadTime < SAVE_INTERVAL)
        {
            return;
        }

        // The upload below is skipped when this returns null.
        string saveData = SaveGameSystem.Instance.SaveGame();
        if (includePersistent)
        {
            PlayerPrefs.Save();
        }
        if (saveData != null && saveToServerIfPossible)
        {
            CloudSaveManager cloudSaveManager = MonoSingleton<CloudSaveManager>.Instance;
            // The custom creature is serialised to JSON only once unlocked; otherwise an empty
            // string is sent in its place.
            string customCrabData = MonoSingleton<CustomCreatureManager>.Instance.HasUnlockedCustomCreature
                ? JsonConvert.SerializeObject(MonoSingleton<CustomCreatureManager>.Instance.PlayerCustomCreatureData) : string.Empty;
            // Sends the save together with the name, cheater flag, custom creature data, data
            // version and coop level.
            cloudSaveManager.UploadToCloud(cloudSaveManager.Username, saveData, PlayerSystem.Instance.Name, PlayerSystem.Instance.IsCheater,
                customCrabData, SaveGameSystem.Instance.CurrentGameDataVersion, MonoSingleton<CoopManager>.Instance.PlayerLevel);
        }
    }

    #endregion

    #region Pause

    public void PauseGame()
    {
        if (CurrentGameState == GameState.Paused)
        {
            return;
        }
        CurrentGameState = GameState.Paused;
        // Only the normal game's monster is paused here; listeners of OnGamePaused handle the
        // rest.
        SetMonsterPaused(true);
        if (OnGamePaused != null)
        {
            OnGamePaused();
        }
    }

    public void ResumeGame()
    {
        if (CurrentGameState != GameState.Paused)
        {
            return;
        }
        CurrentGameState = GameState.Normal;
        SetMonsterPaused(false);
        if (OnGameResumed != null)
        {
            OnGameResumed();
        }
    }

    void SetMonsterPaused(bool isPaused)
    {
        // There is no monster between a death and the next spawn, so this may find null.
        if (normalMonster != null)
        {
            normalMonster.IsPaused = isPaused;
        }
    }

    #endregion

    #region Normal game

    /// <summary>
    /// Every tenth metre holds a boss (every fiftieth a big one) unless the player left it. The
    /// skills give a chance of golden monsters, and the golden boost makes every normal one golden.
    /// </summary>
    Monster.Type GetMonsterType(int progress)
    {
        GlobalStatSystem stats = MonoSingleton<GlobalStatSystem>.Instance;
        // Example: at 50 the golden-boss roll comes first, then a Boss; at 30 a MiniBoss; at 37 a
        // normal or golden monster. A successful roll turns even a big boss into a golden boss.
        if (!isBossLeft && progress % BOSS_PROGRESS_INTERVAL == 0)
        {
            return RandomEx.Chance(stats.GoldenBossMonsterChance, 100) ? Monster.Type.GoldenBoss
                : progress % AREA_PROGRESS_INTERVAL == 0 ? Monster.Type.Boss : Monster.Type.MiniBoss;
        }
        // && binds tighter than ||, so an active golden boost always gives a golden monster;
        // without it, the unlock distance must be reached and the chance roll must succeed.
        return MonoSingleton<PowerUpManager>.Instance.goldenMonsterBoostPowerUp.IsActive || progress >= FormulaSettings.Instance.gameVars.goldenMonsterUnlockProgressRequirement
            && RandomEx.Chance(stats.GoldenMonsterChanceIncrease, 100) ? Monster.Type.Golden : Monster.Type.Normal;
    }

    /// <summary>
    /// This check counts only Boss, MiniBoss and GoldenBoss; the daily and coop bosses are not
    /// included.
    /// </summary>
    static bool IsBoss(Monster.Type type)
    {
        return type == Monster.Type.Boss || type == Monster.Type.MiniBoss || type == Monster.Type.GoldenBoss;
    }

    void SpawnNormalMonster()
    {
        SpawnNormalMonster(GetMonsterType(PlayerSystem.Instance.Progress));
    }

    void SpawnNormalMonster(Monster.Type type)
    {
        UIManager uiManager = MonoSingleton<UIManager>.Instance;
        // The level follows from the current distance, e.g. 37 gives level 4, and every type
        // spawns at the boss spawn point.
        normalMonster = MonsterSystem.Instance.SpawnMonster(bossSpawnPosition.position, type, FormulaCalculations.GetLevelFromProgress(PlayerSystem.Instance.Progress), false);
        // Paired with the removal in ReleaseNormalMonster; a monster released without it would
        // keep updating the health UI.
        normalMonster.OnHealthChanged += uiManager.UpdateMonsterHealthUI;
        uiManager.UpdateMonsterHealthUI(normalMonster);
        // Existing creatures are sent at the new monster.
        MonoSingleton<CreatureSpawnManager>.Instance.RetargetAllToActiveMonster(true);

        bool isBoss = IsBoss(type);
        uiManager.ToggleMonsterTimerUI(isBoss);
        if (!isBoss)
        {
            uiManager.HideBossObstacle(0.1f);
        }
        else
        {
            uiManager.ShowBossMessage();
            uiManager.ShowBossObstacle(0.5f);
            uiManager.HideFightBossButton();
            uiManager.ShowLeaveBossButton(true);
            MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.MONSTER_BOSS_ENTER);
            // The countdown runs on the boss, so when the boss goes, its timer stops with it.
            normalMonster.StartCoroutine(BossTimerCountdown(normalMonster));
        }
    }

    /// <summary>
    /// Runs on the boss itself, so it ends with the boss. Paused time does not count; the skills
    /// lengthen the fight and slow the timer.
    /// </summary>
    IEnumerator BossTimerCountdown(Monster boss)
    {
        GlobalStatSystem stats = MonoSingleton<GlobalStatSystem>.Instance;
        // Example: 30 s plus a BossTimeIncrease of 5 gives a 35 s fight.
        float duration = bossFightDuration + stats.BossTimeIncrease;
        float elapsedTime = 0f;
        while (elapsedTime < duration)
        {
            // The frame is yielded before counting, and paused frames add nothing.
            yield return null;
            if (!boss.IsPaused)
            {
                // With a BossTimerSpeedReduce of 20 the timer advances 0.8 s per real second, so a
                // 35 s fight lasts 43.75 real seconds.
                elapsedTime += Time.deltaTime * (1f - stats.BossTimerSpeedReduce / 100f);
                MonoSingleton<UIManager>.Instance.UpdateMonsterTimerBar(elapsedTime / duration);
                MonoSingleton<UIManager>.Instance.UpdateMonsterTimerText(Mathf.Max(duration - elapsedTime, 0f));
            }
        }
        // Reached only when the time runs out; a boss that dies first takes this coroutine with
        // it.
        MonsterSystem.Instance.TriggerBossTimerExpired(boss);
    }

    void BossTimerExpiredHandler(Monster monster)
    {
        // Ignores a timer of a boss that is no longer the current monster.
        if (monster == normalMonster)
        {
            LeaveBoss();
        }
    }

    /// <summary>
    /// A killed monster gives its gold; the distance grows unless the player farms below a boss
    /// they left, and the next monster comes after a short delay.
    /// </summary>
    void MonsterDiedHandler(Monster monster)
    {
        // Deaths of monsters other than the current one, such as those of other modes, are
        // ignored.
        if (monster != normalMonster)
        {
            return;
        }
        // Clears normalMonster first, which lets the delayed spawn below go ahead.
        ReleaseNormalMonster();

        PlayerSystem playerSystem = PlayerSystem.Instance;
        StatisticsManager statisticsManager = MonoSingleton<StatisticsManager>.Instance;
        // Gold uses the distance before AdvanceProgress raises it: a kill at 40 pays level 4 gold,
        // since (40 - 1) / 10 + 1 = 4.
        BigNumber gold = FormulaCalculations.CalculateMonsterGold(FormulaCalculations.GetLevelFromProgress(playerSystem.Progress), monster.type);
        if (MonoSingleton<PowerUpManager>.Instance.monsterGoldBoostSpecialPowerUp.IsActive)
        {
            // The boost adds a rounded extra share; a multiplier of 1 doubles the gold.
            gold += BigNumber.Round(gold * FormulaSettings.Instance.monsterGoldVars.monsterGoldBoostMultiplier);
        }
        playerSystem.AddGold(gold);
        statisticsManager.UpdateStatistic(StatisticsManager.AllTimeStatisticsType.AccumulatedMonsterKills, 1);

        if (IsBoss(monster.type))
        {
            statisticsManager.UpdateStatistic(StatisticsManager.AllTimeStatisticsType.AccumulatedBossKills, 1);
            // A killed boss removes the leave-boss button.
            MonoSingleton<UIManager>.Instance.HideLeaveBossButton(true);
        }
        // Started before the distance moves, but it waits MONSTER_SPAWN_DELAY, so the next
        // monster's type is read from the new distance.
        StartCoroutine(SpawnNextMonsterCoroutine());
        // While farming below a left boss, the distance stays put and the boss returns when it is
        // fought again.
        if (!isBossLeft)
        {
            AdvanceProgress();
        }
        // A boss's explosion passes 20 where other monsters pass 5.
        MonoSingleton<CoinManager>.Instance.CreateCoinExplosion(gold, IsBoss(monster.type) ? 20 : 5, monster.GetBodyPosition());
    }

    /// <summary>
    /// The next area loads as the distance enters it (51, 101, ...).
    /// </summary>
    void AdvanceProgress()
    {
        PlayerSystem playerSystem = PlayerSystem.Instance;
        // Checked before the increase: at 50 the next area loads and the distance becomes 51.
        if (playerSystem.Progress % AREA_PROGRESS_INTERVAL == 0)
        {
            MonoSingleton<AreaSettingManager>.Instance.LoadNextArea();
        }
        playerSystem.IncreaseProgress();
        MonoSingleton<UIManager>.Instance.MoveProgressRuler();
    }

    IEnumerator SpawnNextMonsterCoroutine()
    {
        yield return new WaitForSeconds(MONSTER_SPAWN_DELAY);
        // Nothing spawns if the normal game was left, or if FightBoss, LeaveBoss or another call
        // already spawned a monster during the delay.
        if (isInNormalGame && normalMonster == null)
        {
            SpawnNormalMonster();
        }
    }

    void ReleaseNormalMonster()
    {
        normalMonster.OnHealthChanged -= MonoSingleton<UIManager>.Instance.UpdateMonsterHealthUI;
        normalMonster = null;
    }

    void RemoveNormalMonster()
    {
        if (normalMonster != null)
        {
            // The monster is deactivated and hidden, then released, so its health handler goes
            // too.
            normalMonster.Deactivate();
            normalMonster.gameObject.SetActive(false);
            ReleaseNormalMonster();
        }
    }

    public void FightBoss()
    {
        // After a boss was left at 40 the distance stayed at 40, so clearing the flag makes the
        // respawn pick that boss again.
        isBossLeft = false;
        RemoveNormalMonster();
        SpawnNormalMonster();
    }

    /// <summary>
    /// The player keeps the distance and farms normal monsters until they fight the boss again.
    /// </summary>
    public void LeaveBoss()
    {
        // Set before the spawn so GetMonsterType picks a non-boss at the same distance.
        isBossLeft = true;
        RemoveNormalMonster();
        UIManager uiManager = MonoSingleton<UIManager>.Instance;
        uiManager.HideLeaveBossButton();
        uiManager.ShowFightBossButton(true);
        SpawnNormalMonster();
        if (OnLeaveBoss != null)
        {
            OnLeaveBoss();
        }
    }

    /// <summary>
    /// A golden monster, at full health, takes the place of the normal one.
    /// </summary>
    public void SwapGoldenMonster()
    {
        RemoveNormalMonster();
        // The type is forced, so neither the boss rule nor the golden chance applies.
        SpawnNormalMonster(Monster.Type.Golden);
    }

    /// <summary>
    /// The burrow crab digs ahead: the monster leaves, the distance jumps while it digs, and the
    /// area of the new distance comes with a new monster when it surfaces.
    /// </summary>
    public void SuperCharge()
    {
        // Clears a left boss, so the monster that surfaces follows the normal rules at the new
        // distance.
        CurrentGameMode = GameMode.Special_Charge;
        isBossLeft = false;
        MonoSingleton<UIManager>.Instance.HideAllGameModeButton();
        MonoSingleton<UIManager>.Instance.ToggleMonsterTimerUI(false);
        RemoveNormalMonster();
        // The trigger handler adds 100 to the distance during the effect, e.g. 37 becomes 137; the
        // completion handler then loads the areas for 137 and 187, spawns and saves.
        PlayEffect(EffectsManager.Effects.LaunchBurrowCrab, () =>
        {
            CurrentGameMode = GameMode.Normal;
            AreaSettingManager areaSettingManager = MonoSingleton<AreaSettingManager>.Instance;
            // The previous area setting is reset before loading the new one, because the new
            // distance can lie several areas ahead.
            areaSettingManager.ResetPreviousAreaSetting();
            areaSettingManager.LoadAreaSetting(areaSettingManager.GetAreaSettingByProgress(PlayerSystem.Instance.Progress, true),
                areaSettingManager.GetAreaSettingByProgress(PlayerSystem.Instance.Progress + AREA_PROGRESS_INTERVAL));
            SpawnNormalMonster();
            SaveGame(true);
        }, () => PlayerSystem.Instance.IncreaseProgress(SUPER_CHARGE_PROGRESS));
    }

    /// <summary>
    /// Plays an effect; when the scene holds none of that kind, both handlers run at once.
    /// </summary>
    void PlayEffect(EffectsManager.Effects effect, Action onComplete, Action onTrigger = null)
    {
        // The trigger handler runs before the completion handler here too, so a distance jump or
        // prestige reset happens before the completion work.
        if (MonoSingleton<EffectsManager>.Instance.PlayEffect(effect, null, null, null, null, false, onComplete, onTrigger) == null)
        {
            if (onTrigger != null)
            {
                onTrigger();
            }
            onComplete();
        }
    }

    #endregion

    #region Other modes

    /// <summary>
    /// The coop and dungeon modes take the screen: the normal game's creatures, drops and monster
    /// go, and the normal game stays paused until it returns.
    /// </summary>
    public IEnumerator LeaveNormalGame()
    {
        // Cleared first so a spawn still waiting in SpawnNextMonsterCoroutine does nothing.
        isInNormalGame = false;
        RemoveNormalMonster();
        MonoSingleton<CreatureSpawnManager>.Instance.KillAllActive();
        MonoSingleton<DropsManager>.Instance.KillAllActive();
        MonoSingleton<UIManager>.Instance.HideLeaveBossButton();
        MonoSingleton<UIManager>.Instance.HideFightBossButton();
        // The monster is already gone, so only the state and the OnGamePaused event change here.
        PauseGame();
        // The coroutine ends on the next frame.
        yield return null;
    }

    public IEnumerator ReturnToNormalGame()
    {
        // The state resumes before the new monster spawns; isBossLeft is kept, so a left boss
        // still needs the fight button.
        ResumeGame();
        isInNormalGame = true;
        MonoSingleton<UIManager>.Instance.HideLeaveDungeonButton();
        SpawnNormalMonster();
        if (isBossLeft)
        {
            MonoSingleton<UIManager>.Instance.ShowFightBossButton(true);
        }
        SaveGame(true);
        yield return null;
    }

    public void FightDailyDungeon()
    {
        // The leave button is shown before the dungeon starts.
        MonoSingleton<UIManager>.Instance.ShowLeaveDungeonButton(true);
        MonoSingleton<DailyDungeonGameManager>.Instance.EnterDailyDungeon();
    }

    public void LeaveDailyDungeon()
    {
        MonoSingleton<DailyDungeonGameManager>.Instance.LeaveDailyDungeon();
    }

    /// <summary>
    /// Sends the tournament progress that could not be uploaded; the button goes once it is sent.
    /// </summary>
    public void ReconnectTournament()
    {
        TournamentManager tournamentManager = MonoSingleton<TournamentManager>.Instance;
        // Results other than SUCCESS and NO_INTERNET leave the button and show nothing.
        tournamentManager.RetryUpdateTournamentRoomPlayer(tournamentManager.TournamentRoomId, PlayerSystem.Instance.Name, PlayerSystem.Instance.PrestigeCount, delegate(TournamentManager.ServerResult serverResult)
        {
            if (serverResult == TournamentManager.ServerResult.SUCCESS)
            {
                MonoSingleton<UIManager>.Instance.HideReconnectTournamentButton(true);
            }
            else if (serverResult == TournamentManager.ServerResult.NO_INTERNET)
            {
                MonoSingleton<PopUpManager>.Instance.ShowPopUp(PopUpManager.PopUpType.TOURNAMENT_INTERNET_REQUIRED);
            }
        });
    }

    #endregion

    #region Prestige

    /// <summary>
    /// Gives the relics of this run and raises the prestige rank. With reset, the run starts
    /// over from the start distance; a tournament prestige also shows the tournament background.
    /// </summary>
    public void Prestige(bool isReset, bool isTournament = false)
    {
        PlayerSystem playerSystem = PlayerSystem.Instance;
        // Counted before the effect, because a reset runs as its trigger handler and would zero
        // the levels and the distance first.
        int relics = FormulaCalculations.CalculateTotalRelicsAmount(AutoCreatureSystem.Instance.GetTotalLevels(), playerSystem.Progress, MonoSingleton<ArtifactManager>.Instance.ArtifactsCount);
        MonoSingleton<PopUpManager>.Instance.HideAllPopUps();
        MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.PRESTIGE);

        PlayEffect(EffectsManager.Effects.Prestige, () =>
        {
            // Both the relic total and the displayed relic count rise by the same amount.
            playerSystem.AddRelics(relics);
            playerSystem.AddDisplayedRelics(relics);
            playerSystem.IncreasePrestigeCount();
            MonoSingleton<UIManager>.Instance.UpdatePrestigeText(playerSystem.PrestigeCount);
            if (isTournament)
            {
                MonoSingleton<BackgroundManager>.Instance.ShowTournamentBackground();
                // The entry gift of the tournaments joined is there to claim.
                if (MonoSingleton<AchievementsManager>.Instance.TournamentsJoinedAchievement.IsTargetReached)
                {
                    MonoSingleton<PopUpManager>.Instance.ShowPopUp(PopUpManager.PopUpType.ENTRY_GIFT);
                }
            }
            // Forced save with cloud upload, after the prestige count has risen.
            SaveGame(true, true);
            // Only the first prestige starts this tutorial.
            if (playerSystem.PrestigeCount == 1)
            {
                MonoSingleton<TutorialManager>.Instance.TriggerAfterFirstPrestigeTutorial();
            }
        }, isReset ? (Action)PrestigeReset : null);
    }

    void PrestigeReset()
    {
        // The field state and the active creatures, drops and pooled gold go first, then each
        // system resets, then the areas and the UI; the monster comes last so it uses the reset
        // distance.
        isBossLeft = false;
        RemoveNormalMonster();
        CreatureSpawnManager creatureSpawnManager = MonoSingleton<CreatureSpawnManager>.Instance;
        creatureSpawnManager.KillAllActive();
        MonoSingleton<DropsManager>.Instance.KillAllActive();
        MonoSingleton<CoinManager>.Instance.ClearPooledGold();

        PlayerSystem.Instance.PrestigeReset();
        MonoSingleton<GlobalStatSystem>.Instance.PrestigeReset();
        AutoCreatureSystem.Instance.PrestigeReset();
        PlayerCreatureSystem.Instance.PrestigeReset();
        SpecialCreatureSystem.Instance.PrestigeReset();
        MonoSingleton<PowerUpManager>.Instance.PrestigeReset();
        MonoSingleton<ArtifactManager>.Instance.PrestigeReset();
        MonoSingleton<CrystalManager>.Instance.PrestigeReset();
        MonoSingleton<SkillManager>.Instance.PrestigeReset();
        MonoSingleton<EvolutionManager>.Instance.PrestigeReset();
        MonoSingleton<BackgroundManager>.Instance.PrestigeReset();
        AreaSettingManager areaSettingManager = MonoSingleton<AreaSettingManager>.Instance;
        areaSettingManager.PrestigeReset();
        // Loads the area of the reset distance and the one fifty metres past it.
        areaSettingManager.LoadAreaSetting(areaSettingManager.GetAreaSettingByProgress(PlayerSystem.Instance.Progress, true),
            areaSettingManager.GetAreaSettingByProgress(PlayerSystem.Instance.Progress + AREA_PROGRESS_INTERVAL));
        MonoSingleton<UIManager>.Instance.PrestigeReset();
        creatureSpawnManager.StartGame();
        SpawnNormalMonster();
    }

    #endregion

    #region Offline gold

    /// <summary>
    /// Once server time is known, each second away since the last save earns a share of the
    /// current level's monster gold; the player's distance bracket sets the share and stretches
    /// the hours limit.
    /// </summary>
    void CheckOfflineGold()
    {
        PlayerSystem playerSystem = PlayerSystem.Instance;
        if (playerSystem.IsOfflineGoldChecked || !MonoSingleton<TimeManager>.Instance.IsServerTimeSync)
        {
            return;
        }
        // Set before the payout so a later sync event does not pay again.
        playerSystem.IsOfflineGoldChecked = true;

        FormulaSettings.MonsterGoldVariables vars = FormulaSettings.Instance.monsterGoldVars;
        int bracket = 0;
        // Finds the highest threshold the distance reaches; with thresholds 0, 100, 500 and
        // distance 250 the loop stops at bracket 1.
        while (bracket + 1 < vars.offlineGoldLimitProgress.Length && playerSystem.Progress >= vars.offlineGoldLimitProgress[bracket + 1])
        {
            bracket++;
        }
        // Hours away are capped at the hours limit times the bracket's multiplier, e.g. 8 times
        // 1.5 gives 12 hours.
        double hours = Math.Min((MonoSingleton<TimeManager>.Instance.ServerUtcTime - playerSystem.LastLoginDate).TotalHours, vars.offlineGoldHoursLimit * vars.offlineGoldMaxMultiplier[bracket]);
        // Negative time away counts as zero. Example: 2 hours are 7200 s; with multiplier 0.01 and
        // modifier 1 the payout is 72 times the level's monster gold.
        float multiplier = (float)Math.Max(hours, 0) * 3600f * vars.offlineGoldMultiplier * vars.offlineGoldModifiers[bracket];
        BigNumber offlineGold = BigNumber.Round(playerSystem.GetCurrentLevelMonsterGold() * multiplier);
        if (offlineGold > BigNumber.ZERO)
        {
            // Added to any gold still uncollected, so unclaimed amounts build up.
            playerSystem.UncollectedOfflineGold = playerSystem.UncollectedOfflineGold.ToBigNumber() + offlineGold;
        }
        // The button shows whenever any gold is uncollected, even if this check added none.
        if (playerSystem.UncollectedOfflineGold.ToBigNumber() > BigNumber.ZERO)
        {
            MonoSingleton<UIManager>.Instance.ShowOfflineGoldButton(true);
        }
    }

    public void CollectOfflineGold()
    {
        PlayerSystem playerSystem = PlayerSystem.Instance;
        BigNumber offlineGold = playerSystem.UncollectedOfflineGold.ToBigNumber();
        // The store is zeroed before the gold is added.
        playerSystem.UncollectedOfflineGold = ObscuredBigNumber.ZERO;
        playerSystem.AddGold(offlineGold);
        MonoSingleton<UIManager>.Instance.HideOfflineGoldButton(true);
        MonoSingleton<UIManager>.Instance.ShowOfflineGoldEffect(offlineGold);
        SaveGame(true);
    }

    #endregion

    #region Gifts

    /// <summary>
    /// The player's own gifts and the server-wide gifts started since the last check are given
    /// and shown, the server-wide ones in one pop-up with each message and their summed amounts.
    /// The server marks a gift claimed once sent, so it is saved as pending first.
    /// </summary>
    void CheckGifts()
    {
        PopUpManager popUpManager = MonoSingleton<PopUpManager>.Instance;
        MonoSingleton<CloudSaveManager>.Instance.GetUserGifts((giftData, messageType) =>
        {
            Dictionary<RewardType, int> amounts = GiveGifts(JsonConvert.DeserializeObject<List<GiftData>>(giftData));
            ((GiftPopUp)popUpManager.GetPopUp(PopUpManager.PopUpType.GIFT)).SetGift(amounts.GetValueOrDefault(RewardType.Gem), amounts.GetValueOrDefault(RewardType.Crystal),
                amounts.GetValueOrDefault(RewardType.SkillPoint), amounts.GetValueOrDefault(RewardType.Chest) + amounts.GetValueOrDefault(RewardType.EventChest), messageType);
            popUpManager.ShowPopUp(PopUpManager.PopUpType.GIFT);
        });
        MonoSingleton<CloudSaveManager>.Instance.GetServerGifts(serverGifts =>
        {
            List<GiftData> gifts = new List<GiftData>();
            // The gifts of every server gift are gathered into one list so they are given and
            // summed together.
            serverGifts.ForEach(serverGift => gifts.AddRange(serverGift.giftDataList));
            Dictionary<RewardType, int> amounts = GiveGifts(gifts);
            // The check date is set from each server gift, in list order.
            serverGifts.ForEach(serverGift => PlayerSystem.Instance.SetLastGiftCheckDate(serverGift.giftDate));
            ((ServerGiftPopUp)popUpManager.GetPopUp(PopUpManager.PopUpType.SERVER_GIFT)).SetGift(amounts.GetValueOrDefault(RewardType.Gem),
                amounts.GetValueOrDefault(RewardType.Crystal), amounts.GetValueOrDefault(RewardType.SkillPoint), string.Join("\n", serverGifts.ConvertAll(serverGift => serverGift.message)));
            popUpManager.ShowPopUp(PopUpManager.PopUpType.SERVER_GIFT);
            SaveGame(true);
        });
    }

    Dictionary<RewardType, int> GiveGifts(List<GiftData> gifts)
    {
        PlayerSystem playerSystem = PlayerSystem.Instance;
        // The loop below walks every pending gift, including any left from an earlier run, so the
        // amounts can cover more than this batch.
        gifts.ForEach(playerSystem.AddPendingGiftData);
        SaveGame(true);
        Dictionary<RewardType, int> amounts = new Dictionary<RewardType, int>();
        foreach (GiftData gift in playerSystem.PendingGiftData)
        {
            RewardItemData reward = ScriptableObject.CreateInstance<RewardItemData>();
            // The type name is matched ignoring case; a name that is not a RewardType makes
            // Enum.Parse throw, and the pending list is then not cleared.
            reward.type = (RewardType)Enum.Parse(typeof(RewardType), gift.type, true);
            reward.amount = gift.amount;
            MonoSingleton<RewardManager>.Instance.GiveReward(reward);
            // Amounts of the same type are summed, e.g. gems of 10 and 5 give 15.
            amounts[reward.type] = amounts.GetValueOrDefault(reward.type) + gift.amount;
        }
        // Cleared only after all rewards are given, then saved.
        playerSystem.ClearPendingGiftData();
        SaveGame(true);
        return amounts;
    }

    #endregion

    #region Misc

    /// <summary>
    /// A running shake is replaced only by one of higher priority; shakes are horizontal.
    /// </summary>
    public void ShakeCamera(float duration = 0.2f, float strength = 15f, int vibrato = 20, float randomness = 40f, int priority = 0)
    {
        if (cameraShakeTween != null && cameraShakeTween.IsPlaying())
        {
            // An equal priority does not replace: with priority 1 running, a new 1 is dropped and
            // a 2 replaces it.
            if (priority <= previousCameraShakePriority)
            {
                return;
            }
            // Completes the running shake before the new one starts.
            cameraShakeTween.Complete();
        }
        // Shakes only along x.
        cameraShakeTween = gameCameraContainerTransform.DOShakePosition(duration, new Vector3(strength, 0, 0), vibrato, randomness);
        previousCameraShakePriority = priority;
    }

    public void TriggerTutorial()
    {
        MonoSingleton<TutorialManager>.Instance.Trigger();
    }

    public void CheckIdolQuestButton()
    {
        if (MonoSingleton<IdolQuestManager>.Instance.IsIdolQuestActive)
        {
            MonoSingleton<UIManager>.Instance.ShowIdolQuestButton(true);
        }
        else
        {
            MonoSingleton<UIManager>.Instance.HideIdolQuestButton(true);
        }
    }

    /// <summary>
    /// The ancient scarab's button stays while the monthly event runs once its first tutorial has
    /// shown it, and goes when the event ends.
    /// </summary>
    void CheckMonthlyEventButton()
    {
        // When the event runs but the tutorial flag is not set, the button is left as it is.
        if (!MonoSingleton<EventsManager>.Instance.CheckIsEventActive("MONTHLY", false))
        {
            MonoSingleton<UIManager>.Instance.HideJadeButton(true);
        }
        else if (MonoSingleton<TutorialManager>.Instance.HasFirstMonthlyEventAvailable)
        {
            MonoSingleton<UIManager>.Instance.ShowJadeButton(true);
        }
    }

    /// <summary>
    /// The crab offer shows while it is available; a new offer window starts when the last one
    /// has ended.
    /// </summary>
    public void CheckEvmevanPackPromotion()
    {
        PlayerSystem playerSystem = PlayerSystem.Instance;
        if (!playerSystem.IsEvmevanCrabOfferAvailable)
        {
            MonoSingleton<UIManager>.Instance.HideEvmevanCrabOfferButton();
            return;
        }
        // The offer date is set only once server time is known and the player system reports it as
        // needed.
        if (MonoSingleton<TimeManager>.Instance.IsServerTimeSync && playerSystem.EvmevanCrabOfferDateRequiresSetting)
        {
            playerSystem.SetEvmevanCrabOfferDate(MonoSingleton<TimeManager>.Instance.ServerUtcTime);
        }
        MonoSingleton<UIManager>.Instance.ShowEvmevanCrabOfferButton(true);
    }

    /// <summary>
    /// Once the promotions are loaded, each limited offer's button shows while its promotion is
    /// active and goes otherwise.
    /// </summary>
    IEnumerator CheckPromotions()
    {
        PromotionManager promotionManager = MonoSingleton<PromotionManager>.Instance;
        // Waits until the promotions are loaded.
        yield return new WaitUntil(() => promotionManager.IsPromotionLoaded);
        UIManager uiManager = MonoSingleton<UIManager>.Instance;
        // The pearl offer is looked up by promotion id; the two gem offers by product id through
        // IsProductPromotionActive.
        if (promotionManager.IsPromotionActive("PEARLOFFERPACK")) uiManager.ShowPearlValuePackOfferButton(true);
        else uiManager.HidePearlValuePackOfferButton();
        if (IsProductPromotionActive("com.evmevan.crabwar.bundle.garnetgemspack")) uiManager.ShowGarnetGemsPackOfferButton(true);
        else uiManager.HideGarnetGemsPackOfferButton();
        if (IsProductPromotionActive("com.evmevan.crabwar.amethystgemset")) uiManager.ShowGemsPackOfferButton(true);
        else uiManager.HideGemsPackOfferButton();
        uiManager.vipSubscriptionOfferButton.RefreshSprite();
    }

    /// <summary>
    /// The butterfly event's button shows while the server's event runs, and only then.
    /// </summary>
    void CheckButterflyEvent()
    {
        if (MonoSingleton<EventsManager>.Instance.CheckIsEventActive("EASTER2018_BFLY"))
        {
            MonoSingleton<UIManager>.Instance.ShowButterflyEventButton(true);
        }
        else
        {
            MonoSingleton<UIManager>.Instance.HideButterflyEventButton();
        }
    }

    bool IsProductPromotionActive(string productId)
    {
        PromotionManager.Promotion promotion = MonoSingleton<PromotionManager>.Instance.GetPromotionByProductId(productId);
        // A product without a promotion counts as inactive.
        return promotion != null && MonoSingleton<PromotionManager>.Instance.IsPromotionActive(promotion.id);
    }

    public void ShareFacebookStats()
    {
        facebookShareObject.PopulateObject();
        // Each share fills its object, darkens the screen and turns on the preview camera.
        MonoSingleton<UIManager>.Instance.ShowBlackOverlay();
        facebookShareObject.TogglePreviewCamera(true);
    }

    public void ShareFacebookTournamentResult(int rank, int progress)
    {
        facebookShareTournament.PopulateObject(rank, progress);
        MonoSingleton<UIManager>.Instance.ShowBlackOverlay();
        facebookShareTournament.TogglePreviewCamera(true);
    }

    /// <summary>
    /// Reloads the game from the loading scene with fresh systems, as a new start does.
    /// </summary>
    public void RestartGame()
    {
        new GameObject("LoadMainScene").AddComponent<LoadMainScene>();
    }

    #endregion
}
