using UnityEngine;
using UnityEngine.Serialization;
using System.Collections;
using System.Collections.Generic;
using System;
using DG.Tweening;
using Object = UnityEngine.Object;

public class AncientScarabPopup : PopUp
{
    private enum Screen
    {
        ANCIENTSCARAB,      //Jade
        BINGO,
    }

    /// <summary>
    /// Unity stores the enum as its number, so changing 1 or 2 remaps values already saved on
    /// currentPhase.
    /// </summary>
    [Serializable]
    private enum Phase
    {
        PREPARE = 1,
        WAR = 2
    }

    private const string TEXTID_SUMMON_TEXT = "ui_popup_ancient_trigger_awaken_text";
    private const string TEXTID_UNSUMMON_TEXT = "ui_popup_ancient_trigger_seal_text";
    private const string TEXTID_PHASE1 = "ui_text_ancient_phase_collection";
    private const string TEXTID_INFOTITLE_PHASE1 = "ui_text_ancient_collection_info_title";
    private const string TEXTID_INFODESC_PHASE1 = "ui_text_ancient_collection_info_desc";
    private const string TEXTID_PHASE2 = "ui_text_ancient_phase_war";
    private const string TEXTID_INFOTITLE_PHASE2 = "ui_text_ancient_war_info_title";
    private const string TEXTID_INFODESC_PHASE2 = "ui_text_ancient_war_info_desc";
    private const string TEXTID_TIMELEFT_PHASE1_WORDS = "ui_text_ancient_timeleft_collection_words";
    private const string TEXTID_TIMELEFT_PHASE1_NUMBERS = "ui_text_ancient_timeleft_collection_number";
    private const string TEXTID_TIMELEFT_PHASE2_WORDS = "ui_text_ancient_timeleft_war_words";
    private const string TEXTID_TIMELEFT_PHASE2_NUMBERS = "ui_text_ancient_timeleft_war_number";
    private const string TEXTID_INFOTITLE_LOCKED = "ui_text_ancient_locked_info_title";
    private const string TEXTID_INFODESC_LOCKED = "ui_text_ancient_locked_info_desc";
    private const string TEXTID_TIMELEFT_LOCKED_WORDS = "ui_text_ancient_timeleft_locked_words";
    private const string TEXTID_TIMELEFT_LOCKED_NUMBERS = "ui_text_ancient_timeleft_locked_number";

    [Header("AncientJadeUi")]
    [Space(1f)]
    public GameObject ancientJadeContent;
    public tk2dSprite silhouette;
    public tk2dTextMesh infoTextTitle;
    public tk2dTextMesh infoTextDesc;
    public ParticleExplosionEffect effect;
    public Transform framePieceCenterHolderTransform;
    public ParticleSystem summonScarabEffect;
    public SpriteButton scarabTriggerButton;
    public tk2dTextMesh instructionText;
    [Space(5f)]
    [Header("Button")]
    public SpriteButton enterBingoButton;
    public tk2dTextMesh pointsText;
    public GameObject waitForTapEffectObject;
    public AncientJadeProgressBarUi jadeProgressBarUi;
    public Transform effectTransform;
    [Space(5f)]
    public GameObject containerForAnim;
    public GameObject centerPieceParent;
    public tk2dTiledSprite doorLeft;
    public tk2dTiledSprite doorRight;
    public SpriteRenderer jadeShadow;

    //PhaseUi
    [Header("PhaseUi")]
    public tk2dTextMesh phaseText;
    [FormerlySerializedAs("phaseText2")]
    public tk2dTextMesh phaseTimeBingoBoard;
    public tk2dTextMesh timeleftText;
    [SerializeField]
    private Phase currentPhase;
    public Color color_phase1;
    public Color color_phase2;

    //InfoButton + Info
    [Header("Info")]
    public ToggleSpriteButton infoButton;
    public GameObject infoContent;
    public ToggleSpriteButton storyInfoButton;
    public GameObject storyInfoContent;
    public SpriteButton storyCloseButton;
    [Space(1f)]
    public SpriteButton buyScarabButton;

    //BingoContent
    [Space(10f)]
    [Header("BingoContent")]
    public GameObject ancientBingoContent;
    public AncientBingoUI bingoContent;

    public SpriteRenderer bingoShadow;

    //Common
    [Header("Common")]
    public GameObject block;
    public GameObject animateContainer;

    //Overlay
    [Header("Shadow")]
    public tk2dSlicedSprite shadowSliceOverlay;
    public SpriteRenderer[] shadowRenderers;

    //TopTiles
    [Header("TopTiles")]
    public tk2dTiledSprite jadeTopTile;
    public tk2dTiledSprite bingoTopTile;

    private Screen _uiScreen;
    private Screen UiScreen { get { return _uiScreen; }
        set
        {
            // The bingo mini-popup option is switched before the field changes, and it is enabled
            // only on the BINGO screen.
            SetMiniPopupOption(value == Screen.BINGO);
            _uiScreen = value;
        }
    }

    private double timeRemaining;
    private bool isUpdating;
    private bool isRunningAnimation;
    private bool hasJoinedEvent;
    private bool isInfoContentOpen;
    private bool isStoryInfoContentOpen;

