using DG.Tweening;

using Newtonsoft.Json;

using System;
using System.Collections;

using UnityEngine;

public class EventBugManager : MonoSingleton<EventBugManager>, ISaveGameDataHandler {
    private const int SPECIALBUGROTATIONCOUNT = 5;
    private const int MAX_BUGS = 100;

    private const float LIGHTNING_BUG_X = 350;
    private const float LIGHTNING_BUG_Y = 400;
    private const float LIGHTNING_BUG_SPEED = 6000;
    private const float LIGHTNING_BUG_CORNER_X = 400;
    private const float LIGHTNING_BUG_CORNER_Y = -1000;
    private const float OFFSET_Y = 960;
    private const float LIGHTNING_BUG_WAIT_DURATION = 5f;
    private const int EXP_PER_BUG = 1;

    public event Action OnBugSpawned;
    public event Action<EventBug> OnBugActivated;
    public event Action OnAnyBugActivated;

    public event Action OnPremiumSpawnBegin;
    public event Action OnPremiumSpawnEnded;

    public int ExpPerBug {
        get { return EXP_PER_BUG; }
    }

    public FairySettings settings;

    private ParticleExplosionEffect particleExplosionEffect;
    private bool isPaused = false;
    private int bugCounter = 0;

    public bool IsAutoSpawnEnabled { get; set; }
    private DateTime lastBugDate = DateTime.UtcNow;
    private string savedEventId;
    private int accumulatedBugsSpawned = 0;

    public bool IsPremiumSpawning { get; private set; }

    private ObjectPool _bugPool;
    private ObjectPool BugPool {
        get {
            if (_bugPool == null) {
                _bugPool = MonoSingleton<ObjectPoolManager>.Instance.GetPool("Bug");
            }
            return _bugPool;
        }
    }

    private ObjectPool _specialBugPool;
    private ObjectPool SpecialBugPool {
        get {
            if (_specialBugPool == null) {
                _specialBugPool = MonoSingleton<ObjectPoolManager>.Instance.GetPool("BugSpecial");
            }
            return _specialBugPool;
        }
    }

    private ObjectPool _adBugPool;
    private ObjectPool AdBugPool {
        get {
            if (_adBugPool == null) {
                _adBugPool = MonoSingleton<ObjectPoolManager>.Instance.GetPool("BugAd");
            }
            return _adBugPool;
        }
    }

    private ObjectPool lightningPool;
    private ObjectPool LightningPool {
        get {
            if (lightningPool == null) {
                lightningPool = MonoSingleton<ObjectPoolManager>.Instance.GetPool("GreenLightningController");
            }
            return lightningPool;
        }
    }

    protected override void init() {
        base.init();
    }

    public void Load() {
        SaveGameSystem.Instance.RegisterSaveGameData("Bug", this);

        MonoSingleton<EventsManager>.Instance.OnEventLoaded += CheckEventHandler;

        IsAutoSpawnEnabled = MonoSingleton<TutorialManager>.Instance.HasFirstMonthlyEventAvailable;

        ShouldIGiveInitialSkillPoint();
    }

    private bool ShouldIGiveInitialSkillPoint() {
        // Grants one point only while the player has fewer than 1. The collected count is
        // zero-padded to three digits in the event name, so 7 becomes "007".
        if (MonoSingleton<EventsManager>.Instance.CheckIsEventActive("MONTHLY_GENE", true) && MonoSingleton<TutorialManager>.Instance.HasFirstMonthlyEventAvailable && MonoSingleton<MonthlySkillManager>.Instance.SkillPoints < 1) {

            MonoSingleton<MonthlySkillManager>.Instance.AddSkillPoints(1);

            AnalyticsManager.SendDesignEvent($"Events:{MonoSingleton<MonthlySkillManager>.Instance.CurrentUniqueEventCode}:Collected:{MonoSingleton<MonthlySkillManager>.Instance.MonthlyCollectedSkillPoints.ToString("D3")}", 1f);

            return true;
        }

        return false;
    }

