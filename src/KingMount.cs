/**
 * The gun.
 */

using UnityEngine;
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Drives the beetle helper: the cooldown, the tap-to-fire laser attack, the body animations, and
/// moving between the game layer and the popup's UI layer.
/// </summary>
public class KingMount : MonoBehaviour {

    public enum LayerState
    {
        Game,
        UI
    }

    /// <summary>
    /// Resting local y at the front. The back position is backoutY lower: -1480 - 80 = -1560, the
    /// same value MoveToBack uses.
    /// </summary>
    const float YCONSTANT = -1480f;

    [Space(5)]
    [Header("Attributes")]
    [Space(1)]
    public float defaultCooldown = 3f;
    public float defaultDuration = 5f;
    public float defaultDamageMultiplier = 1.0f;
    [Range(0, 6)]
    public int defaultLaserCount = 6;

    [Header("Lasers")]
    [Space(5)]
    public tk2dBaseSprite[] lightningPoints;
    public ILaser[] lasers;
    public GameObject laserPrefab;
    public Transform laserContainer;
    public Transform[] laserSpawnPoints;

    [Space(5)]
    [Header("Config")]
    [Space(1)]
    public bool isDamagePerFrame = true;
    public float rateOfFire = 0.2f; // only applicable to per shot damage

    [Space(5)]
    [Header("Indicator")]
    [Space(5)]
    public CooldownProgressBar[] progressBars;

    [Header("BodyParts")]
    [Space(5)]
    public tk2dSpriteAnimator[] bodyAnimators;
    public Transform[] handsTransforms;
    public Transform[] legTransforms;

    public tk2dSprite[] normalSprites;
    public tk2dSprite[] glowSprites;
    public tk2dSprite specialGlowSprite;

    public tk2dSpriteAnimator[] wingAnimators;
    public tk2dSprite[] shellSprites;

    public Material beetleMaterial;

    [Space(5)]
    public KingMountKingCrab kingCrab;
    public Transform scaleParent;

    [Space(5)]
    [Header("Button")]
    [Space(1)]
    public KingMountActivateButton button;
    public Transform buttonPoint;
    public bool IsFrozen { get; private set; }

    private const float backoutY = 80f;

    private const float THIS_Y_POS = -1430;
    private const float POSITION_BOUND_TOP = 0;
    /// <summary>
    /// Bounds relative to the camera's world y: the beetle is in bounds from the camera y down to
    /// 520 below it.
    /// </summary>
    private const float POSITION_BOUND_BOTTOM = -520;
    private const float MOVE_SPEED = 800;
    private const float GLOW_DELAY = 0.0f;
    private const bool SHOW_DMG_TEXT = false;
    private const int MAX_LASER_NUMBER = 6;

    // misc

    private float previousAttackTime;
    private State currentState = State.Idle;
    private Transform thisTransform;
    private Transform cameraTransform;
    private tk2dSpriteAnimationClip moveSlowClip;
    private tk2dSpriteAnimationClip moveFastClip;
    private tk2dSpriteAnimationClip wingFlyingClip;
    private tk2dSpriteAnimationClip wingLandClip;
    public float CurrentCooldown { get { return currentCooldown; } }
    public float CurrentDuration { get { return currentDuration; } }
    public float CurrentDamageMultiplier { get { return currentDamageMultiplier; } }
    public float CurrentLaserCount { get { return currentLaserCount; } }
    public bool IsMovementRestricted { get; set; }
    /// <summary>
    /// True for the whole routine, including the wind-up and wind-down around the Attack state.
    /// </summary>
    public bool IsAttacking { get { if (currentState == State.Attack || isRunningAttackSequence) { return true; } else { return false; } } }
    private Vector3 initialPos;
    private bool isAnimatingLegs = false;
    private float currentCooldown;
    private float currentDuration;
    private float currentDamageMultiplier;
    private int currentLaserCount;
    private bool isInit;
    private float? lastHeight;
    public bool SkillButtonEnabled
    {
        get
        {
            return button.gameObject.activeSelf;
        }
        set
        {
            if (value != button.gameObject.activeSelf) {
                SetButtonActiveState(value);
            }
        }
    }

    /// <summary>
    /// _dissolveThreshold below 0 means it has not been read from the material yet. The setter
    /// writes to beetleMaterial, so every renderer sharing that material changes with it.
    /// </summary>
    private float DissolveThreshold
    {
        get
        {
            if (_dissolveThreshold < 0)
            {
                _dissolveThreshold = beetleMaterial.GetFloat("_Threshold");
            }
            return _dissolveThreshold;
        }
        set
        {
            _dissolveThreshold = value;
            beetleMaterial.SetFloat("_Threshold", value);
        }
    }
    private float _dissolveThreshold = -1;

    public LayerState CurrentLayerState { get; private set; }

    #region Original methods

    private bool ValidateLasers()
    {
        return defaultLaserCount <= lasers.Length;
    }

    public void Reset()
    {
        // Reset states
        isPaused = false;
        IsFrozen = false;
        currentState = State.Idle;
        CurrentLayerState = LayerState.UI;
        // Making activeDuration equal to currentDuration stops a later Resume from restarting an
        // attack.
        activeDuration = currentDuration;
        isAttackInterrupted = false;
    }

    public void InitOnLoad(float savedPreviousAttackTime)
    {
        // Compared against Time.time in Update and OnTapHandler, so the saved value must be on the
        // Time.time scale. It is applied on every call, while kingCrab.Init runs only the first
        // time.
        previousAttackTime = savedPreviousAttackTime;
        if (!isInit) {
            InitOnce();
            kingCrab.Init();
            isInit = true;
        }
    }

    /// <summary>
    /// InitOnce is guarded by isInit, shared with InitOnLoad, so the stat and pause events are
    /// registered only once whichever of the two runs first.
    /// </summary>
    public void Init()
    {
        if (!isInit) {
            InitOnce();
            isInit = true;
        }
        ToggleAttackModeGraphics(false);
        InitUiStuff();
    }

    private void InitOnce()
    {
        // Validate Default Stats
        if (!ValidateLasers())
        {
            // If fewer lasers exist than the default asks for, the default is lowered to fit.
            defaultLaserCount = lasers.Length;
        }

        RecalculateStats();

        // Register events
        MonoSingleton<GlobalStatSystem>.Instance.OnStatsChanged += OnStatsUpgradeHandler;
        MonoSingleton<GameManager>.Instance.OnGamePaused += GameManagerGamePausedHandler;
        MonoSingleton<GameManager>.Instance.OnGameResumed += GameManagerGameResumedHandler;
    }