    private const float OPENCLOSEDOORDURATION = 0.6f;
    private const bool SkipPhaseCheck = false;

    private PopUp buyPopupRef;

    private float enterBoardTime = 0.6f;
    private float leaveBoardTime = 0.5f;

    // ReSharper disable once InconsistentNaming
    public bool IsPopupReady => !isRunningAnimation;

    #region Popup Hooks

    private void SetMiniPopupOption(bool isEnabled)
    {
        bingoContent.SetMiniPopupOption(isEnabled);
    }

    public override bool Init()
    {
        // If the base init fails, no handlers are attached and false is returned.
        if (base.Init())
        {
            ancientJadeContent.SetActiveWithCheck(true);
            infoButton.OnClick += InfoButtonHandler;
            storyInfoButton.OnClick += StoryInfoButtonHandler;
            storyCloseButton.OnClick += CloseStoryInfo;
            buyScarabButton.OnClick += OpenBuyScarabPopup;
            scarabTriggerButton.OnClick += ScarabTriggerButtonClickHandler;
            enterBingoButton.OnClick += EnterBingoScreenButtonHandler;
            bingoContent.backButton.OnClick += BackToJadeButtonHandler;
            MonthlySkillManager.Instance.OnSkillPointsUpdated += UpdatePointsText;
            ToggleAllInfo(false);
            bingoContent.Init();
            jadeProgressBarUi.InitProgressBar();
            return true;
        }
        return false;
    }

    private void ScarabTriggerButtonClickHandler()
    {
        if (hasJoinedEvent && KingMountManager.Instance.HasKingMount == false)
        {
            // HasKingMount is set before the animation starts, so the mount counts as owned while
            // the summon sequence plays.
            KingMountManager.Instance.HasKingMount = true;
            PlaySummonJadeBeetleSequence(() =>
            {
                ToggleJadeUIComponents(true);
                UpdatePhaseDependencies();
            });
        }
        else if (MonthlySkillManager.Instance.MonthlyCollectedSkillPoints == 0 && KingMountManager.Instance.HasKingMount)
        {
            PlayUnsummonJadeBeetleSequence(() =>
            {
                ToggleJadeUIComponents(true);
                UpdatePhaseDependencies();
                // The mount is unsummoned only after the UI has been rebuilt. HasKingMount was
                // already cleared inside the unsummon sequence.
                KingMountManager.Instance.UnsummonKingMount();
            });
        }
        // The trigger button is hidden and the back button re-enabled even when neither branch
        // ran. UpdatePhaseUi disabled the back button while the trigger was pending.
        scarabTriggerButton.gameObject.SetActiveWithCheck(false);
        UIManager.Instance.IsBackButtonEnabled = true;
    }

    protected override void PrepareBeforeShowPopUp()
    {
        base.PrepareBeforeShowPopUp();
        UpdatePhaseState();
        bingoContent.OnPreparePopup();
        enterBingoButton.IsEnabled = true;
        UpdatePointsText();
        ToggleJadeTopTile(true);
        ToggleBingoTopTile(true);
        ToggleJadeScreenUI(true, true);
        ToggleBingoScreenUI(false);
        ToggleShadow(false, 0);
        PrepareBeforeSummonOrSeal();

        isUpdating = true;
    }

    private void PrepareBeforeSummonOrSeal()
    {
        // Same conditions as the trigger button handler. Keep both in step, or the instruction
        // text will not match what a tap does.
        bool canBeSummoned = hasJoinedEvent && KingMountManager.Instance.HasKingMount == false;
        bool canBeSealed = MonthlySkillManager.Instance.MonthlyCollectedSkillPoints == 0 && KingMountManager.Instance.HasKingMount;

        if (canBeSummoned || canBeSealed)
        {
            ToggleJadeUIComponents(false);
            // Hidden here and shown again at the end of EnterJadeScreenRoutine, so the instruction
            // appears only once the board has arrived.
            instructionText.gameObject.SetActive(false);
            SwitchInstructionText(canBeSummoned);
        }
    }

    private bool CheckIfEligible()
    {
        // Joining is only ever true in WAR, and only with collected points above zero. In PREPARE
        // it is always false.
        if (currentPhase == Phase.WAR)
        {
            return MonthlySkillManager.Instance.MonthlyCollectedSkillPoints > 0;
        }
        return false;
    }

    void Update()
    {
        if (isUpdating)
        {
            // The text is refreshed before the check, so the last frame with timeRemaining <= 0
            // still shows the expired string before updating stops. Nothing restarts the countdown
            // until PrepareBeforeShowPopUp sets isUpdating again.
            UpdateTimeLeft();
            if (timeRemaining <= 0f)
            {
                isUpdating = false;
            }
            timeRemaining -= Time.deltaTime;
        }
    }

    public override void ShowPopUp(bool isSilent = false)
    {
        // The base is always shown silently; the entry sound and motion come from
        // EnterJadeScreenRoutine. No second entry starts while an animation is running.
        base.ShowPopUp(true);
        if (!isRunningAnimation)
        {
            StartCoroutine(EnterJadeScreenRoutine());
        }
    }