    private void CheckEventHandler() {
        var e = MonoSingleton<EventsManager>.Instance.GetEventByEventCode("MONTHLY");
        // The reset runs only when the monthly event id differs from the saved one, and when
        // nothing was saved yet. A missing event changes nothing.
        if (e != null && e.id != savedEventId) {
            ResetOnMonthly();
            savedEventId = e.id;
        }
    }

    private void Start() {
        MonoSingleton<GameManager>.Instance.OnGamePaused += GameManagerGamePausedHandler;
        MonoSingleton<GameManager>.Instance.OnGameResumed += GameManagerGameResumedHandler;

        // The manager listens to its own burst events to switch auto-spawn off and on.
        MonoSingleton<EventBugManager>.Instance.OnPremiumSpawnBegin += OnBurstSpawnBeginHandler;
        MonoSingleton<EventBugManager>.Instance.OnPremiumSpawnEnded += OnBurstSpawnEndHandler;
    }

    private void GameManagerGameResumedHandler() {
        isPaused = false;
    }

    private void GameManagerGamePausedHandler() {
        isPaused = true;
    }

    private void OnBurstSpawnBeginHandler() {
        IsAutoSpawnEnabled = false;
    }

    private void OnBurstSpawnEndHandler() {
        IsAutoSpawnEnabled = true;
    }

    public void StartGame() {
        StartSpawnBugTimer();
    }

    public void AddAccumalatedBugsSpawn(int i) {
        accumulatedBugsSpawned += i;
    }

    private void ResetOnMonthly() {
        accumulatedBugsSpawned = 0;
        lastBugDate = DateTime.UtcNow;
    }

    public void StartSpawnBugTimer() {
        StartCoroutine(SpawnBugIntervalCoroutine());
    }

    private IEnumerator SpawnBugIntervalCoroutine() {
        while (enabled) {
            // The random interval is divided by the reduction factor. Example: a roll of 60 with
            // BugIntervalReduce 50 gives 60 / 1.5 = 40 s.
            var interval = UnityEngine.Random.Range(settings.minInterval, settings.maxInterval) / (1.0f + MonoSingleton<GlobalStatSystem>.Instance.BugIntervalReduce / 100f);

            var timeElapsed = 0.0f;
            while (timeElapsed < interval) {

                // The timer counts only unpaused frames with auto-spawn on, so it freezes during a
                // burst.
                if (!isPaused && IsAutoSpawnEnabled) {
                    timeElapsed += Time.deltaTime;
                }

                yield return null;
            }

            // These conditions are checked only after the interval ends. If they fail, a new
            // interval starts without a spawn.
            if (MonoSingleton<EventsManager>.Instance.CheckIsEventActive("MONTHLY_GENE", false) && PlayerSystem.Instance.PrestigeCount > 0 && (int)PlayerSystem.Instance.Progress > FormulaSettings.Instance.gameVars.monthlyEventUnlockProgressRequirement && MonoSingleton<TutorialManager>.Instance.HasFirstMonthlyEventAvailable) {
                SpawnBug();
            }
        }
    }

    public EventBug SpawnBug() {
        // The spawn count is read before this bug is added, so a special bug comes when 5, 10, 15…
        // bugs have already spawned (the 6th, 11th, 16th). Burst and typed spawns also raise the
        // count, so they shift this rotation.
        var t = (accumulatedBugsSpawned != 0 && accumulatedBugsSpawned % SPECIALBUGROTATIONCOUNT == 0) ? EventBug.Types.SPECIAL : EventBug.Types.NORMAL;

        var bug = SpawnBugInternal(BugCounter(), t);

        return bug;
    }

    public EventBug SpawnBug(EventBug.Types types) {
        var bug = SpawnBugInternal(BugCounter(), types);

        return bug;
    }

    private void SpawnBugPremium() {
        SpawnBugInternal(BugCounter(), EventBug.Types.NORMAL);
    }

    public void BurstSpawnBug() {
        if (IsPremiumSpawning) {
            return;
        }

        StartCoroutine(BurstSpawnBugRoutine());
    }

    private bool CheckIfReadyToBurstSpawn() {
        if (MonoSingleton<PopUpManager>.Instance.PeekStack() == null) {
            return true;
        }

        return false;
    }