    void Awake()
    {
        thisTransform = transform;
        cameraTransform = MonoSingleton<GameManager>.Instance.gameCameraContainerTransform;
        moveSlowClip = bodyAnimators[0].GetClipByName("scarab_wings");
        moveFastClip = bodyAnimators[0].GetClipByName("scarab_wings");
        wingFlyingClip = wingAnimators[0].GetClipByName("scarab_wings");
        wingLandClip = wingAnimators[0].GetClipByName("scarab_wings_idle");
        button.OnClick += OnTapHandler;
        // Must come before KillGlowEffect, which iterates glowLoopTweens.
        InitAlphaGlow();
        initialPos = thisTransform.localPosition;
        KillGlowEffect();
        AnimateLegs();
        // Builds the lasers array before anything indexes it.
        CreateLasers();
        // Refreshes the cooldown bar once a second, starting one second after Awake. The
        // frame-by-frame work is in Update.
        InvokeRepeating("UpdateCooldownIndicator", 1, 1);
        HandsCloseAnimation().Play();
        // initialParent and initialScale are restored by SwitchToGameLayer and
        // SwitchToGameSequence.
        initialParent = transform.parent;
        initialScale = scaleParent.localScale;
    }

    private void OnEnable()
    {
        button.gameObject.SetActiveWithCheck(true);
    }

    private void OnDisable()
    {
        if (button != null)
        {
            button.gameObject.SetActiveWithCheck(false);
        }
    }

    private void SetButtonActiveState(bool isActive)
    {
        button.gameObject.SetActive(isActive);
    }

    void Update()
    {
        if (currentState == State.Idle)
        {
            if (previousAttackTime + currentCooldown <= Time.time)
            {
                // isGlowing makes the ready glow start once instead of every frame. The glow
                // sprites are first faded to 0 so the loop tweens start from dark.
                if (isGlowing == false && !isRunningAttackSequence)
                {
                    for (int i = 0; i < glowSprites.Length; i++)
                    {
                        glowSprites[i].DOToAlpha(0.0f, 0.1f);
                    }
                    PlayGlowEffect();
                }
            }
            else
            {
                if (isGlowing == true)
                {
                    KillGlowEffect();
                }
            }
        }
    }

    private void OnTapHandler()
    {
        if (currentState == State.Idle && !isPaused)
        {
            if (previousAttackTime + currentCooldown <= Time.time)
            {
                ActivateAttackSkill();
            }
            else
            {
                PopUpManager popUpManager = MonoSingleton<PopUpManager>.Instance;
                // A tap before the cooldown is over opens the premium skill popup, unless it is
                // already open.
                GameObject target = popUpManager.GetPopUp(PopUpManager.PopUpType.KINGMOUNT_PREMIUM_SKILL).gameObject;
                bool isPopupActive = target.activeSelf;
                if (!isPopupActive)
                {
                    popUpManager.ShowPopUp(PopUpManager.PopUpType.KINGMOUNT_PREMIUM_SKILL, false);
                }
            }

        }
    }

    public void ActivateAttackSkill(bool isResumed = false)
    {
        if (isRunningAttackSequence)
        {
            return;
        }
        if (!isRunningAttackSequence)
        {
            StartCoroutine(AttackSequenceRoutine(isResumed));
        }
    }

    private void OnStatsUpgradeHandler(Stat.Type type)
    {
        switch (type)
        {
            case Stat.Type.KingMountSkillCooldownReduce:
            case Stat.Type.KingMountSkillDurationIncrease:
            case Stat.Type.KingMountDamageIncrease:
            case Stat.Type.KingMountLaserCount:
                RecalculateStats();
                break;
        }
    }

    public void RecalculateStats()
    {
        currentCooldown = CalculateCooldown();
        currentDuration = CalculateDuration();
        currentDamageMultiplier = GetDamageMultiplier();
        currentLaserCount = GetNumberOfLasers();
    }

    public float CalculateDuration()
    {
        return defaultDuration + MonoSingleton<GlobalStatSystem>.Instance.KingMountSkillDurationIncrease;
    }

    public float CalculateCooldown()
    {
        // Each point of reduction takes 60 off the default. Example: 3 - 0.02 * 60 = 1.8 seconds.
        return defaultCooldown - (MonoSingleton<GlobalStatSystem>.Instance.KingMountSkillCooldownReduce * 60);
    }

    public float GetDamageMultiplier()
    {
        // A negative increase never lowers the multiplier below defaultDamageMultiplier. Example:
        // an increase of 50 with the default of 1 gives 1.5.
        return defaultDamageMultiplier + Mathf.Max(0, MonoSingleton<GlobalStatSystem>.Instance.KingMountDamageIncrease / 100);
    }

    public int GetNumberOfLasers()
    {
        // Capped at six, the size of the lasers array built by CreateLasers, so the lasers[i]
        // loops over currentLaserCount stay in range.
        return Mathf.Clamp(defaultLaserCount + MonoSingleton<GlobalStatSystem>.Instance.KingMountLaserIncrease, 0, MAX_LASER_NUMBER);
    }

    private IEnumerator CdIndicator()
    {
        yield return 0;
    }

    private IEnumerator DoWait(float seconds, Action callback)
    {
        yield return new WaitForSeconds(seconds);
        if (callback != null)
        {
            callback();
        }
    }

    /// <summary>
    /// Update the target point of the laser that reached the monster height
    /// </summary>
    private void UpdateLaserTarget(bool force = false) {
        int numberOfLasers = currentLaserCount;
        bool hasNeedUpdateTarget = false;
        float monsterHeight = cameraTransform.position.y + 1200f;
        for (int i = 0; i < numberOfLasers; i++) {
            Transform laserTransform = lasers[i].transform;
            // Lasers 0 and 1 aim 20 units below the target height, 2 and 3 at it, and 4 and 5 20
            // units above it. This spreads the six beams vertically over the monster.
            float offsetY = 0f;
            if (i < 2)
            {
                offsetY = -20f;
            }
            else if (i < 4)
            {
                offsetY = 0f;
            }
            else
            {
                offsetY = 20f;
            }

            Vector3 newTarget;
            Monster monster = MonsterSystem.Instance.ActiveMonster;
            if (monster != null && (monster.CurrentState == Monster.State.Alive || monster.CurrentState == Monster.State.Invulnerable)) {
                monsterHeight = monster.GetBodyPosition().y - (monster.GetBodyRadius() / 2f);
                newTarget = MathUtils.CalculateLinearPositionAtY(laserTransform.position, laserTransform.up, monsterHeight + offsetY);
            } else {
                // With no live or invulnerable monster, the beams aim at a fixed point 1200 above
                // the camera with no per-laser offset.
                monsterHeight = cameraTransform.position.y + 1200f;
                newTarget = MathUtils.CalculateLinearPositionAtY(laserTransform.position, laserTransform.up, monsterHeight);
            }

            if (CheckIfNeedUpdateTarget(monsterHeight)) {
                hasNeedUpdateTarget = true;
            }

            if (hasNeedUpdateTarget || force) {
                lasers[i].SetTarget(newTarget);
            }
            else {
                // Every laser in one pass computes the same monsterHeight, so the first laser
                // decides for all of them: either every laser is re-aimed or the loop stops at
                // index 0.
                break;
            }
        }

        // lastHeight is written only after the loop, so each laser in this pass is compared
        // against the same previous height.
        if (hasNeedUpdateTarget || force) {
            lastHeight = monsterHeight;
        }
    }