    public override void CancelPopUp()
    {
        base.CancelPopUp();
    }    
    #endregion

    /// <summary>
    /// Update beetle point UI when event levelup occured with event skillpoint
    /// </summary>
    private void UpdateSkillProgress()
    {
        // One particle is sent per new level, and only during PREPARE. In WAR the text is
        // refreshed directly.
        if (MonthlyLevelManager.Instance.NewLevelCount > 0 &&
            currentPhase == Phase.PREPARE)
        {
            PlayPointsEffect(MonthlyLevelManager.Instance.NewLevelCount);
        }
        else
        {
            UpdatePointsText();
        }
    }

    private void PlayPointsEffect(int particleCount)
    {
        ToggleBlock(true);

        effect.ParticlePool = ObjectPoolManager.Instance.GetPool("JadeParticle");
        effect.explosionForce = 200f;
        effect.particleAmount = particleCount;
        effect.particleDestination = pointsText.transform;
        effect.transform.position = effectTransform.position;

        effect.PlayEffect(() =>
        {
            jadeProgressBarUi.ClearNewLevels();
            UpdatePointsText();
            ToggleBlock(false);
        });
    }

    private void UpdatePointsText()
    {
        // Levels not yet animated are subtracted, so the particles appear to deliver them. With 5
        // points and 2 new levels the text reads 3 until the effect finishes. A total of zero or
        // less shows an empty label.
        float newPoints = MonthlySkillManager.Instance.SkillPoints - MonthlyLevelManager.Instance.NewLevelCount;
        if (newPoints > 0)
        {
            pointsText.SetText(newPoints.ToString());
        }
        else
        {
            pointsText.SetText(string.Empty);
        }
    }

    private void CheckFreeSkillPoint()
    {
        if (currentPhase == Phase.PREPARE &&
            !KingMountManager.Instance.HasKingMount &&
            MonthlySkillManager.Instance.MonthlyCollectedSkillPoints == 0)
        {
            MonthlySkillManager.Instance.AddSkillPoints(1);
            PlayPointsEffect(1);
            //count event skillpoint
            AnalyticsManager.SendDesignEvent(
                    $"Events:{MonthlySkillManager.Instance.CurrentUniqueEventCode}:Collected:{MonthlySkillManager.Instance.MonthlyCollectedSkillPoints.ToString("D3")}")
                ;
        }
    }

    #region Contents Update

    private void UpdatePhaseState()
    {
        var newPhase = currentPhase;
        // PREPARE lasts while MONTHLY_GENE is active. Any other state, including neither event
        // running, is treated as WAR.
        if (EventsManager.Instance.CheckIsEventActive("MONTHLY_GENE", false))
        {
            newPhase = Phase.PREPARE;
        }else 
        {
            newPhase = Phase.WAR;
        }
        currentPhase = newPhase;

        // hasJoinedEvent must be set before UpdatePhaseDependencies. The phase text, info text and
        // time-left string IDs all branch on it.
        hasJoinedEvent = CheckIfEligible();

        UpdatePhaseDependencies();
    }

    private void UpdatePhaseDependencies()
    {
        UpdatePhaseText();
        UpdateRemainingTime();
        UpdatePhaseUi();
        UpdatePhaseObjects();
    }

    private void UpdatePhaseObjects()
    {
        if (currentPhase == Phase.PREPARE) 
        {
            //조각 모으기
            //버튼 활성화
            buyScarabButton.gameObject.SetActiveWithCheck(true);
            // These overwrite the field defaults each time the phase is updated. PREPARE uses 0.4
            // s both ways; WAR uses the door duration in and 0.5 s out.
            enterBoardTime = 0.4f;
            leaveBoardTime = 0.4f;
        }
        else if (currentPhase == Phase.WAR)
        {
            //버튼 비활성화
            buyScarabButton.gameObject.SetActiveWithCheck(false);
            enterBoardTime = OPENCLOSEDOORDURATION;
            leaveBoardTime = 0.5f;
        }
    }

    private void UpdatePhaseText()
    {
        if (currentPhase == Phase.PREPARE)
        {
            phaseText.gameObject.SetActiveWithCheck(true);
            phaseText.SetText(Language.Get(TEXTID_PHASE1, "Game"));
            phaseText.color = color_phase1;
            infoTextTitle.SetText(Language.Get(TEXTID_INFOTITLE_PHASE1, "Game"));
            infoTextDesc.SetText(Language.Get(TEXTID_INFODESC_PHASE1, "Game"));
        }
        else if (currentPhase == Phase.WAR)
        {
            if (hasJoinedEvent == true)
            {
                phaseText.SetText(Language.Get(TEXTID_PHASE2, "Game"));
                phaseText.color = color_phase2;
                infoTextTitle.SetText(Language.Get(TEXTID_INFOTITLE_PHASE2, "Game"));
                infoTextDesc.SetText(Language.Get(TEXTID_INFODESC_PHASE2, "Game"));
            }
            else
            {
                infoTextTitle.SetText(Language.Get(TEXTID_INFOTITLE_LOCKED, "Game"));
                infoTextDesc.SetText(Language.Get(TEXTID_INFODESC_LOCKED, "Game"));
            }
            // In WAR the phase label shows only for joined players. Others see the locked info
            // texts and no phase label.
            phaseText.gameObject.SetActiveWithCheck(hasJoinedEvent);
        }
    }