    private IEnumerator BurstSpawnBugRoutine() {
        // Both flags are set before waiting for pop-ups to close. This stops auto-spawn at once
        // and makes a second BurstSpawnBug call return early.
        IsPremiumSpawning = true;
        IsAutoSpawnEnabled = false;

        yield return new WaitUntil(() => { return CheckIfReadyToBurstSpawn(); });

        OnPremiumSpawnBegin?.Invoke();

        bool premiumSpawn = true;
        int spawnHowMany = 50;
        float duration = 10f;

        int count = 0;
        // 10 s / 50 bugs = one bug every 0.2 s.
        float spawnRate = duration / spawnHowMany;

        while (premiumSpawn) {
            SpawnBugPremium();

            yield return new WaitForSeconds(spawnRate);
            count++;

            if (count >= spawnHowMany) {
                premiumSpawn = false;
            }
        }

        float delay = LIGHTNING_BUG_WAIT_DURATION;

        // Waits 6 s after the last bug before ending the burst and turning auto-spawn back on.
        yield return new WaitForSeconds(1.0f + delay);

        OnPremiumSpawnEnded?.Invoke();

        IsPremiumSpawning = false;
        IsAutoSpawnEnabled = true;

        yield return 0;
    }

    private IEnumerator WaitForSeconds(int seconds, Action callback) {
        yield return new WaitForSeconds(seconds);
        callback?.Invoke();
    }

    /// <summary>
    /// Returns 0 through 100, then wraps to 0. That keeps the z-depth in SpawnBugInternal between
    /// -1.0 and 0.0, with later bugs at higher z.
    /// </summary>
    private int BugCounter() {
        if (bugCounter > MAX_BUGS) {
            bugCounter = 0;
        }
        return bugCounter++;
    }

    private EventBug SpawnBugInternal(int count, EventBug.Types types, float lifeTime = 0.0f) {

        // Any type other than SPECIAL or ADS takes a bug from the normal pool.
        var bugObject = (types == EventBug.Types.NORMAL) ? BugPool.RequestObject() :
            (types == EventBug.Types.SPECIAL) ? SpecialBugPool.RequestObject() :
            (types == EventBug.Types.ADS) ? AdBugPool.RequestObject() :
            BugPool.RequestObject();

        var bug = bugObject.GetComponent<EventBug>();

        if (types == EventBug.Types.NORMAL) {
            bug.OnTap += LightningBugTapHandler;
        } else if (types == EventBug.Types.SPECIAL) {
            bug.OnTap += LightningBugTapHandler;
        } else if (types == EventBug.Types.ADS) {
            bug.OnTap += LightningBugTapHandler;
        }

        bug.gameObject.SetActive(true);

        var z = -1.0f + (count * 0.01f);

        var target = new Vector3(
            UnityEngine.Random.Range(-LIGHTNING_BUG_X, LIGHTNING_BUG_X),
            UnityEngine.Random.Range(-LIGHTNING_BUG_Y, LIGHTNING_BUG_Y) - OFFSET_Y,
            z);

        // The bug enters from the corner opposite the target's x side. Target y always lies
        // between -1360 and -560, so the corner y is always -1000. A target x of exactly 0 gives a
        // corner x of +400.
        var outCorner = new Vector3(
            LIGHTNING_BUG_CORNER_X * Mathf.Sign(-target.x),
            LIGHTNING_BUG_CORNER_Y * Mathf.Sign(-target.y),
            z);

        // The exit point lies on the line from outCorner along target - outCorner, at y =
        // -outCorner.y (1000).
        var outPosition = MathUtils.CalculateLinearPositionAtY(outCorner, target - outCorner, -outCorner.y);

        // Travel time is distance / 6000. Example: corner (-400, -1000) to target (300, -800) is
        // about 728 units, so about 0.12 s.
        var duration = (target - outCorner).magnitude / LIGHTNING_BUG_SPEED;
        var outDuration = (outPosition - target).magnitude / LIGHTNING_BUG_SPEED;

        // Atan2 gets x first, so the angle is measured from +Y toward +X. AngleAxis turns
        // counterclockwise, which is why the angle is negated.
        var rotation = Mathf.Atan2(target.x - outCorner.x, target.y - outCorner.y) * Mathf.Rad2Deg;
        bug.GetTransform().rotation = Quaternion.AngleAxis(-rotation, Vector3.forward);
        bug.GetTransform().localPosition = outCorner;

        bug.gameObject.SetActiveWithCheck(true);

        var sequence = DOTween.Sequence()
            .AppendCallback(() => { MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.LIGHTNING_BUG_IN); })
            .Append(bug.GetTransform().DOLocalMove(target, duration).SetEase(Ease.OutSine))
            .AppendCallback(() => {
                bug.SetActive(true);
                bug.StartHover();
                bug.SetOutCorner(outPosition);
                bug.DoWaitSequence();
            }).SetId<Sequence>(bug);