    /// <summary>
    /// Returns true on the first call, after seeding lastHeight, and afterwards only when the
    /// height has moved by more than 1 unit. This keeps SetTarget from being called every frame for
    /// a target that is standing still.
    /// </summary>
    private bool CheckIfNeedUpdateTarget(float newHeight) {
        if (!lastHeight.HasValue) {
            lastHeight = newHeight;
            return true;
        }
        if (Mathf.Abs((lastHeight.Value) - newHeight) > 1f) {
            return true;
        }
        return false;
    }


    public bool isPaused = false;
    private float activeDuration;
    private bool isAttackInterrupted;
    private Sequence emptyCooldownSequence;

    public virtual void Pause()
    {
        isPaused = true;
        if (emptyCooldownSequence != null)
        {
            if (emptyCooldownSequence.IsPlaying())
            {
                emptyCooldownSequence.Pause();
            }
        }
    }

    public virtual void Resume()
    {
        isPaused = false;

        // Restarts an attack only if one was cut short by Pause. Reset sets activeDuration to
        // currentDuration to prevent this. ActivateAttackSkill ignores the call while the previous
        // routine is still winding down.
        if (isAttackInterrupted && activeDuration < currentDuration)
        {
            ActivateAttackSkill(true);
        }
    }


    protected virtual void GameManagerGameResumedHandler()
    {
        if (IsFrozen)
        {
            IsFrozen = false;
        }
    }

    protected virtual void GameManagerGamePausedHandler()
    {
        if (!IsFrozen)
        {
            IsFrozen = true;
        }
    }
    #endregion



    #region Attack Sequence

    private IEnumerator AttackSequenceRoutine(bool isResumed = false) {
        isRunningAttackSequence = true;

        if (!isResumed)
        {
            activeDuration = 0;
        }

        // override
        if (isDamagePerFrame)
        {
            // In per-frame mode this writes the current frame's delta into the serialized field.
            rateOfFire = Time.deltaTime;
        }

        // Used only by the per-shot branch. Example: duration 5 at 0.2s per shot gives 25 shots.
        int damageCount = (int)Math.Floor(currentDuration / rateOfFire);
        bool canOnlyDamageOnce = false;
        int doneDamageCount = 0;
        int count = 0;

        // currentLasers / MAX_LASER_NUMBER is integer division, so this factor is 1 for 0 to 5 lasers and 2 only
        // at 6 lasers. Example: with 4 lasers it is 1 + Clamp01(0) = 1.
        int currentLasers = currentLaserCount;
        // changes with laser counthere
        float damageMultiplier = 1 + Mathf.Clamp01(currentLasers / MAX_LASER_NUMBER);

        Sequence indicatorSq = null;

        // The state is set before the first yield, so Update and OnTapHandler, which act only in
        // Idle, cannot start the ready glow or a second attack during the wind-up.
        currentState = State.Attack;

        if (isGlowing == true)
        {
            KillGlowEffect();
        }

        if (!isResumed)
        {
            for (int i = 0; i < progressBars.Length; i++)
            {
                progressBars[i].UpdateProgressBar(1f);
            }
        }
        ToggleAttackModeGraphics(true);

        // This also kills the looping X sway from MoveToCenter and any shake on the transform. The
        // sway is started again by MoveToCenter near the end.
        transform.DOKill();
        thisTransform.DOLocalMoveX(0.0f, 0.1f, true).WaitForCompletion();

        yield return new WaitForSeconds(0.1f);

        // Timeline: X snaps to 0 over 0.1s, then the body backs off 80 units and the hands rise
        // over 0.5s, the lasers start 0.2s later, and the targets are aimed 0.3s after that.
        Tween moveBackwardsTween = MoveToBackTweenFix(0.1f);
        ToggleLightningPoints(false);
        HandsAttackAnimation(0.5f);

        yield return new WaitForSeconds(0.2f);

        for (int i = 0; i < currentLasers; i++)
        {
            lasers[i].StartLaser();
        }

        MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.JADE_LASER_FIRE, false, 1f);
        yield return new WaitForSeconds(0.3f);
        if (moveBackwardsTween != null) {
            moveBackwardsTween.WaitForCompletion();
        }
        // The forced update aims every laser on the first frame. Without it, a lastHeight left
        // over from the previous attack and within 1 unit of the current height would stop the
        // lasers from ever being given a target this run.
        UpdateLaserTarget(true);
        if (isDamagePerFrame)
        {
            bool isPlayingLaserHitVfx = false;
            float effectTimeCounter = Time.time;
            // On a resumed run, the cooldown-bar drain that Pause stopped is continued instead of
            // rebuilt. Otherwise the bars drain over the time still left. Example: duration 5 with
            // 2 seconds already spent drains over 3 seconds.
            if (isResumed && emptyCooldownSequence != null)
            {
                emptyCooldownSequence.TogglePause();
            }
            else
            {
                emptyCooldownSequence = EmptyCDIndicatorSequence(currentDuration - activeDuration);
            }
            VibrateSelf();
            MonoSingleton<AudioManager>.Instance.PlayLoopSound(LoopAudio.JADE_LASER_LOOP, 0f);
            // Pause ends this loop early, and the routine then winds down. Resume restarts it with
            // isResumed true so that activeDuration carries on from where it stopped. Frozen, by
            // contrast, keeps the loop alive but holds the timer.
            while (activeDuration < currentDuration && !isPaused)
            {
                // While the game is paused (IsFrozen), no damage is dealt and activeDuration does
                // not advance, so the attack keeps its remaining time.
                if (!IsFrozen)
                {
                    UpdateLaserTarget();
                    Monster targetLowestMonster = MonsterSystem.Instance.ActiveMonster;
                    if (targetLowestMonster != null && targetLowestMonster.CurrentState == Monster.State.Alive)
                    {
                        // The hit animation plays at most once per second. effectTimeCounter
                        // starts at the loop's start time, so the first animated hit comes about
                        // one second in. The other frames deal damage silently.
                        if (effectTimeCounter + 1.0f < Time.time)
                        {
                            DealDamage(targetLowestMonster, Time.deltaTime * damageMultiplier);
                            effectTimeCounter = Time.time;
                        }
                        else
                        {
                            DealDamage(targetLowestMonster, Time.deltaTime * damageMultiplier, false);
                        }
                        if (!isPlayingLaserHitVfx)
                        {
                            // Play hit fx here
                            for (int i = 0; i < currentLasers; i++)
                            {
                                lasers[i].PlayHitEffects();
                            }
                            isPlayingLaserHitVfx = true;
                        }
                    }
                    else
                    {
                        if (isPlayingLaserHitVfx)
                        {
                            isPlayingLaserHitVfx = false;
                        }
                    }

                    // Damage per frame is deltaTime times the factor, so one second of firing
                    // deals about one full DealDamage value times the factor. GetDPSText leaves
                    // out that factor.
                    activeDuration += Time.deltaTime;
                }
                yield return new WaitForEndOfFrame();
            }
            isAttackInterrupted = isPaused;
            MonoSingleton<AudioManager>.Instance.StopLoopSound(LoopAudio.JADE_LASER_LOOP, 0f);
        }
        else
        {
            while (count < damageCount)
            {
                if (canOnlyDamageOnce && doneDamageCount > 0)
                {
                    // shouldnt do damage
                }
                else
                {
                    Monster targetLowestMonster = MonsterSystem.Instance.ActiveMonster;
                    if (targetLowestMonster != null && targetLowestMonster.CurrentState == Monster.State.Alive)
                    {
                        DealDamage(targetLowestMonster, 1f / damageCount);
                        doneDamageCount++;
                    }
                }

                yield return new WaitForSeconds(rateOfFire);
                count++;
            }
        }