    private void UpdateRemainingTime()
    {
        EventsManager.Event currentEvent;
        switch (currentPhase)
        {
            case Phase.PREPARE:
                currentEvent = EventsManager.Instance.GetEventByEventCode("MONTHLY_GENE");
                break;
            case Phase.WAR:
                currentEvent = EventsManager.Instance.GetEventByEventCode("MONTHLY");
                break;
            default:
                currentEvent = EventsManager.Instance.GetEventByEventCode("MONTHLY_GENE");
                break;
        }

        // Remaining seconds run from server UTC time to the end date of the event for the current
        // phase. A negative result shows the expired string.
        timeRemaining = currentEvent.endDate.Subtract(TimeManager.Instance.ServerUtcTime).TotalSeconds;
        UpdateTimeLeft();
    }

    private void UpdatePhaseUi()
    {
        if (currentPhase == Phase.PREPARE)
        {
            jadeProgressBarUi.gameObject.SetActiveWithCheck(true);
        }
        else if (currentPhase == Phase.WAR)
        {
            jadeProgressBarUi.gameObject.SetActiveWithCheck(false);
        }

        // The trigger shows for a summon (WAR, points, no mount) or a seal (no points, mount
        // present, any phase). The back button is disabled while the trigger waits for a tap.
        if (MonthlySkillManager.Instance.MonthlyCollectedSkillPoints > 0 &&
            !KingMountManager.Instance.HasKingMount&&
            currentPhase == Phase.WAR)
        {
            silhouette.gameObject.SetActiveWithCheck(false);
            scarabTriggerButton.gameObject.SetActiveWithCheck(true);
            UIManager.Instance.IsBackButtonEnabled = false;
        }else if (MonthlySkillManager.Instance.MonthlyCollectedSkillPoints == 0 &&
                  KingMountManager.Instance.HasKingMount)
        {
            silhouette.gameObject.SetActiveWithCheck(true);
            scarabTriggerButton.gameObject.SetActiveWithCheck(true);
            UIManager.Instance.IsBackButtonEnabled = false;
        }
        else
        {
            if (KingMountManager.Instance.HasKingMount)
            {
                silhouette.gameObject.SetActiveWithCheck(true);
            }
            else
            {
                silhouette.gameObject.SetActiveWithCheck(false);
            }
            scarabTriggerButton.gameObject.SetActiveWithCheck(false);
        }
    }

    #endregion 

    #region InfoToggle

    // Info Button Click
    void InfoButtonHandler()
    {
        if (!isInfoContentOpen)
        {
            InfoToggle(true);
        }
        else
        {
            InfoToggle(false);
        }
    }


    // Story Info Button Click
    private void StoryInfoButtonHandler()
    {
        // Opening the story info closes the plain info, so at most one panel is open.
        if (!isStoryInfoContentOpen)
        {
            InfoToggle(false);
            StoryInfoToggle(true);
            isStoryInfoContentOpen = true;
        }
        else
        {
            StoryInfoToggle(false);
            isStoryInfoContentOpen = false;
        }
    }

    // Close Story Info Button Click
    private void CloseStoryInfo()
    {
        StoryInfoToggle(false);
        isStoryInfoContentOpen = false;
    }

    #endregion

    #region Toggle Screen

    private void ToggleJadeScreenUI(bool isActive, bool skipTween = false)
    {
        containerForAnim.SetActive(isActive);
        ToggleAllInfo(false);
        if (!skipTween) DOTweenUtils.DOToAlpha(jadeShadow, isActive ? 1 : 0, 0.1f);
        if (isActive) UpdateSkillProgress();
    }

    private void ToggleJadeUIComponents(bool isActive)
    { 
        ToggleUIOnBeetle(isActive);
        infoButton.gameObject.SetActiveWithCheck(isActive);
        storyInfoButton.gameObject.SetActiveWithCheck(isActive);
        ToggleAllInfo(false);
        phaseText.gameObject.SetActiveWithCheck(isActive);
        timeleftText.gameObject.SetActiveWithCheck(isActive);
        closeButton.gameObject.SetActiveWithCheck(isActive);
        buyScarabButton.gameObject.SetActiveWithCheck(isActive);
        jadeProgressBarUi.gameObject.SetActiveWithCheck(isActive);
        enterBingoButton.IsEnabled = isActive;
    }

    private void ToggleUIOnBeetle(bool isActive)
    {
        pointsText.gameObject.SetActiveWithCheck(isActive);
        waitForTapEffectObject.SetActiveWithCheck(isActive);
    }

    private void ToggleBingoScreenUI(bool isActive)
    {
        bingoContent.IsEnabled = isActive;
        DOTweenUtils.DOToAlpha(bingoShadow, isActive ? 1 : 0, 0.1f);
    }

