using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class DailyDungeonGameManager : MonoSingleton<DailyDungeonGameManager>
{
    private const float BATTLE_DURATION = 30f;

    private const float LIGHTNING_BUG_X = 400f;
    private const float LIGHTNING_BUG_Y = 700f;
    private const float LIGHTNING_BUG_SPEED = 6000f;

    private const float LIGHTNING_BUG_CORNER_X = 800f;
    private const float LIGHTNING_BUG_CORNER_Y = 1300f;

    private const float LIGHTNING_BUG_WAIT_DURATION = 1.5f;
    private const float LIGHTNING_BUG_SPAWN_MIN_INTERVAL = 0.2f;
    private const float LIGHTNING_BUG_SPAWN_MAX_INTERVAL = 0.4f;

    private const int GOLDEN_LIGHTNING_BUG_COUNT = 5;
    private const float GOLDEN_LIGHTNING_BUG_SPAWN_MIN_INTERVAL = 1f;
    private const float GOLDEN_LIGHTNING_BUG_SPAWN_DELAY_MARGIN = 2f;

    [Header("Cameras")]
    public Camera[] normalModeCameras;
    public Camera[] coopModeCameras;
    public Camera transitionCamera;
    public Transform coopContainerTransform;

    [Header("Monster")]
    public Vector3 monsterSpawnPosition;
    public float monsterHeight = 0f;
    public GameObject monsterDeathExplosionEffect;

    [Header("UI - HUD")]
    public tk2dTextMesh monsterLevelText;
    public tk2dUIProgressBar monsterHealthBar;
    public tk2dTextMesh monsterHealthText;
    public SectionedProgressBar monsterCooldownBar;
    public tk2dTextMesh monsterTimerText;

    public VoltronProgressBar voltronProgressBar;

    [Header("UI")]
    public GameObject coopUiContainer;
    public GameObject voltronBarObject;

    [Header("Others")]
    public ParticleSystem tapEffectParticleSystem;

    public GameState CurrentGameState { get; private set; }

    private Monster activeMonster;

    private Coroutine lightningBugCoroutine;
    private Coroutine goldenLightningBugCoroutine;

    private int lightningBugsTapCount = 0;
    private int goldenLightningBugsTapCount = 0;

    private ObjectPool LightningBugPool
    {
        get
        {
            // The pool is looked up on first use and then cached.
            if (this.lightningBugPool == null)
            {
                this.lightningBugPool = ObjectPoolManager.Instance.GetPool("LightningBug");
            }

            return this.lightningBugPool;
        }
    }
    private ObjectPool GoldenLightningBugPool
    {
        get
        {
            if (this.goldenLightningBugPool == null)
            {
                this.goldenLightningBugPool = ObjectPoolManager.Instance.GetPool("GoldenLightningBug");
            }

            return this.goldenLightningBugPool;
        }
    }
    private ObjectPool LightningPool
    {
        get
        {
            if (this.lightningPool == null)
            {
                this.lightningPool = ObjectPoolManager.Instance.GetPool("LightningController");
            }

            return this.lightningPool;
        }
    }
    private ObjectPool GoldenLightningPool
    {
        get
        {
            if (this.goldenLightningPool == null)
            {
                this.goldenLightningPool = ObjectPoolManager.Instance.GetPool("GoldenLightningController");
            }

            return this.goldenLightningPool;
        }
    }

    private ObjectPool lightningBugPool;
    private ObjectPool goldenLightningBugPool;
    private ObjectPool lightningPool;
    private ObjectPool goldenLightningPool;

    protected override void init()
    {
        base.init();

        this.CurrentGameState = GameState.PreGame;
    }

    private void Start()
    {
        // The scene starts in normal mode, with the dungeon UI and cameras off.
        this.coopUiContainer.SetActive(false);

        for (int i = 0; i < this.coopModeCameras.Length; i++)
        {
            this.coopModeCameras[i].gameObject.SetActive(false);
        }
    }

    // Lightning Bug
    private void LightningBugTapHandler(LightningBug lightningBug)
    {
        // Unsubscribe first, because pooled bugs are reused and must never carry two handlers.
        lightningBug.OnTap -= LightningBugTapHandler;
        lightningBug.gameObject.SetActiveWithCheck(false);
        lightningBug.DOKill();

        // Accepting TimeUp here lets the bug spawned by TriggerRevive restart the fight when
        // tapped.
        if (this.CurrentGameState == GameState.PreGame || this.CurrentGameState == GameState.TimeUp)
        {
            TriggerGameStart();
        }

        this.lightningBugsTapCount++;
        this.activeMonster.ReceiveDamage(1);

        Vector3 randomAttackPosition = this.activeMonster.GetRandomPointOnBody();

        ShowChainLightning(false, lightningBug.GetTransform().position, randomAttackPosition, 0.3f);
        MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.LIGHTNING_BUG_HIT);

        // A hit point right of x = 0 plays the left hit animation, and any other point plays the
        // right one.
        if (randomAttackPosition.x > 0)
        {
            this.activeMonster.animationController.PlayHitLeftAnimation();
        }
        else
        {
            this.activeMonster.animationController.PlayHitRightAnimation();
        }
    }
    private void GoldenLightningBugTapHandler(LightningBug lightningBug)
    {
        lightningBug.OnTap -= GoldenLightningBugTapHandler;
        lightningBug.gameObject.SetActiveWithCheck(false);
        lightningBug.DOKill();

        // Golden bugs spawn only while Started, so only PreGame needs to start the fight here.
        if (this.CurrentGameState == GameState.PreGame)
        {
            TriggerGameStart();
        }

        this.goldenLightningBugsTapCount++;
        // A golden bug deals 5 damage, against 1 for a normal bug.
        this.activeMonster.ReceiveDamage(5);

        var randomAttackPosition = this.activeMonster.GetRandomPointOnBody();

        ShowChainLightning(true, lightningBug.GetTransform().position, randomAttackPosition, 0.3f);
        MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.LIGHTNING_BUG_HIT);

        if (randomAttackPosition.x > 0)
        {
            this.activeMonster.animationController.PlayHitLeftAnimation();
        }
        else
        {
            this.activeMonster.animationController.PlayHitRightAnimation();
        }
    }

    // BATTLE MANAGEMENT
    public void EnterDailyDungeon()
    {
        StartCoroutine(EnterDailyDungeonCoroutine());
    }
    IEnumerator EnterDailyDungeonCoroutine()
    {
        bool isEffectComplete = false;
        transitionCamera.gameObject.SetActive(true);
        MonoSingleton<EffectsManager>.Instance.PlayEffect(EffectsManager.Effects.CoopSceneTransitionIn, null, null, null, null, false, () =>
        {
            isEffectComplete = true;
        });

        while (isEffectComplete == false)
        {
            yield return null;
        }

        // Cameras switch only after the transition-in effect has finished, while the effect hides
        // the swap.
        for (int i = 0; i < this.normalModeCameras.Length; i++)
        {
            this.normalModeCameras[i].gameObject.SetActive(false);
        }
        for (int i = 0; i < this.coopModeCameras.Length; i++)
        {
            this.coopModeCameras[i].gameObject.SetActive(true);
        }

        this.CurrentGameState = GameState.PreGame;

        // Actual coop process
        yield return StartCoroutine(MonoSingleton<GameManager>.Instance.LeaveNormalGame());

        this.monsterLevelText.gameObject.SetActive(false);

        this.coopUiContainer.SetActiveWithCheck(true);
        this.voltronBarObject.SetActiveWithCheck(false);

        // An empty array gives a single section of [1].
        this.SetMonsterTimerBar(new float[0], BATTLE_DURATION);
        // The bar shows 0 HP until the boss exists.
        this.UpdateMonsterHealthUI(null);
        this.UpdateMonsterTimerBar(1f);
        this.UpdateMonsterTimerText(BATTLE_DURATION);

        isEffectComplete = false;
        MonoSingleton<EffectsManager>.Instance.PlayEffect(EffectsManager.Effects.CoopSceneTransitionOut, null, null, null, null, false, () =>
        {
            isEffectComplete = true;
        });

        while (isEffectComplete == false)
        {
            yield return null;
        }

        this.transitionCamera.gameObject.SetActive(false);

        // Spawn and move boss
        this.activeMonster = MonsterSystem.Instance.SpawnMonster(this.monsterSpawnPosition + new Vector3(0f, this.monsterHeight, 0f), Monster.Type.DailyBoss, MonoSingleton<DailyDungeonManager>.Instance.CurrentDay + 1, false);
        // This restores the health saved by earlier attempts today.
        this.activeMonster.SetCurrentHealth(MonoSingleton<DailyDungeonManager>.Instance.BossCurrentHealth);
        this.UpdateMonsterHealthUI(this.activeMonster);
        this.activeMonster.OnDied += MonsterDiedHandler;
        this.activeMonster.OnHealthChanged += MonsterHealthChanged;
        MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.MONSTER_BOSS_ENTER);

        // The boss spawns monsterHeight above monsterSpawnPosition and this relative move lowers
        // it by the same amount, so it lands exactly on the spawn position.
        yield return this.activeMonster.transform.DOMoveY(-this.monsterHeight, 1f).SetRelative().SetEase(Ease.InOutSine).OnComplete(() =>
        {
            this.activeMonster.CurrentMovementState = Monster.MovementState.Stationary;
        }).WaitForCompletion();

        // Lightning Bug
        LightningBug lightningBug = LightningBugPool.RequestObject().GetComponent<LightningBug>();
        lightningBug.OnTap += LightningBugTapHandler;

        var targetPosition = new Vector3(0, -500, -0.1f);
        var startCornerPosition = targetPosition - Vector3.up * 1500;
        var lightningBugInDuration = 0.25f;
        lightningBug.GetTransform().rotation = Quaternion.identity;
        lightningBug.GetTransform().localPosition = startCornerPosition;
        lightningBug.gameObject.SetActiveWithCheck(true);
        yield return DOTween.Sequence().AppendCallback(() =>
        {
            MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.LIGHTNING_BUG_IN);
        }).Append(lightningBug.GetTransform().DOLocalMove(targetPosition, lightningBugInDuration).SetEase(Ease.OutSine)).AppendCallback(() =>
        {
            lightningBug.SetActive(true);
        }).WaitForCompletion();

        // Tutorial
        if (!MonoSingleton<TutorialManager>.Instance.HasFirstDailyDungeon)
        {
            this.tapEffectParticleSystem.transform.localPosition = targetPosition;
            this.tapEffectParticleSystem.Play();

            // The callback is declared as null first so the lambda can refer to itself and
            // unsubscribe after the first tap.
            Action<LightningBug> stopParticleCallback = null;
            stopParticleCallback = (obj) =>
            {
                lightningBug.OnTap -= stopParticleCallback;
                this.tapEffectParticleSystem.Stop();
            };

            lightningBug.OnTap += stopParticleCallback;
        }

        // Input is enabled only after the boss and the first bug are in place.
        MonoSingleton<CoopInputManager>.Instance.IsEnabled = true;
    }
    public void LeaveDailyDungeon()
    {
        StartCoroutine(LeaveDailyDungeonCoroutine());
    }
    IEnumerator LeaveDailyDungeonCoroutine()
    {
        // Ended is set first so that death or time-up events arriving during the exit are ignored.
        this.CurrentGameState = GameState.Ended;

        bool isEffectComplete = false;
        this.transitionCamera.gameObject.SetActive(true);
        MonoSingleton<EffectsManager>.Instance.PlayEffect(EffectsManager.Effects.CoopSceneTransitionIn, null, null, null, null, false, () =>
        {
            isEffectComplete = true;
        });

        while (isEffectComplete == false)
        {
            yield return null;
        }

        for (int i = 0; i < this.normalModeCameras.Length; i++)
        {
            this.normalModeCameras[i].gameObject.SetActive(true);
        }
        for (int i = 0; i < this.coopModeCameras.Length; i++)
        {
            this.coopModeCameras[i].gameObject.SetActive(false);
        }

        // Handlers are removed before the reference is dropped, so a deactivated monster cannot
        // call back into this manager.
        this.activeMonster.OnDied -= MonsterDiedHandler;
        this.activeMonster.OnHealthChanged -= MonsterHealthChanged;
        this.activeMonster.gameObject.SetActive(false);
        this.activeMonster = null;

        this.coopUiContainer.SetActiveWithCheck(false);
        MonoSingleton<CoopInputManager>.Instance.IsEnabled = false;

        this.monsterLevelText.gameObject.SetActive(true);

        // Actual return process
        yield return StartCoroutine(MonoSingleton<GameManager>.Instance.ReturnToNormalGame());

        // The popup is opened before the transition-out so it is already visible when the screen
        // clears.
        if (MonoSingleton<DailyDungeonManager>.Instance.UncollectedReward != null)
        {
            MonoSingleton<PopUpManager>.Instance.ShowPopUp(PopUpManager.PopUpType.DAILY_DUNGEON_REWARD, true);
        }
        else
        {
            MonoSingleton<PopUpManager>.Instance.ShowPopUp(PopUpManager.PopUpType.DAILY_DUNGEON, true);
        }

        isEffectComplete = false;
        MonoSingleton<EffectsManager>.Instance.PlayEffect(EffectsManager.Effects.CoopSceneTransitionOut, null, null, null, null, false, () =>
        {
            isEffectComplete = true;
        });

        while (isEffectComplete == false)
        {
            yield return null;
        }

        this.transitionCamera.gameObject.SetActive(false);
    }
    IEnumerator StartBossTimerCountdown(float seconds)
    {
        var elapsedTime = 0f;
        while (elapsedTime < seconds)
        {
            // The timer ticks after the frame has finished and adds that frame's deltaTime.
            yield return new WaitForEndOfFrame();

            // Time does not run while the monster is paused.
            if (this.activeMonster.IsPaused == false)
            {
                elapsedTime += Time.deltaTime;

                // The last step can push elapsed past seconds. UpdateMonsterTimerBar clamps the
                // ratio for this.
                UpdateMonsterTimerBar(elapsedTime / seconds);
                UpdateMonsterTimerText(seconds - elapsedTime);
            }
        }

        TriggerTimeUp();
    }

    // Monster Health (Dead)
    private void MonsterDiedHandler(Monster monster)
    {
        // Death only counts during Started. After time up, or once LeaveDailyDungeonCoroutine sets
        // Ended, it is ignored.
        if (this.CurrentGameState != GameState.Started || this.activeMonster == null)
        {
            return;
        }

        // Ended also ends both spawn loops at their next state check.
        this.CurrentGameState = GameState.Ended;

        if (this.lightningBugCoroutine != null)
        {
            StopCoroutine(this.lightningBugCoroutine);
        }

        if (this.goldenLightningBugCoroutine != null)
        {
            StopCoroutine(this.goldenLightningBugCoroutine);
        }

        DoMonsterExplosion(this.activeMonster, null);
        MonoSingleton<CoopInputManager>.Instance.IsEnabled = false;

        MonoSingleton<StatisticsManager>.Instance.UpdateStatistic(StatisticsManager.AllTimeStatisticsType.AccumulatedBossKills, 1);

        // Zero remaining health is recorded, while a time up records what is left. Together with
        // SetCurrentHealth on entry, this carries damage across attempts.
        MonoSingleton<DailyDungeonManager>.Instance.RecordFight(0);
        MonoSingleton<DailyDungeonManager>.Instance.Complete();
        MonoSingleton<GameManager>.Instance.SaveGame(true);

        var winPopUp = MonoSingleton<PopUpManager>.Instance.GetPopUp(PopUpManager.PopUpType.DAILY_DUNGEON_WIN) as DailyDungeonBattleWinPopUp;
        winPopUp.Setup(this.lightningBugsTapCount, this.goldenLightningBugsTapCount);

        // Invoke finds the method by its string name, so renaming ShowWinPopup silently breaks it.
        // The 1 s delay lets the explosion play first.
        Invoke("ShowWinPopup", 1f);
    }
    private void MonsterHealthChanged(Monster monster)
    {
        this.UpdateMonsterHealthUI(monster);
    }

    public void TriggerGameStart()
    {
        if ((this.CurrentGameState != GameState.PreGame && this.CurrentGameState != GameState.TimeUp) || this.activeMonster == null)
        {
            return;
        }

        // Counts reset on every start, including a restart from TimeUp, so the popups show only
        // the latest run.
        this.lightningBugsTapCount = 0;
        this.goldenLightningBugsTapCount = 0;

        this.CurrentGameState = GameState.Started;
        this.activeMonster.Activate();

        // This runs on the monster, not on this manager, so deactivating the monster in
        // LeaveDailyDungeonCoroutine also halts the countdown.
        this.activeMonster.StartCoroutine(StartBossTimerCountdown(BATTLE_DURATION));

        var goldenLightningBugSpawnTimes = GetRandomSpawnTimes(GOLDEN_LIGHTNING_BUG_COUNT, GOLDEN_LIGHTNING_BUG_SPAWN_DELAY_MARGIN, BATTLE_DURATION, GOLDEN_LIGHTNING_BUG_SPAWN_MIN_INTERVAL);

        this.lightningBugCoroutine = StartCoroutine(SpawnLightningBugCoroutine());
        this.goldenLightningBugCoroutine = StartCoroutine(SpawnGoldenLightningBugCoroutine(goldenLightningBugSpawnTimes));
    }
    public void TriggerTimeUp()
    {
        if (this.CurrentGameState != GameState.Started || this.activeMonster == null)
        {
            return;
        }

        this.CurrentGameState = GameState.TimeUp;
        // Bugs still on screen can be tapped after time up without killing the boss.
        this.activeMonster.SetInvulnerable();
        MonoSingleton<CoopInputManager>.Instance.IsEnabled = false;

        // The remaining health is saved before the popup, so quitting from the popup keeps
        // progress.
        MonoSingleton<DailyDungeonManager>.Instance.RecordFight(this.activeMonster.CurrentHealth);
        MonoSingleton<GameManager>.Instance.SaveGame(true);

        var losePopUp = MonoSingleton<PopUpManager>.Instance.GetPopUp(PopUpManager.PopUpType.DAILY_DUNGEON_FAIL) as DailyDungeonBattleFailPopUp;
        losePopUp.Setup(this.activeMonster.CurrentHealth, this.lightningBugsTapCount, this.goldenLightningBugsTapCount);
        // Invoke finds the method by its string name, so renaming ShowLosePopup silently breaks
        // it.
        Invoke("ShowLosePopup", 1f);

        if (this.lightningBugCoroutine != null)
        {
            StopCoroutine(this.lightningBugCoroutine);
        }

        if (this.goldenLightningBugCoroutine != null)
        {
            StopCoroutine(this.goldenLightningBugCoroutine);
        }
    }
    public void TriggerRevive()
    {
        // A revive is only allowed from TimeUp. It only places a bug, and the fight restarts when
        // that bug is tapped.
        if (this.CurrentGameState != GameState.TimeUp || this.activeMonster == null)
        {
            return;
        }

        LightningBug lightningBug = LightningBugPool.RequestObject().GetComponent<LightningBug>();
        lightningBug.OnTap += LightningBugTapHandler;

        var targetPosition = new Vector3(0, -500, -0.1f);
        var startCornerPosition = targetPosition - Vector3.up * 1500;
        var lightningBugInDuration = 0.25f;
        lightningBug.GetTransform().rotation = Quaternion.identity;
        lightningBug.GetTransform().localPosition = startCornerPosition;
        lightningBug.gameObject.SetActiveWithCheck(true);
        DOTween.Sequence().AppendCallback(() =>
        {
            MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.LIGHTNING_BUG_IN);
        }).Append(lightningBug.GetTransform().DOLocalMove(targetPosition, lightningBugInDuration).SetEase(Ease.OutSine)).AppendCallback(() =>
        {
            lightningBug.SetActive(true);
        });

        MonoSingleton<CoopInputManager>.Instance.IsEnabled = true;
    }

    // Lighting Bug Spawner
    float[] GetRandomSpawnTimes(int spawnCount, float delayMargin, float totalTime, float minInterval)
    {
        var times = new float[spawnCount];
        var isColliding = false;
        var no = 0f;

        // The draw window runs from delayMargin to totalTime - delayMargin - minInterval. With 5
        // bugs, margin 2, 30 s and interval 1, every time falls in [2, 27).
        totalTime -= delayMargin;

        // Any pair closer than minInterval throws away the whole set and redraws it. The loop only
        // ends once such a set exists, so the window must leave room for spawnCount gaps of
        // minInterval.
        do
        {
            isColliding = false;

            for (int i = 0; i < times.Length; i++)
            {
                times[i] = UnityEngine.Random.Range(delayMargin, totalTime - minInterval);

                for (int j = 0; j < i; j++)
                {
                    no = times[i] - times[j];

                    if (no <= minInterval && no >= -minInterval)
                    {
                        isColliding = true;
                    }
                }
            }

        } while (isColliding);

        // The golden spawner reads the times in order, so they must be ascending.
        Array.Sort(times);

        return times;
    }
    IEnumerator SpawnLightningBugCoroutine()
    {
        var count = 0;
        var t = 0f;
        var nextSpawnTime = 0f;

        while (this.CurrentGameState == GameState.Started)
        {
            while (t < nextSpawnTime)
            {
                t += Time.deltaTime;

                yield return null;
            }

            // If one frame covers several intervals, this spawns every bug that is due. The first
            // bug comes at t = 0, then one every 0.2 to 0.4 s.
            while (t >= nextSpawnTime)
            {
                SpawnLightningBug(count);

                count++;
                nextSpawnTime += UnityEngine.Random.Range(LIGHTNING_BUG_SPAWN_MIN_INTERVAL, LIGHTNING_BUG_SPAWN_MAX_INTERVAL);
            }
        }
    }
    void SpawnLightningBug(int count, bool isGolden = false)
    {
        LightningBug lightningBug;

        if (isGolden)
        {
            lightningBug = GoldenLightningBugPool.RequestObject().GetComponent<LightningBug>();
            lightningBug.OnTap += GoldenLightningBugTapHandler;
        }
        else
        {
            lightningBug = LightningBugPool.RequestObject().GetComponent<LightningBug>();
            lightningBug.OnTap += LightningBugTapHandler;
        }

        var zPos = 0f;

        if (isGolden)
        {
            // Each bug gets its own depth, with normal bugs at -100 and golden bugs at -200 plus
            // count * 0.01, so overlapping bugs never share a z. Bug 50 sits at -99.5, and the
            // bands stay apart for 10,000 spawns.
            zPos = -200f + count * 0.01f;
        }
        else
        {
            zPos = -100f + count * 0.01f;
        }

        var targetPos = new Vector3(UnityEngine.Random.Range(-LIGHTNING_BUG_X, LIGHTNING_BUG_X), UnityEngine.Random.Range(-LIGHTNING_BUG_Y, LIGHTNING_BUG_Y), zPos);
        // The bug enters from the corner diagonally opposite its target. A target of (200, 300)
        // starts at (-800, -1300).
        var startCornerPos = new Vector3(LIGHTNING_BUG_CORNER_X * Mathf.Sign(-targetPos.x), LIGHTNING_BUG_CORNER_Y * Mathf.Sign(-targetPos.y), zPos);
        // The exit is on the entry line at y = -start.y, so the bug keeps flying straight through
        // and out the far edge.
        var leaveTargetPos = MathUtils.CalculateLinearPositionAtY(startCornerPos, targetPos - startCornerPos, -startCornerPos.y);

        // The duration is distance over speed. (-800, -1300) to (200, 300) is about 1887 units,
        // which takes about 0.31 s.
        var lightningBugInDuration = (targetPos - startCornerPos).magnitude / LIGHTNING_BUG_SPEED;
        var lightningBugOutDuration = (leaveTargetPos - targetPos).magnitude / LIGHTNING_BUG_SPEED;
        // Atan2(x, y) measures from +Y. The sign is negated because AngleAxis turns
        // counter-clockwise, so a direction of (1000, 1600) turns the bug 32 degrees clockwise.
        var lightningBugAngle = Mathf.Atan2((targetPos - startCornerPos).x, (targetPos - startCornerPos).y) * Mathf.Rad2Deg;

        lightningBug.GetTransform().rotation = Quaternion.AngleAxis(-lightningBugAngle, Vector3.forward);
        lightningBug.GetTransform().localPosition = startCornerPos;
        lightningBug.gameObject.SetActiveWithCheck(true);
        var seq = DOTween.Sequence().AppendCallback(() =>
        {
            MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.LIGHTNING_BUG_IN);
        }).Append(lightningBug.GetTransform().DOLocalMove(targetPos, lightningBugInDuration).SetEase(Ease.OutSine)).AppendCallback(() =>
        {
            lightningBug.SetActive(true);
        }).AppendInterval(LIGHTNING_BUG_WAIT_DURATION).AppendCallback(() =>
        {
            lightningBug.SetActive(false);

            // The gameObject is inactive only if the bug was tapped, so the leave sound plays only
            // for untapped bugs.
            if (lightningBug.gameObject.activeSelf)
            {
                MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.LIGHTNING_BUG_OUT);
            }
        }).Append(lightningBug.GetTransform().DOLocalMove(leaveTargetPos, lightningBugOutDuration).SetEase(Ease.InSine)).SetId(lightningBug);

        if (isGolden)
        {
            seq.OnComplete(() =>
            {
                lightningBug.OnTap -= GoldenLightningBugTapHandler;
                lightningBug.gameObject.SetActiveWithCheck(false);
            });
        }
        else
        {
            seq.OnComplete(() =>
            {
                lightningBug.OnTap -= LightningBugTapHandler;
                lightningBug.gameObject.SetActiveWithCheck(false);
            });
        }
    }
    IEnumerator SpawnGoldenLightningBugCoroutine(float[] spawnTimes)
    {
        var count = 0;
        var t = 0f;
        var nextSpawnTime = spawnTimes[count];

        while (this.CurrentGameState == GameState.Started)
        {
            while (t < nextSpawnTime)
            {
                t += Time.deltaTime;

                yield return null;
            }

            while (t >= nextSpawnTime)
            {
                SpawnLightningBug(count, true);

                count++;
                if (spawnTimes.HasIndex(count))
                {
                    nextSpawnTime = spawnTimes[count];
                }
                else
                {
                    // Infinity keeps the coroutine in the wait loop after the last golden bug. It
                    // ends only when TriggerTimeUp or MonsterDiedHandler stops it.
                    nextSpawnTime = Mathf.Infinity;
                }
            }
        }
    }

    // Lightning Controller
    void ShowChainLightning(bool isGolden, Vector3 from, Vector3 target, float duration)
    {
        LightningController lightning;

        if (isGolden)
        {
            lightning = GoldenLightningPool.RequestObject().GetComponent<LightningController>();
        }
        else
        {
            lightning = LightningPool.RequestObject().GetComponent<LightningController>();
        }

        lightning.gameObject.SetActive(true);
        lightning.SetIsSpotVisible(true, true);
        lightning.SetIsGlowVisible(false);
        lightning.SetStartPosition(from);
        lightning.SetTarget(target);
        lightning.ShowLightning();

        StartCoroutine(HideChainLightning(isGolden, lightning, duration));
    }
    IEnumerator HideChainLightning(bool isGolden, LightningController lightning, float delay)
    {
        yield return new WaitForSeconds(delay);

        lightning.HideLightning();

        // isGolden must match the pool the lightning came from, so each object goes back to its
        // own pool.
        if (isGolden)
        {
            this.GoldenLightningPool.ReturnObject(lightning.gameObject);
        }
        else
        {
            this.LightningPool.ReturnObject(lightning.gameObject);
        }
    }

    // Utils
    private void DoMonsterExplosion(Monster monster, TweenCallback onFinishedCallback)
    {
        var monsterPosition = monster.GetBodyPosition();

        // Any explosion sequence still running, which carries this id from the SetId below, is
        // finished before the effect object is reused.
        DOTween.Complete(this.monsterDeathExplosionEffect, true);

        var tweener = DOTween.Sequence();

        tweener.AppendCallback(() =>
        {
            MonoSingleton<EffectsManager>.Instance.PlayEffect(EffectsManager.Effects.Monster_Death_Explosion, monsterPosition);

            this.monsterDeathExplosionEffect.transform.position = monsterPosition;
            this.monsterDeathExplosionEffect.SetActive(true);
        });

        if (onFinishedCallback != null)
        {
            tweener.AppendInterval(0.5f);
            tweener.AppendCallback(() =>
            {
                onFinishedCallback();
            });
        }

        tweener.SetId(this.monsterDeathExplosionEffect);
        tweener.Play();
    }

    private void ShowWinPopup()
    {
        MonoSingleton<PopUpManager>.Instance.ShowPopUp(PopUpManager.PopUpType.DAILY_DUNGEON_WIN);
    }
    private void ShowLosePopup()
    {
        MonoSingleton<PopUpManager>.Instance.ShowPopUp(PopUpManager.PopUpType.DAILY_DUNGEON_FAIL);
    }



    // ---------- HUD ----------
    public void UpdateMonsterHealthUI(Monster monster)
    {
        if (monster != null)
        {
            this.monsterHealthBar.Value = monster.GetHealthRatio();
            this.monsterHealthText.SetText(string.Format(Language.Get("ui_textformat_hp"), monster.CurrentHealth.ToGameDisplayString()));
        }
        else
        {
            this.monsterHealthBar.Value = 0f;
            this.monsterHealthText.SetText(string.Format(Language.Get("ui_textformat_hp"), "0"));
        }
    }
    void SetMonsterTimerBar(float[] attackTimes, float totalTime)
    {
        var sections = new float[attackTimes.Length + 1];

        for (int i = 0; i < attackTimes.Length; i++)
        {
            // Elapsed attack times become remaining fractions in reverse order. {10, 20} over 30
            // gives [0.333, 0.667, 1].
            sections[attackTimes.Length - 1 - i] = 1f - attackTimes[i] / totalTime;
        }

        sections[sections.Length - 1] = 1f;

        this.monsterCooldownBar.SetSections(sections);
    }
    public void UpdateMonsterTimerBar(float ratio)
    {
        // The ratio is the elapsed fraction, and the bar shows the time left.
        this.monsterCooldownBar.Value = Mathf.Clamp01(1f - ratio);
    }
    public void UpdateMonsterTimerText(float seconds)
    {
        this.monsterTimerText.SetText(seconds.ToString("0.0"));
    }



    public enum GameState
    {
        PreGame = 0,
        Started = 1,
        TimeUp = 2,
        Ended = 4
    }
}