        for (int i = 0; i < currentLasers; i++)
        {
            lasers[i].EndLaser();
        }

        yield return new WaitForSeconds(1f);

        HandsCloseAnimation().WaitForCompletion();
        ToggleAttackModeGraphics(false);
        ToggleLightningPoints(true);
        Tween tween = MoveToFrontTweenFix(0.5f);
        if (tween != null) {
            yield return tween.WaitForCompletion();
        }
        yield return new WaitForSeconds(0.3f);
        MoveToCenter(false, 1.5f);
        // The cooldown is counted from the end of the wind-down, not from the tap. IsAttacking
        // stays true until isRunningAttackSequence is cleared on the next line.
        previousAttackTime = Time.time;
        MonoSingleton<KingMountManager>.Instance.UpdateActivatedTime();

        if (indicatorSq != null)
        {
            indicatorSq.WaitForCompletion();

        }
        currentState = State.Idle;
        isRunningAttackSequence = false;
        yield return 0;

    }

    /// <summary>
    /// The damage is the average creature damage times the custom creature damage, times the skill
    /// multiplier, times extMultiplier. The critical factor is never below 1. Example:
    /// AverageCriticalDamage 250 multiplies by 2.5, while 50 leaves it unchanged. The result is
    /// never below 1.
    /// </summary>
    private void DealDamage(Monster monster, float extMultiplier = 1.0f, bool shouldPlayHitAnimation = true)
    {

        BigNumber dmg = PlayerCreatureSystem.Instance.AverageDamage *
            MonoSingleton<CustomCreatureManager>.Instance.PlayerCustomCreatureDamage *
            (BigNumber)currentDamageMultiplier;
        dmg *= (BigNumber)extMultiplier;

        // test
        bool isCritical = true;
        if (isCritical)
        {
            dmg *= BigNumber.Max((BigNumber)(PlayerCreatureSystem.Instance.AverageCriticalDamage / 100f), BigNumber.ONE);
        }

        if (dmg < BigNumber.ONE)
        {
            dmg = BigNumber.ONE;
        }

        BigNumber takenDamage = monster.ReceiveDamage(dmg);
        // The hit animation plays only if the monster actually took some damage.
        if (takenDamage > BigNumber.ZERO)
        {
            Vector3 spawnPos = MathUtils.CalculateLinearPositionAtY(thisTransform.position, thisTransform.up, cameraTransform.position.y + 500);

            if (shouldPlayHitAnimation)
            {
                monster.animationController.PlayHitLeftAnimation();
            }
        }
    }

    /// <summary>
    /// Same value as DealDamage with extMultiplier 1, which is the damage of one second of
    /// per-frame firing.
    /// </summary>
    public string GetDPSText()
    {
        BigNumber dmg = PlayerCreatureSystem.Instance.AverageDamage *
            MonoSingleton<CustomCreatureManager>.Instance.PlayerCustomCreatureDamage *
            (BigNumber)currentDamageMultiplier;

        // test
        bool isCritical = true;
        if (isCritical)
        {
            dmg *= BigNumber.Max((BigNumber)(PlayerCreatureSystem.Instance.AverageCriticalDamage / 100f), BigNumber.ONE);
        }

        if (dmg < BigNumber.ONE)
        {
            dmg = BigNumber.ONE;
        }

        return NumberUtils.ToGameDisplayString(dmg);
    }

    public void ToggleLightningPoints(bool toggle)
    {
        for (int i = 0; i < lightningPoints.Length; i++)
        {
            lightningPoints[i].gameObject.SetActive(toggle);
        }
    }

    void ToggleAttackModeGraphics(bool toggle)
    {
        int alpha = toggle ? 1 : 0;
        for (int i = 0; i < glowSprites.Length; i++)
        {
            glowSprites[i].DOToAlpha(alpha, 0.1f);
        }
        specialGlowSprite.DOToAlpha(alpha, 0.1f);
    }


    AlphaLoopTween[] glowLoopTweens;

    bool isGlowing = false;
    void PlayGlowEffect()
    {
        if (currentState != State.Idle)
        {
            return;
        }
        for (int i = 0; i < glowLoopTweens.Length; i++)
        {
            glowLoopTweens[i].StartTween();
        }
        PlaySpecialGlow();
        isGlowing = true;
    }

    void KillGlowEffect()
    {
        for (int i = 0; i < glowLoopTweens.Length; i++)
        {
            glowLoopTweens[i].DOKill();
        }
        KillSpecialGlow();
        isGlowing = false;
    }

    Tween specialGlowTween;

    private void PlaySpecialGlow()
    {
        float alphaVal = 0f;
        float endVal = 1f;
        float duration = 1f;

        specialGlowSprite.SetAlpha(alphaVal);
        specialGlowTween = specialGlowSprite.DOToAlpha(endVal, duration).SetEase(Ease.InOutSine).SetLoops(-1, LoopType.Yoyo).SetRecyclable(true).SetId(this);
    }

    private void KillSpecialGlow()
    {
        specialGlowTween.Kill();
    }

    void InitAlphaGlow()
    {
        glowLoopTweens = new AlphaLoopTween[glowSprites.Length];
        for (int i = 0; i < glowSprites.Length; i++)
        {
            AlphaLoopTween alphaLoopTween = glowSprites[i].transform.gameObject.AddComponent<AlphaLoopTween>();
            alphaLoopTween.sprite = glowSprites[i];
            alphaLoopTween.minAlpha = 0.0f;
            alphaLoopTween.maxAlpha = 1f;
            alphaLoopTween.tweenDuration = 1f;
            glowLoopTweens[i] = alphaLoopTween;
        }
    }

    public void PlayBodyAnimation()
    {
        for (int i = 0; i < bodyAnimators.Length; i++)
        {
            bodyAnimators[i].Play(moveFastClip);
        }
    }

    public void StopBodyAnimation()
    {
        for (int i = 0; i < bodyAnimators.Length; i++)
        {
            bodyAnimators[i].Play(moveSlowClip);
        }
    }
    private Sequence PrepareHandsAttackAnimation()
    {
        Sequence sq = DOTween.Sequence();

        const float rayGunAttackRotationDegree = 0f;
        sq.Append(handsTransforms[0].DOLocalRotate(new Vector3(0, 0, rayGunAttackRotationDegree), currentCooldown - 0.5f).SetEase(Ease.OutQuad));
        sq.Join(handsTransforms[1].DOLocalRotate(new Vector3(0, 0, -rayGunAttackRotationDegree), currentCooldown - 0.5f).SetEase(Ease.OutQuad));
        return sq;
    }

    private Sequence HandsAttackAnimation()
    {
        Sequence sq = DOTween.Sequence();

        const float rayGunAttackRotationDegree = 70f;
        sq.Append(handsTransforms[0].DOLocalRotate(new Vector3(0, 0, rayGunAttackRotationDegree), 0.15f));
        sq.Join(handsTransforms[1].DOLocalRotate(new Vector3(0, 0, -rayGunAttackRotationDegree), 0.15f));
        return sq;
    }

    private Sequence HandsAttackAnimation(float duration)
    {
        Sequence sq = DOTween.Sequence();

        const float rayGunAttackRotationDegree = 70f;
        sq.Append(handsTransforms[0].DOLocalRotate(new Vector3(0, 0, rayGunAttackRotationDegree), duration));
        sq.Join(handsTransforms[1].DOLocalRotate(new Vector3(0, 0, -rayGunAttackRotationDegree), duration));
        return sq;
    }

    private Sequence HandsCloseAnimation()
    {
        Sequence sq = DOTween.Sequence();

        const float rayGunAttackRotationDegree = 0f;
        sq.Append(handsTransforms[0].DOLocalRotate(new Vector3(0, 0, rayGunAttackRotationDegree), 0.1f)).SetEase(Ease.InQuad)
            .Join(handsTransforms[1].DOLocalRotate(new Vector3(0, 0, rayGunAttackRotationDegree), 0.1f)).SetEase(Ease.InQuad);

        return sq;
    }

    private void ResetCoolDownIndicator()
    {
        for (float i = 1.0f; i > 0f; i -= 0.05f)
        {
            for (int j = 0; j < progressBars.Length; j++)
            {
                progressBars[j].UpdateProgressBar(i);
            }
        }

    }

    /// <summary>
    /// Drains the bars over about 20 frames. The flag stops the once-a-second
    /// UpdateCooldownIndicator from overwriting the bars meanwhile.
    /// </summary>
    private IEnumerator ResetCooldownIndicatorRoutine()
    {
        isResetingCdIndicator = true;
        float ratio = 1f;
        while (ratio > 0f)
        {
            for (int j = 0; j < progressBars.Length; j++)
            {
                progressBars[j].UpdateProgressBar(ratio);
            }
            ratio -= 0.05f;
            yield return new WaitForEndOfFrame();
        }

        isResetingCdIndicator = false;
    }

    public Sequence EmptyCDIndicatorSequence()
    {
        float duration = 0.8f; // constant so no need store

        return EmptyCDIndicatorSequence(duration, Ease.InOutSine);
    }

    public Sequence EmptyCDIndicatorSequence(float duration, Ease? easing = null)
    {
        Sequence sq = DOTween.Sequence();

        for (int i = 0; i < progressBars.Length; i++)
        {
            // All bars are inserted at time 0 so they drain together. The parameterless overload
            // drains over 0.8s with InOutSine.
            sq.Insert(0f, progressBars[i].ResetCooldownTween(0f, duration));
            if (easing != null)
            {
                sq.SetEase((Ease)easing);
            }
        }
        return sq;
    }

    public void VibrateSelf()
    {
        // Shakes for the whole attack duration with snapping and no fade-out. A later DOKill on
        // the transform also ends it.
        transform.DOShakePosition(currentDuration, new Vector3(1.5f, 0.8f, 0f), 8, 40f, true, false)
        .SetEase(Ease.InOutCubic);
    }

    public Sequence DissolveSequence(float duration)
    {
        KillGlowEffect();
        Sequence sq = DOTween.Sequence();
        sq.Insert(0f, specialGlowSprite.DOToAlpha(0, 0.3f));

        for (int i = 0; i < glowSprites.Length; i++)
        {
            sq.Insert(0f, glowSprites[i].DOToAlpha(0, 0.3f));
        }

        // This callback sits after the 0.3s glow fades, so the glows are hidden at 0.3s while the
        // dissolve, inserted at 0, keeps running for the full duration.
        sq.AppendCallback(() =>
        {
            specialGlowSprite.gameObject.SetActiveWithCheck(false);
            for (int i = 0; i < glowSprites.Length; i++)
            {
                glowSprites[i].gameObject.SetActiveWithCheck(false);
            }
        });
        sq.Insert(0f, DOTween.To(() => DissolveThreshold, x => DissolveThreshold = x, 1f, duration));
        sq.OnComplete(() =>
        {
            gameObject.SetActiveWithCheck(false);
            // The threshold goes back to 0 after the object is deactivated, so the material is not
            // left dissolved when the object is shown again. PlayGlowEffect does nothing unless
            // the state is Idle.
            DissolveThreshold = 0;
            specialGlowSprite.gameObject.SetActiveWithCheck(false);
            for (int i = 0; i < glowSprites.Length; i++)
            {
                glowSprites[i].gameObject.SetActiveWithCheck(false);
            }
            PlayGlowEffect();
        });
        return sq;
    }

    public void ToggleKingCrabVisible(bool isVisible)
    {
        kingCrab.gameObject.SetActiveWithCheck(isVisible);
    }

    public void DoIdleMovement(bool force = false)
    {
        if (!force && IsMovementRestricted)
        {
            return;
        }
        currentState = State.Movement;
        Sequence sq = DOTween.Sequence();
        // POSITION_BOUND_BOTTOM is negative, so the target y lies between the camera y and 520
        // below it, which is the band CheckInsideBounds accepts. The state stays Movement until
        // the move ends.
        sq.Append(transform.DOMove(new Vector3(UnityEngine.Random.Range(0f, 300f), UnityEngine.Random.Range(cameraTransform.position.y, cameraTransform.position.y + POSITION_BOUND_BOTTOM), thisTransform.position.z), 2.0f, false)).OnComplete(() =>
            {
                currentState = State.Idle;
                InitButtonPos();
                UpdateButtonXPos();
            });


    }

    private Tween MoveVerticalTween(float amount, float duration = 0.5f, bool force = false)
    {
        if (!force && IsMovementRestricted)
        {
            return null;
        }
        transform.DOKill();
        return transform.DOLocalMoveY(transform.localPosition.y + amount, duration).OnComplete(() =>
        {
            UpdateButtonYPosToPoint();
        });
    }

    public Tween MoveToBackTweenFix(float duration = 0.5f, bool force = false)
    {
        if (!force && IsMovementRestricted)
        {
            return null;
        }
        // Killing first keeps a new Y move from competing with one still running. It also stops
        // the X sway and the shake.
        transform.DOKill();
        return transform.DOLocalMoveY(YCONSTANT - backoutY, duration).OnComplete(() => {
            UpdateButtonYPosToPoint();
        });
    }

    public Tween MoveToFrontTweenFix(float duration = 0.5f, bool force = false)
    {
        if (!force && IsMovementRestricted)
        {
            return null;
        }
        transform.DOKill();
        return transform.DOLocalMoveY(YCONSTANT, duration).OnComplete(() => {
            UpdateButtonYPosToPoint();
        });
    }

    /// <summary>
    /// Restarting kills the existing leg loops first so that infinite yoyo tweens do not pile up.
    /// legTransforms needs at least six entries.
    /// </summary>
    public Sequence AnimateLegs()
    {
        if (isAnimatingLegs)
        {
            KillAnimateLegs();
        }
        Sequence legSequence = DOTween.Sequence();

        // Random start offsets of up to 0.3s, or 0.1s for legs 4 and 5, keep the legs out of step.
        legSequence.InsertCallback(UnityEngine.Random.Range(0, 0.3f), delegate ()
        {
            float legRotRange = 1f;
            float dur = 0.375f;
            MoveLeg(legTransforms[0], legRotRange, dur);
        })
        .InsertCallback(UnityEngine.Random.Range(0, 0.3f), delegate ()
        {
            float legRotRange = 1f;
            float dur = 0.3f;
            MoveLeg(legTransforms[1], legRotRange, dur);
        })
        .InsertCallback(UnityEngine.Random.Range(0, 0.3f), delegate ()
        {
            float legRotRange = 2f;
            float dur = 0.45000002f;
            MoveLeg(legTransforms[2], legRotRange, dur);
        })
        .InsertCallback(UnityEngine.Random.Range(0, 0.3f), delegate ()
        {
            float legRotRange = 2f;
            float dur = 0.525f;
            MoveLeg(legTransforms[3], legRotRange, dur);
        })
        .InsertCallback(UnityEngine.Random.Range(0, 0.1f), new TweenCallback(delegate ()
        {
            legTransforms[4].DOLocalRotate(new Vector3(0f, 0f, -10f), 0.345f, RotateMode.Fast).OnComplete(new TweenCallback(delegate ()
            {
                float rotDur = 0.345f;
                legTransforms[4].DOLocalRotate(new Vector3(0f, 0f, -12f), rotDur, RotateMode.Fast).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutBounce);
            }));
        })).InsertCallback(UnityEngine.Random.Range(0, 0.1f), new TweenCallback(delegate ()
        {
            legTransforms[5].DOLocalRotate(new Vector3(0f, 0f, 10f), 0.3f, RotateMode.Fast).OnComplete(new TweenCallback(delegate ()
            {
                float rotDur = 0.3f;
                legTransforms[5].DOLocalRotate(new Vector3(0f, 0f, 12f), rotDur, RotateMode.Fast).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutBounce);
            }));
        }));
        isAnimatingLegs = true;

        return legSequence;
    }

    private Sequence IdleLegSequence()
    {
        Sequence sq = DOTween.Sequence();
        for (int i = 0; i < legTransforms.Length; i++)
        {
            sq.Insert(0f, legTransforms[i].DOLocalRotate(new Vector3(0, 0, 0), 0.3f, RotateMode.Fast));
        }
        return sq;
    }

    /// <summary>
    /// Shift legs diagonally to dorsal direction, rotate leg anchor to limit range
    /// </summary>
    /// <param name="legTransform"></param>
    /// <param name="legRotRange"></param>
    /// <param name="duration"></param>
    private void MoveLeg(Transform legTransform, float legRotRange = 1f, float duration = 0.3f)
    {
        // Goes to +legRotRange first and then swings between +legRotRange and -legRotRange
        // forever. Only KillAnimateLegs or a DOKill on the leg ends it.
        legTransform.DOLocalRotate(new Vector3(0f, 0f, legRotRange), duration, RotateMode.Fast).OnComplete(delegate ()
        {
            legTransform.DOLocalRotate(new Vector3(0f, 0f, -legRotRange), duration, RotateMode.Fast).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutBounce);
        });
    }

    public void KillAnimateLegs()
    {

        for (int i = 0; i < legTransforms.Length; i++)
        {
            legTransforms[i].DOKill();
        }
        isAnimatingLegs = false;

    }

    public void MoveToBack(bool force = false)
    {
        if (!force && IsMovementRestricted)
        {
            return;
        }
        transform.DOKill();
        if (currentState == State.Movement) { currentState = State.Idle; StopBodyAnimation(); }
        transform.DOLocalMoveY(-1560, 0.5f).OnComplete(() =>
        {
            UpdateButtonYPosToPoint();
        });
    }

    public void MoveToCenter(bool force = false, float duration = 1.5f)
    {
        if (!force && IsMovementRestricted)
        {
            return;
        }

        thisTransform.DOLocalMoveX(-30, 0.5f).OnComplete(() =>
        {
            // Moves first to -30, then swings between -30 and 30 forever with a random half-period
            // in [1.3, duration], keeping the button x in step.
            thisTransform.DOLocalMoveX(30, UnityEngine.Random.Range(1.3f, duration)).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutSine).OnUpdate(() =>
            {
                UpdateButtonXPos();
            });
        });
    }

    public Tween MoveToCenterPointStatic()
    {
        transform.DOKill();
       return transform.DOLocalMoveX(0.0f, 0.3f);
    }

    public bool CheckInsideBounds()
    {
        bool isInsideBounds = false;
        if (thisTransform.position.y <= cameraTransform.position.y)
        {
            if (thisTransform.position.y >= cameraTransform.position.y + POSITION_BOUND_BOTTOM)
            {
                isInsideBounds = true;
            }
        }
        return isInsideBounds;
    }

    /// <summary>
    /// Returns true while movement is restricted, as if the move were handled. Otherwise, only when
    /// idle and more than 520 below the camera, it flies back to YCONSTANT and returns true.
    /// </summary>
    public bool CheckMoveForward(bool force = false)
    {
        if (!force && IsMovementRestricted)
        {
            return true;
        }
        if (currentState == State.Idle)
        {
            if (thisTransform.position.y < cameraTransform.position.y + POSITION_BOUND_BOTTOM)
            {
                currentState = State.Movement;
                PlayBodyAnimation();
                thisTransform.DOLocalMoveY(YCONSTANT, 0.5f).OnComplete(() =>
                {
                    currentState = State.Idle;
                    StopBodyAnimation();
                    InitButtonPos();

                    UpdateButtonYPosToPoint();
                    UpdateButtonXPos();

                    currentState = State.Idle;
                });
                return true;
            }
            else
            {
                return false;
            }
        }
        else
        {
            return false;
        }
    }

    #region animate wings

    private void LandFunction()
    {
        KillAnimateLegs();
        IdleLegSequence();
        CloseWings();
    }
    private void FlyFunction()
    {
        AnimateLegs();
        OpenWings();
    }

    private Sequence OpenWings()
    {
        Sequence sq = DOTween.Sequence();
        sq.Append(ShellSequence(false));
        sq.Append(wingAnimators[0].transform.DOLocalRotate(new Vector3(0, 0, 0), 0.2f));
        sq.Join(wingAnimators[1].transform.DOLocalRotate(new Vector3(0, 0, 0), 0.2f));
        sq.AppendCallback(() =>
        {
            for (int i = 0; i < wingAnimators.Length; i++)
            {
                wingAnimators[i].Play(wingFlyingClip);
            }
        });
        return sq;
    }

    private Sequence CloseWings()
    {
        Sequence sq = DOTween.Sequence();
        sq.AppendCallback(() =>
        {
            for (int i = 0; i < wingAnimators.Length; i++)
            {
                wingAnimators[i].Play(wingLandClip);
            }
        });
        sq.Append(wingAnimators[0].transform.DOLocalRotate(new Vector3(0, 0, 66f), 0.3f));
        sq.Join(wingAnimators[1].transform.DOLocalRotate(new Vector3(0, 0, -66f), 0.3f));
        sq.Append(ShellSequence(true));
        return sq;
    }

    /// <summary>
    /// true turns the shells to -66 and +66 degrees, and false turns them back to 0. CloseWings
    /// passes true and OpenWings false.
    /// </summary>
    public Sequence ShellSequence(bool isOpen)
    {
        Sequence sq = DOTween.Sequence();
        float rotRange = -66f;
        float duration = 0.2f;
        if (isOpen)
        {
            rotRange = -66f;
        }
        else
        {
            rotRange = 0;
        }

        sq.Append(shellSprites[0].transform.DOLocalRotate(new Vector3(0, 0, rotRange), duration).SetEase(Ease.InCubic));
        sq.Join(shellSprites[1].transform.DOLocalRotate(new Vector3(0, 0, -rotRange), duration).SetEase(Ease.InCubic));

        return sq;
    }
    #endregion

    #endregion

    #region Extensions methods

    public void InitButtonPos()
    {
        isButtonPosSet = true;
        if (!isButtonPosSet)
        {
            var newLocalPos = thisTransform.localPosition;
            var newHeight = newLocalPos - initialPos;
            button.transform.SetLocalPositionY(button.transform.localPosition.y + newHeight.y);
            anchorPos = MonoSingleton<UIManager>.Instance.bottomCameraAnchor.transform.position;
            isButtonPosSet = true;
        }
        UpdateButtonYPosToPoint();
        UpdateButtonXPos();
    }



    public void UpdateButtonXPos()
    {
        var addedPos = button.transform;
        button.transform.SetLocalPositionX(thisTransform.localPosition.x);
    }

    private void UpdateButtonYPosToPoint()
    {
        anchorPos = MonoSingleton<UIManager>.Instance.bottomCameraAnchor.transform.position;

        // The button follows buttonPoint in UI space, measured from the bottom camera anchor, so
        // it tracks the beetle's height on screen.
        Vector3 screenPointPos = MonoSingleton<UIManager>.Instance.GameWorldToUiPosition(buttonPoint.position);
        var newHeight = screenPointPos.y - anchorPos.y;
        button.transform.SetLocalPositionY(newHeight);
    }

    public float GetTimeRemainingUntilSkillReady()
    {
        var began = previousAttackTime + currentCooldown;
        // Never negative: a cooldown that has already passed reports 0.
        var now = Mathf.Clamp(began - Time.time, 0, float.MaxValue);
        return now;
    }

    private void UpdateCooldownIndicator()
    {
        if (isPaused)
        {
            return;
        }
        if (isRunningAttackSequence)
        {
            return;
        }
        if (isResetingCdIndicator)
        {
            return;
        }

        float timeRemainingUntilSkillReady = GetTimeRemainingUntilSkillReady();

        // Fill fraction of the cooldown. Example: cooldown 3 with 1.2 left gives 0.6, so lightning
        // points 0 (from 0.3) and 1 (from 0.55) show but not 2 (from 0.8). A zero cooldown with
        // nothing left gives 0/0 = NaN, which the check below treats as full.
        float ratio = 1f - (timeRemainingUntilSkillReady / currentCooldown);
        ratio = (float)Math.Round(ratio, 2);
        if (float.IsNaN(ratio))
        {
            ratio = 1.0f;
        }

        for (int j = 0; j < progressBars.Length; j++)
        {
            progressBars[j].UpdateProgressBar(ratio);
        }

        // For the lightning points to appear
        lightningPoints[0].SetAlpha(ratio >= 0.3f ? 1 : 0);
        lightningPoints[1].SetAlpha(ratio >= 0.55f ? 1 : 0);
        lightningPoints[2].SetAlpha(ratio >= 0.8f ? 1 : 0);
    }

    public void ResetCooldown()
    {
        // float.MinValue plus any cooldown is still far below Time.time, so the skill reads as
        // ready at once.
        previousAttackTime = float.MinValue;
        MonoSingleton<KingMountManager>.Instance.lastActivatedDateTime = new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc);
    }

    #endregion

    private void CreateLasers()
    {
        if (lasers == null) {
            lasers = new LaserWithMesh[0];
        }
        if (laserSpawnPoints.Length != MAX_LASER_NUMBER) {
            DebugEx.EditorLogWarningFormat("laserSpawnPoints.Length != numberOfLasers in {0}", name);
        }
        // Always six lasers, whatever the inspector held. Each is placed at spawn point i under
        // that point's parent, so laserSpawnPoints needs at least six entries, and the prefab must
        // carry LaserWithMesh.
        lasers = new LaserWithMesh[MAX_LASER_NUMBER];
        for (int i = 0; i < lasers.Length; i++) {
            GameObject lasObj = Instantiate(laserPrefab, laserSpawnPoints[i].position, laserSpawnPoints[i].rotation, laserSpawnPoints[i].parent);
            lasers[i] = lasObj.GetComponent<LaserWithMesh>();
            lasObj.transform.localScale = laserSpawnPoints[i].localScale;
        }
    }

    private void ReaarangeLasers() {
        for (int i = 0; i < lasers.Length; i++) {
            lasers[i].transform.position = laserSpawnPoints[i].position;
            lasers[i].transform.rotation = laserSpawnPoints[i].rotation;
        }
    }


    #region Swapping layer

    bool isResetingCdIndicator = false;
    bool isButtonPosSet = false;
    Vector3 anchorPos;
    tk2dBaseSprite[] sprites;
    Renderer[] renderers;
    AncientScarabPopup popupAssociated;
    Transform initialParent;
    Vector3 initialScale;
    bool isRunningAttackSequence = false;
    const string gameSpriteLayerMask = "Creatures";
    const string gameLayerString = "Creature";
    const int gameOrderInLayer = 120;
    const string uiSpriteLayerMask = "UI";
    const int uiOrderLayer = 0;
    enum State
    {
        Idle,
        Movement,
        Attack
    }

    Vector3 cameraOffset;

    void InitUiStuff()
    {
        // Inactive children are included, so hidden glow sprites switch layers too.
        renderers = GetComponentsInChildren<Renderer>(true);

        if (popupAssociated == null)
        {
            popupAssociated = MonoSingleton<PopUpManager>.Instance.GetPopUp(PopUpManager.PopUpType.ANCIENT_SCARAB_POPUP).gameObject.GetComponent<AncientScarabPopup>();
        }
    }


    public void SwitchToUiState(Action onComplete)
    {
        SwitchToUiSequence().OnComplete(() =>
       {
           onComplete();
       });
    }

    public void SwitchToGameState(Action onComplete)
    {
        SwitchToGameSequence().OnComplete(()=>{
             onComplete();
        });
    }

    void SwitchToUiLayer()
    {
        PrepareForUILayer();
        if (renderers == null)
        {
            InitUiStuff();
        }

        for (int i = 0; i < renderers.Length; i++)
        {
            renderers[i].sortingLayerName = uiSpriteLayerMask;
            renderers[i].sortingOrder = uiOrderLayer;
            renderers[i].gameObject.layer = MonoSingleton<UIManager>.Instance.uiLayer;
        }

        transform.SetParent(MonoSingleton<UIManager>.Instance.uiCamera.transform);

        // The offset from the game camera is kept when moving under the UI camera, so the beetle
        // keeps its place on screen.
        cameraOffset = this.transform.position - MonoSingleton<GameManager>.Instance.gameCamera.transform.position;
        this.transform.position = MonoSingleton<UIManager>.Instance.uiCamera.transform.position + cameraOffset;

        // Set 0.01 off the popup's centre piece in z so the two never share a depth.
        transform.SetPositionZ(popupAssociated.centerPieceParent.transform.position.z - 0.01f);

        CurrentLayerState = LayerState.UI;
    }

    void SwitchToGameLayer()
    {
        PrepareForGameLayer();
        if (renderers == null)
        {
            InitUiStuff();
        }

        for (int i = 0; i < renderers.Length; i++)
        {
            renderers[i].sortingLayerName = gameSpriteLayerMask;
            renderers[i].sortingOrder = gameOrderInLayer;
            renderers[i].gameObject.layer = LayerMask.NameToLayer(gameLayerString);
        }

        transform.SetParent(initialParent);

        // This is the inverse of SwitchToUiLayer: the offset from the UI camera is carried back to
        // the game camera.
        cameraOffset = this.transform.position - MonoSingleton<UIManager>.Instance.uiCamera.transform.position;
        this.transform.position = MonoSingleton<GameManager>.Instance.gameCamera.transform.position + cameraOffset;

        this.transform.SetPositionZ(0.0f);
        CurrentLayerState = LayerState.Game;
    }

    void PrepareForUILayer()
    {
    }

    void PrepareForGameLayer()
    {
    }

    void SetParent(Transform parent)
    {
        transform.SetParent(parent);
    }

    public Sequence SwitchToUiSequence()
    {
        // Resolved here because SwitchToUiLayer, run at the end of this sequence, reads
        // popupAssociated.
        if (popupAssociated == null)
        {
            popupAssociated = MonoSingleton<PopUpManager>.Instance.GetPopUp(PopUpManager.PopUpType.ANCIENT_SCARAB_POPUP).gameObject.GetComponent<AncientScarabPopup>();
        }

        transform.DOKill();

        Sequence sq = DOTween.Sequence();

        // Float
        sq.AppendCallback(() =>
        {
            MonoSingleton<AudioManager>.Instance.PlayLoopSound(LoopAudio.GOLDEN_LEECH_WINGS_LOOP, 0f);
        });

        sq.Append(transform.DOMove(new Vector3(MonoSingleton<GameManager>.Instance.gameCameraContainerTransform.position.x, MonoSingleton<GameManager>.Instance.gameCameraContainerTransform.position.y, transform.position.z), 0.25f, true));
        sq.Join(scaleParent.DOScale(1.15f, 0.25f));
        sq.AppendCallback(() =>
        {
            SwitchToUiLayer();
        });


        return sq;
    }


    public Sequence LandSequence()
    {
        if (popupAssociated == null)
        {
            popupAssociated = MonoSingleton<PopUpManager>.Instance.GetPopUp(PopUpManager.PopUpType.ANCIENT_SCARAB_POPUP).gameObject.GetComponent<AncientScarabPopup>();
        }

        Sequence sq = DOTween.Sequence();
        sq.Append(transform.DOMove(new Vector3(MonoSingleton<UIManager>.Instance.uiCamera.transform.position.x, MonoSingleton<UIManager>.Instance.uiCamera.transform.position.y, popupAssociated.centerPieceParent.transform.position.z - 0.01f), 0.1f, true));
        sq.AppendInterval(0.3f);
        sq.AppendCallback(() =>
        {
            LandFunction();
        });

        sq.AppendCallback(() =>
        {
            MonoSingleton<AudioManager>.Instance.StopLoopSound(LoopAudio.GOLDEN_LEECH_WINGS_LOOP, 0f);
        });
        sq.Join(scaleParent.DOScale(1f, 0.3f).SetEase(Ease.InOutCirc));

        return sq;
    }

    public Sequence FlySequence()
    {
        // Kills both the position and the scale tweens so the fly-up is not overridden by the sway
        // or a pending landing.
        transform.DOKill();
        scaleParent.DOKill();
        Sequence sq = DOTween.Sequence();
        sq.AppendCallback(() =>
        {
            FlyFunction();
        });
        sq.AppendInterval(0.1f);
        sq.Append(scaleParent.DOScale(1.15f, 0.25f));
        sq.AppendCallback(() =>
        {
            MonoSingleton<AudioManager>.Instance.PlayLoopSound(LoopAudio.GOLDEN_LEECH_WINGS_LOOP, 0f);
        });
        return sq;
    }

    public Sequence SwitchToGameSequence()
    {
        Sequence sq = DOTween.Sequence();

        sq.AppendCallback(() =>
        {
            // The layer switch runs first so the following move and scale act in game-camera
            // space. Only initialScale.x is used, which assumes a uniform scale.
            SwitchToGameLayer();
        });
        sq.AppendInterval(0.1f);
        sq.Append(scaleParent.DOScale(initialScale.x, 0.4f).SetEase(Ease.InOutSine));
        sq.Join(MoveToFrontTweenFix(0.4f));

        sq.AppendCallback(() =>
        {
            MonoSingleton<AudioManager>.Instance.StopLoopSound(LoopAudio.GOLDEN_LEECH_WINGS_LOOP, 0f);
        });

        sq.AppendCallback(() =>
        {
            MoveToCenter(false, 1.5f);
        });

        return sq;
    }

    #endregion
}