    #endregion

    #region OpenClosePopup Animation

    void PlayOpenDoorSequence()
    {
        // isRunningAnimation stays true until OnComplete. The close, back and enter handlers all
        // return early until then.
        isRunningAnimation = true;
        UiScreen = Screen.BINGO;
        ToggleBlock(true);
        ToggleJadeScreenUI(false);
        ToggleBingoScreenUI(true);
        ToggleBingoTopTile(true);
        // The jade top tile fades over 1 s while the bingo tile appears at once.
        ToggleJadeTopTile(false, 1f);

        var sequence = DOTween.Sequence();
        sequence.AppendCallback(() => MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.DOOR_OPEN_CLOSE, isLoop:false, volume:1));
        // The doors, centre piece and mount all start at 0 and move 1200 units over 0.6 s. The
        // Join attaches the mount to the centre-piece tween's start time.
        sequence.Insert(0f, doorLeft.transform.DOLocalMoveX(-1200, OPENCLOSEDOORDURATION));
        sequence.Insert(0f, doorRight.transform.DOLocalMoveX(1200, OPENCLOSEDOORDURATION));
        sequence.Insert(0f, centerPieceParent.transform.DOLocalMoveX(-1200, OPENCLOSEDOORDURATION));
        sequence.Join(MonoSingleton<KingMountManager>.Instance.KingMountTransform.DOLocalMoveX(-1200, OPENCLOSEDOORDURATION));
        // The ease applies to the sequence as a whole, not to each tween.
        sequence.SetEase(Ease.InCubic);
        sequence.OnComplete(()=>
        {
            ToggleJadeScreenUI(false, false);
            ToggleBlock(false);
            isRunningAnimation = false;
        });
    }

    /// <summary>
    /// With closeAll, the jade screen is not restored and its shadow fades out instead. The
    /// callback runs after the flags are reset.
    /// </summary>
    private void PlayCloseDoorSequence(bool closeAll = false, Action callback = null)
    {
        isRunningAnimation = true;
        UiScreen = Screen.ANCIENTSCARAB;
        ToggleBlock(true);
        DOTweenUtils.DOToAlpha(jadeShadow, 1, 0.1f);
        ToggleBingoTopTile(false, 0.1f);
        ToggleJadeTopTile(true, 0.1f);

        PlayCloseDoorSequence().OnComplete(()=>
        {
            if (!closeAll)
            {
                ToggleJadeScreenUI(true, true);
            }
            else
            {
                DOTweenUtils.DOToAlpha(jadeShadow, 0, 0.1f);
            }
            ToggleBingoScreenUI(false);
            ToggleBlock(false);
            isRunningAnimation = false;
            callback?.Invoke();
        });
    }

    /// <summary>
    /// This overload only builds the tween and changes no flags or screens, so LeavePopupRoutine
    /// can await it.
    /// </summary>
    Sequence PlayCloseDoorSequence()
    {
        var sequence = DOTween.Sequence();
        sequence.AppendCallback(() => MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.DOOR_OPEN_CLOSE, isLoop:false, volume:1));
        sequence.Insert(0f, doorLeft.transform.DOLocalMoveX(0, OPENCLOSEDOORDURATION));
        sequence.Insert(0f, doorRight.transform.DOLocalMoveX(0, OPENCLOSEDOORDURATION));
        sequence.Insert(0f, centerPieceParent.transform.DOLocalMoveX(0, OPENCLOSEDOORDURATION));
        sequence.Join(MonoSingleton<KingMountManager>.Instance.KingMountTransform.DOLocalMoveX(0, OPENCLOSEDOORDURATION));
        sequence.SetEase(Ease.InOutCubic);
        return sequence;
    }

    IEnumerator EnterJadeScreenRoutine()
    {
        isRunningAnimation = true;
        UiScreen = Screen.ANCIENTSCARAB;
        ToggleBingoScreenUI(false);
        ToggleBlock(true);
        // The board starts below the screen at y -2400. It slides to 0 over enterBoardTime, which
        // is 0.4 s in PREPARE and 0.6 s in WAR.
        animateContainer.transform.SetPositionY(-2400);
        Sequence kingMountSwitchSeq = null;
        if (MonoSingleton<KingMountManager>.Instance.HasKingMount)
        {
            if (MonoSingleton<UIManager>.Instance.CheckIsMenuOpen())
            {
                MonoSingleton<UIManager>.Instance.HideMenu();
            }
            if (MonoSingleton<KingMountManager>.Instance.IsAttacking)
            {
                // An attacking mount is paused before the switch sequence is built, so the entry
                // waits for the pause to finish.
                yield return MonoSingleton<KingMountManager>.Instance.Pause();
            }
            if (currentPhase == Phase.WAR)
            {
                // Created before the board slides but awaited only after it, so the mount switch
                // plays alongside the slide.
                kingMountSwitchSeq = MonoSingleton<KingMountManager>.Instance.SwitchToUiSequence();
            }
        }
        ToggleShadow(true, 0.5f);
        ToggleUIOnBeetle(false);

        // Before a seal, the mount is snapped into its UI pose by completing its sequences at
        // once. It is then placed at x 0, y -2400 so it rises with the board.
        if (MonoSingleton<KingMountManager>.Instance.HasKingMount && MonoSingleton<MonthlySkillManager>.Instance.MonthlyCollectedSkillPoints == 0)
        {
            MonoSingleton<KingMountManager>.Instance.IsKingMountActive = true;
            MonoSingleton<KingMountManager>.Instance.ToggleKingCrabVisible(false);
            MonoSingleton<KingMountManager>.Instance.ToggleMountLightningPoints(false);
            MonoSingleton<KingMountManager>.Instance.SwitchToUiSequence().Complete(true);
            MonoSingleton<KingMountManager>.Instance.LandSequence().Complete(true);
            MonoSingleton<KingMountManager>.Instance.ShellSequence(false).Complete(true);
            MonoSingleton<KingMountManager>.Instance.KingMountTransform.SetPositionX(0);
            MonoSingleton<KingMountManager>.Instance.KingMountTransform.SetPositionY(-2400);
            MonoSingleton<KingMountManager>.Instance.KingMountTransform.DOMoveY(0, enterBoardTime);
        }

        MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.DOOR_OPEN_CLOSE, isLoop:false);
        yield return animateContainer.transform.DOMoveY(0, enterBoardTime).WaitForCompletion();
        if (kingMountSwitchSeq != null)
        {
            yield return kingMountSwitchSeq.WaitForCompletion();
            yield return MonoSingleton<KingMountManager>.Instance.LandSequence().WaitForCompletion();
        }
        ToggleBlock(false);
        ToggleJadeScreenUI(true, false);
        ToggleUIOnBeetle(true);
        CheckFreeSkillPoint();
        instructionText.gameObject.SetActive(true);
        // The game stays paused while the popup is up. LeavePopupRoutine resumes it.
        MonoSingleton<GameManager>.Instance.PauseGame();
        isRunningAnimation = false;
        yield return 0;
    }

    protected override void CloseButtonClickHandler()
    {
        // Closing is ignored mid-animation, so a close cannot interrupt the entry or door tweens.
        if (isRunningAnimation)
        {
            return;
        }
        base.CloseButtonClickHandler();
    }

    IEnumerator RunWhenAnimationFinishes(Action action)
    {
        yield return new WaitUntil(()=> !isRunningAnimation);
        action?.Invoke();
    }

    // ReSharper disable once InconsistentNaming
    IEnumerator LeavePopupRoutine(Action onComplete = null)
    {
        isRunningAnimation  = true;
        ToggleBlock(true);
        ToggleAllInfo(false);
        ToggleUIOnBeetle(false);
        // An open bingo board has its doors closed first, so the jade screen is what slides away.
        if (UiScreen == Screen.BINGO)
        {
            yield return PlayCloseDoorSequence().WaitForCompletion();
        }
        else
        {
            UiScreen = Screen.ANCIENTSCARAB;
        }

        if (MonoSingleton<KingMountManager>.Instance.HasKingMount)
        {
            if (currentPhase == Phase.WAR)
            {
                yield return MonoSingleton<KingMountManager>.Instance.kingMount.FlySequence().WaitForCompletion();
            }
        }

        ToggleShadow(false,0.5f);
        // The game resumes before the board slides down. The block is lifted before the slide
        // ends, so input is accepted during the slide.
        MonoSingleton<GameManager>.Instance.ResumeGame();
        var boardTween = animateContainer.transform.DOMoveY(-2300, leaveBoardTime);
        MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.DOOR_OPEN_CLOSE, isLoop:false, volume:1);
        ToggleBlock(false);
        yield return boardTween.WaitForCompletion();
        // The mount returns to gameplay only after the board has left the screen.
        if (MonoSingleton<KingMountManager>.Instance.HasKingMount && currentPhase == Phase.WAR)
        {
            yield return MonoSingleton<KingMountManager>.Instance.SwitchToGameSequence().WaitForCompletion();
            MonoSingleton<KingMountManager>.Instance.InstantResume();
        }
        isRunningAnimation = false;
        onComplete?.Invoke();
        yield return 0;
    }

    #endregion

    private void ToggleBlock(bool isActive)
    {
        block.SetActive(isActive);
    }

    void BackToJadeButtonHandler()
    {
        if (isRunningAnimation)
        {
            return;
        }
        PlayCloseDoorSequence(false, null);
    }

    void EnterBingoScreenButtonHandler()
    {
        if (isRunningAnimation)
        {
            return;
        }
        PlayOpenDoorSequence();
    }

    private void ToggleAllInfo(bool active)
    {
        InfoToggle(active);
        StoryInfoToggle(active);
    }

    private void InfoToggle(bool active)
    {
        infoContent.gameObject.SetActive(active);
        // The toggle sprite is disabled while its content is open.
        infoButton.buttonToggleSprite.IsEnabled = !active;
        isInfoContentOpen = active;
    }
    
    public void ShowStoryInfoContent()
    {
        ToggleAllInfo(false);
        StoryInfoToggle(true);
    }

    private void StoryInfoToggle(bool active)
    {
        storyInfoContent.gameObject.SetActive(active);
        storyInfoButton.buttonToggleSprite.IsEnabled = !active;
        isStoryInfoContentOpen = active;
    }


    #region TimeChecker : Check time

    private void UpdateTimeLeft()
    {
        string timeString = string.Empty;
        if (!TimeManager.Instance.IsServerTimeSync)
        {
            timeString = TimeErrorString();
        }
        else if (timeRemaining > 0 )
        {
            timeString = SecondsToHourMinutesStringCustom(timeRemaining);
        }else
        {
            timeString = TimeErrorString();
        }

        timeleftText.SetText(timeString);
        phaseTimeBingoBoard.SetText(timeString);
    }
    
    public string TimeErrorString()
    {
        string textID = string.Empty;
        string hoursString = "";
        string minString = "";
        string secString = "";
        if (!TimeManager.Instance.IsServerTimeSync)
        {
            string noTime = @"--";
            secString = noTime;
            minString = noTime;
            hoursString = noTime;
        }
        else
        {
            hoursString = "0";
            minString = "00";
            secString = "00";
            
        }
        
        if (currentPhase == Phase.PREPARE)
        {
            textID = TEXTID_TIMELEFT_PHASE1_NUMBERS;
        }
        else if (currentPhase == Phase.WAR)
        {
            textID = hasJoinedEvent ? TEXTID_TIMELEFT_PHASE2_NUMBERS : TEXTID_TIMELEFT_LOCKED_NUMBERS;
        }

        // Arguments follow the numbers format used by SecondsToHourMinutesStringCustom: hours,
        // minutes, seconds, number colour, word colour. Unsynced time shows "--" in every slot;
        // synced but expired time shows 0:00:00.
        return string.Format(Language.Get(textID, "Game"),
            hoursString,
            minString,
            secString,
            MonoSingleton<ColorSettingManager>.Instance.uiStatHighlightColor.ToTk2dTextColorCode(),
            Color.white.ToTk2dTextColorCode());
    }

    public string SecondsToHourMinutesStringCustom(double seconds)
    {
        var phase = currentPhase;
        string numberColor = MonoSingleton<ColorSettingManager>.Instance.uiStatHighlightColor.ToTk2dTextColorCode();
        string wordsColor = Color.white.ToTk2dTextColorCode();
        string textID = string.Empty;
        // hoursPassed is the total hour count, not hours within a day. At 5000 s this gives hours
        // 1, minutes floor(1400/60)=23 and seconds 5000-3600-1380=20, so 1:23:20. At 90000 s it
        // gives 25 hours rather than 1 day 1 hour.
        Double daysPassed = Math.Floor(seconds / (24 * 3600));
        Double hoursPassed = Math.Floor(seconds / 3600);
        Double minPassed = Math.Floor((seconds - (hoursPassed * 3600)) / 60);
        Double secPassed = Math.Floor(seconds - ((hoursPassed * 3600)) - (minPassed * 60));

        // From 72 hours up, the words format shows days plus the leftover hours. At 280000 s, days
        // = 3 and total hours = 77, so it shows 3 days 5 hours. The words strings take four
        // arguments, while the numbers strings take five.
        if (hoursPassed >= 24 * 3)
        {
            if (currentPhase == Phase.PREPARE)
            {
                textID = TEXTID_TIMELEFT_PHASE1_WORDS;
            }
            else if (currentPhase == Phase.WAR)
            {
                textID = hasJoinedEvent ? TEXTID_TIMELEFT_PHASE2_WORDS : TEXTID_TIMELEFT_LOCKED_WORDS;
            }
            var hours = hoursPassed - daysPassed * 24;

            if (hours < 0) hours = 0;
            return string.Format(Language.Get(textID, "Game"),
                daysPassed, hours, numberColor, wordsColor);
        }

        if (currentPhase == Phase.PREPARE)
        {
            textID = TEXTID_TIMELEFT_PHASE1_NUMBERS;
        }
        else if (currentPhase == Phase.WAR)
        {
            textID = hasJoinedEvent ? TEXTID_TIMELEFT_PHASE2_NUMBERS : TEXTID_TIMELEFT_LOCKED_NUMBERS;
        }
        return string.Format(Language.Get(textID, "Game"),
                   string.Format(@"{0:0}", hoursPassed),
                   string.Format(@"{0:00}", minPassed),
                   string.Format(@"{0:00}", secPassed), numberColor, wordsColor)
            ;
    }
    #endregion

    protected override void OverlayClickHandler()
    {
        base.OverlayClickHandler();
        OnOverlayClick();
    }

    public void OnOverlayClick()
    {
        ToggleAllInfo(false);
        bingoContent.OnOverlayClick();
    }

    public void ToggleShadow(bool isActive, float fadeDuration = 1f)
    {
        var alpha = (isActive ? 1 : 0);
        // Durations of 0.001 s or less set alpha at once instead of tweening. The overlay always
        // gets half the alpha of the other shadow renderers.
        if (fadeDuration > 0.001)
        {
            shadowSliceOverlay.DOToAlpha(alpha/2f, fadeDuration);
            for (var i = 0; i < shadowRenderers.Length; i++)
            {
                shadowRenderers[i].DOToAlpha(alpha, fadeDuration);
            }
        }
        else
        {
            shadowSliceOverlay.SetAlpha(alpha/2f);
            for (var i = 0; i < shadowRenderers.Length; i++)
            {
                shadowRenderers[i].SetAlpha(alpha);
            }
        }
    }
    
    private void ToggleJadeTopTile(bool isActive, float duration = 0f)
    {
        // Earlier fades are killed so rapid toggles do not fight over alpha.
        jadeTopTile.DOKill();
        jadeTopTile.DOToAlpha((isActive ? 1 : 0), duration);
        // This needs at least two entries in shadowRenderers.
        shadowRenderers[1].transform.DOLocalMoveZ(isActive?-0.9f:-0.01f, duration);
    }

    private void ToggleBingoTopTile(bool isActive, float duration = 0f)
    {
        bingoTopTile.DOKill();
        bingoTopTile.DOToAlpha((isActive ? 1 : 0), duration);
    }

    private void ToggleBuyScarabPopup(bool isActive)
    {
        // The buy popup reference is fetched once and reused.
        if (buyPopupRef == null)
        {
            buyPopupRef = MonoSingleton<PopUpManager>.Instance.GetPopUp(PopUpManager.PopUpType.EVENTBUG_BURSTSPAWN);
        }
        if (isActive)
        {
            // Without server event data, the internet-required popup is shown instead of the
            // offer.
            if (MonoSingleton<EventsManager>.Instance.IsEventLoadedFromServer)
            {
                MonoSingleton<PopUpManager>.Instance.ShowPopUp(PopUpManager.PopUpType.EVENTBUG_BURSTSPAWN, false);
                // BringToFront keeps the offer above this popup.
                buyPopupRef.BringToFront();
            }
            else
            {
                MonoSingleton<PopUpManager>.Instance.ShowPopUp(PopUpManager.PopUpType.INTERNET_REQUIRED, false);
            }
        }
        else
        {
            MonoSingleton<PopUpManager>.Instance.HidePopUp(PopUpManager.PopUpType.EVENTBUG_BURSTSPAWN, false);
        }
    }

    private void OpenBuyScarabPopup()
    {
        ToggleBuyScarabPopup(true);
    }

    private void CloseBuyScarabPopup()
    {
        ToggleBuyScarabPopup(false);
    }

    public override void HidePopUp(bool isSilent = false)
    {
        // Hiding waits for any running animation, then plays the leave routine, and only then
        // hides the base.
        StartCoroutine(RunWhenAnimationFinishes(() =>
        {
            StartCoroutine(LeavePopupRoutine(() => base.HidePopUp(true)));
        }));
    }
    
    private void PlaySummonJadeBeetleSequence(TweenCallback onCompleteHandler = null)
    {
        DOTween.Sequence()
            .AppendCallback(() => MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.AWAKEN_RUMBLE))
            .Append(framePieceCenterHolderTransform.DOShakePosition(1.5f,
                new Vector3(15, 15, 0),
                40))
            .AppendCallback(() => {
                MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.AWAKEN);
                summonScarabEffect.Play();
                silhouette.gameObject.SetActiveWithCheck(true);
                KingMountManager.Instance.IsKingMountActive = true;
                KingMountManager.Instance.ResetAttackSkillCooldown();
                KingMountManager.Instance.SwitchToUiSequence().Complete(true);
            })
            .Append(
                KingMountManager.Instance.KingMountTransform.DOScale(Vector3.one * 0.3f, 0.2f)
                    .From()
                    .SetEase(Ease.OutCubic)
            )
            .AppendInterval(1.5f)
            .Append(KingMountManager.Instance.LandSequence())
            .OnComplete(onCompleteHandler);
    }
    
    private void PlayUnsummonJadeBeetleSequence(TweenCallback onCompleteHandler = null)
    {
        // += runs CheckFreeSkillPoint after the caller's handler. By then HasKingMount is already
        // false from the callback below, so a free point can be granted straight after sealing.
        onCompleteHandler += CheckFreeSkillPoint;
        DOTween.Sequence()
            .AppendCallback(() => {
                silhouette.gameObject.SetActiveWithCheck(false);
                MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.HIBERNATE);
            })
            .Append(MonoSingleton<KingMountManager>.Instance.DissolveMountSequence(2))
            .AppendCallback(() => {
                KingMountManager.Instance.HasKingMount = false;
                KingMountManager.Instance.ToggleKingCrabVisible(true);
                KingMountManager.Instance.ToggleMountLightningPoints(true);
            })
            .OnComplete(onCompleteHandler);
    }

    private void SwitchInstructionText(bool isSummon)
    {
        if (isSummon)
        {
            instructionText.SetText(Language.Get(TEXTID_SUMMON_TEXT, "Game"));
        }
        else
        {
            instructionText.SetText(Language.Get(TEXTID_UNSUMMON_TEXT, "Game"));
        }
    }
}