        MonoSingleton<EventBugManager>.Instance.AddAccumalatedBugsSpawn(1);

        OnBugSpawned?.Invoke();

        return bug;
    }

    public void ShowChainLightning(Vector3 from, Vector3 target, float duration) {

        var pooledObj = LightningPool.RequestObject();
        LightningController lightningController = pooledObj.GetComponent<LightningController>();
        lightningController.gameObject.SetActive(true);

        lightningController.SetIsSpotVisible(true, true);
        lightningController.SetIsGlowVisible(false);
        lightningController.SetStartPosition(from);
        lightningController.SetTarget(target);
        lightningController.ShowLightning(duration);

        StartCoroutine(HideChainLightning(false, lightningController, duration));
    }

    private IEnumerator HideChainLightning(bool isGolden, LightningController lightning, float delay) {
        yield return new WaitForSeconds(delay);
        lightning.HideLightning();
        LightningPool.ReturnObject(lightning.gameObject);
    }

    public void PickUpBug(EventBug bug) {
        OnBugActivated?.Invoke(bug);
        OnAnyBugActivated?.Invoke();

        var result = MonoSingleton<MonthlyLevelManager>.Instance.AddExp(MonoSingleton<EventBugManager>.Instance.ExpPerBug);

        if (bug.myType != EventBug.Types.ADS) {
            // This shifts the bug's position by the offset between the two cameras so the effect
            // starts at the matching spot in UI space. ADS pickups play no effect.
            var delta = MonoSingleton<UIManager>.Instance.uiCamera.transform.position - MonoSingleton<GameManager>.Instance.gameCamera.transform.position;
            PlayExpEffect(bug.transform.position + delta, MonoSingleton<EventBugManager>.Instance.ExpPerBug);
        }
    }

    public void PlayExpEffect(Vector3 fromPos, int amount = 1) {
        // A single effect instance is requested once and reused by later calls.
        if (particleExplosionEffect == null) {
            particleExplosionEffect = MonoSingleton<ObjectPoolManager>.Instance.RequestObject("JadeExplosionEffect").GetComponent<ParticleExplosionEffect>();
        }
        particleExplosionEffect.ParticlePool = MonoSingleton<ObjectPoolManager>.Instance.GetPool("JadeFragmentParticle");
        particleExplosionEffect.particleDestination = MonoSingleton<UIManager>.Instance.ancientScarabButton.transform;
        particleExplosionEffect.explosionForce = 500;
        particleExplosionEffect.particleAmount = amount;
        particleExplosionEffect.transform.position = fromPos;
        particleExplosionEffect.PlayEffect(() => {
            // The flag blocks overlapping punches. Its 0.2 s reset matches the punch length and
            // ignores time scale.
            if (!isPunchingScarabButton) {
                MonoSingleton<UIManager>.Instance.ancientScarabButton.transform.DOPunchScale(new Vector2(0.1f, 0.1f), 0.2f, 10, 1f);
                isPunchingScarabButton = true;
                DOVirtual.DelayedCall(0.2f, () => {
                    isPunchingScarabButton = false;
                }, true);
            }

            MonoSingleton<UIManager>.Instance.ancientScarabButton.UpdateAlertText();
        }, null);
    }

    public void KillBug(EventBug bug) {
        bug.gameObject.SetActiveWithCheck(false);
    }

    bool isPunchingScarabButton = false;

    private void LightningBugTapHandler(EventBug lightningBug, bool unsubscribe = false) {
        // With unsubscribe set, the bug is detached and hidden, and the strike below still
        // happens.
        if (unsubscribe) {
            lightningBug.OnTap -= LightningBugTapHandler;
            lightningBug.gameObject.SetActiveWithCheck(false);
        }

        var monster = MonsterSystem.Instance.ActiveMonster;

        var damagePosition = Vector3.zero;

        // The monster is struck only when it is alive and the mode is not Special_Charge.
        // Otherwise the lightning goes to a fixed point above the camera.
        if (monster != null && monster.CurrentState == Monster.State.Alive && MonoSingleton<GameManager>.Instance.CurrentGameMode != GameManager.GameMode.Special_Charge) {
            damagePosition = monster.GetBodyPosition();
            // The integer Range excludes its maximum, so x shifts by -150..149 and y by
            // -150..-101.
            damagePosition = new Vector3(
                damagePosition.x + UnityEngine.Random.Range(-150, 150),
                damagePosition.y + UnityEngine.Random.Range(-150, -100),
                damagePosition.z);
            ShowChainLightning(lightningBug.GetLightningPointPos(), damagePosition, 0.15f);
            MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.LIGHTNING_BUG_HIT);

            var hitTimes = 5;

            var rewardMultiplier = lightningBug.myType == EventBug.Types.ADS ? 5 : 1;

            // Example: average damage 100 × 5 hits × 5 (ADS) × 1.2 (20% increase) = 3000.
            var damage = PlayerCreatureSystem.Instance.AverageDamage * hitTimes * rewardMultiplier * (1 + MonoSingleton<GlobalStatSystem>.Instance.SpecialCreatureSkillTreeDamageIncrease / 100f);

            var isCritical = RandomEx.Chance(PlayerCreatureSystem.Instance.AverageCriticalChance, 100);
            if (isCritical) {
                // AverageCriticalDamage is a percent with a floor of ×1. For example, 250 gives
                // ×2.5, and values below 100 give ×1.
                damage *= BigNumber.Max(PlayerCreatureSystem.Instance.AverageCriticalDamage / 100f, BigNumber.ONE);

                MonoSingleton<GameManager>.Instance.ShakeCamera(0.20f, 15, 20, 40, 0);

                MonoSingleton<StatisticsManager>.Instance.UpdateStatistic(StatisticsManager.AllTimeStatisticsType.AccumulatedCriticals);
            }

            var actualDamage = monster.ReceiveDamage(damage);

            // Damage numbers appear only for positive damage.
            if (actualDamage > BigNumber.ZERO) {
                MonoSingleton<UIManager>.Instance.DisplayDamageNumber(actualDamage, damagePosition, isCritical);
            }

        } else {
            damagePosition = new Vector3(0, 1450f + MonoSingleton<GameManager>.Instance.gameCamera.transform.position.y + UnityEngine.Random.Range(-150, -100), 0);
            ShowChainLightning(lightningBug.GetLightningPointPos(), damagePosition, 0.15f);
            MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.LIGHTNING_BUG_HIT);
        }
    }

    public string GetFairyBonusAdTitle(Fairy.Bonus bonus) {
        return settings.GetBonusData(bonus).AdTitle;
    }

    public string GetSaveGameData() {
        return JsonConvert.SerializeObject(new BugManagerSaveData() { EventId = savedEventId, Bug = lastBugDate, BugsActivated = accumulatedBugsSpawned });
    }

    public void LoadSaveGameData(int versionNumber, string dataString) {
        var data = JsonConvert.DeserializeObject<BugManagerSaveData>(dataString);
        // Data saved at version 43 or lower is ignored, and the current values stay.
        if (versionNumber > 43 && data != null) {
            savedEventId = data.EventId;
            lastBugDate = data.Bug;
            accumulatedBugsSpawned = data.BugsActivated;
        }
    }
}
