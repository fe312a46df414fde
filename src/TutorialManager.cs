using System;
using System.Collections;
using DG.Tweening;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// Singleton that runs the one-time tutorials. Each Has* flag is set once its tutorial has run (or
/// been skipped) and is saved. Only one guided tutorial should drive the arrow and overlay at a
/// time; isTutorialRunning is the gate for that.
/// </summary>
public class TutorialManager : MonoSingleton<TutorialManager>, ISaveGameDataHandler
{
    /// <summary>
    /// This name picks the localisation sheet and is also the key this manager's save data is
    /// registered under, so renaming it changes both.
    /// </summary>
    private const string LOCALIZATION_SHEET_NAME = "Tutorial";

    #region //////////// PUBLIC VARIABLES ////////////

    //Tutorial Arrow
    public Transform tutorialArrowTransform;
    public Transform tutorialArrowTransform2;
    public GameObject tutorialOverlay;
    public GameObject tutorialOverlay2;

    //Tutorial PopUp Icons
    public tk2dSpriteData tutorialFirstCrabPopUpIcon;
    public tk2dSpriteData tutorialFirstQueenPopUpIcon;
    public tk2dSpriteData tutorialFirstPowerUpPopUpIcon;
    public tk2dSpriteData tutorialBossTimerPopUpIcon;
    public tk2dSpriteData tutorialRelicPopUpIcon;
    public tk2dSpriteData tutorialFairyPopUpIcon;
    public tk2dSpriteData tutorialPrestigePopUpIcon;
    public tk2dSpriteData tutorialFirstEvolutionPopUpIcon;
    public tk2dSpriteData tutorialFirstTalentPopUpIcon;
    public tk2dSpriteData tutorialGiftMassiveGoldPopUpIcon;
    public tk2dSpriteData tutorialFirstSkillPointPopUpIcon;
    public tk2dSpriteData tutorialFirstCrystalPopUpIcon;
    public tk2dSpriteData tutorialTournamentPopUpIcon;
    public tk2dSpriteData tutorialCoopPopUpIcon;

    [Space(1)]
    [Header("Jade")]
    public tk2dSpriteData tutorialJadePopUpIcon1;
    public tk2dSpriteData tutorialJadePopUpIcon2;
    public tk2dSpriteData tutorialJadePopUpIcon3;

    [Space(1)]

    //Other UI
    public WaitForTapEffect waitForTapEffect;

    //UI Buttons
    public Transform openSettingsMenuButton;
    public Transform openUpgradeMenuButton;
    public Transform openSkillTreeButton;
    public tk2dUIItem upgradeFirstCrabButtonUiItem;
    public Transform openQueenTabButton;
    public Transform openPowerUpTabButton;
    public tk2dUIItem prestigeButton;
    public Transform openShopTabButton;
    public Transform artifactsTabButton;
    public Transform tournamentSideButton;

    #endregion

    #region //////////// PRIVATE VARIABLES ////////////

    private bool isTutorialRunning = false;
    private bool isTriggered = false;

    #endregion

    #region //////////// PROPERTIES ////////////

    //Version 1
    public bool HasStartedGame { get; private set; }
	public bool HasUpgradedFirstCrab { get; private set; }
	public bool HasUpgradedTenCrab { get; private set; }
	public bool HasUnlockedFirstQueen { get; private set; }
	public bool HasUnlockedFirstPowerUp { get; private set; }
	public bool HasFirstBossTimerExpired { get; private set; }
	public bool HasFirstRelic { get; private set; }
    public bool HasFirstFairy { get; private set; }

    //Version 2
    public bool HasFirstPrestige { get; private set; }
	public bool HasFirstPrestigeCompleted { get; private set; }

    //Version 3
    public bool HasFirstEvolution { get; private set; }
    public bool HasFirstTalent { get; private set; }

    //Version 4
    public bool HasGiftedMassiveGold { get; private set; }

    //Version 5
    public bool HasFirstCrystal { get; private set; }

    //Version 6
    public bool HasEnteredSkillTree { get; private set; }

    //Version 7
    public bool HasFirstTournamentAvailable { get; private set; }
    public bool HasFirstTournamentJoined { get; private set; }

    //Version 10
    public bool HasRemindVipSubscription { get; private set; }

    //Version 11
    public bool HasGeneLabUnlocked { get; private set; }

    //Version 27
    public bool HasCoopUnlocked { get; private set; }

    //Version 40
    public bool HasDailyDungeonUnlocked { get; private set; }

    //Version 41
    public bool HasFirstDailyDungeon { get; private set; }

    //Version 47
    public bool HasFirstMonthlyEventAvailable { get; private set; }
    #endregion

    #region //////////// FUNCTIONS ////////////

    protected override void init()
    {
        base.init();

        Init();
    }

    private void Init()
    {
        // Arrows and overlays start hidden. Each tutorial shows what it needs and hides it again
        // at the end.
        tutorialArrowTransform.gameObject.SetActive(false);
        tutorialArrowTransform2.gameObject.SetActive(false);
        tutorialOverlay.SetActive(false);
        tutorialOverlay2.SetActive(false);
    }

    /// <summary>
    /// Attaches a condition handler for every flag that is still false. PostLoadChecking later
    /// removes the ones a loaded save has set, and each handler also detaches itself on its next
    /// call once its flag is true.
    /// </summary>
    public void Load()
    {
        SaveGameSystem.Instance.RegisterSaveGameData(LOCALIZATION_SHEET_NAME, this);

        //Version 1
        if (!HasStartedGame)
        {
            GameManager.Instance.OnIntroComplete += CheckHasStartedGame;
        }

        if (!HasUpgradedFirstCrab)
        {
            PlayerSystem.Instance.OnDisplayedGoldUpdated += CheckUpgradedFirstCrabCondition;
        }

        if (!HasUpgradedTenCrab)
        {
            PlayerSystem.Instance.OnProgressUpdated += CheckUpgradedTenCrabCondition;
        }

        if (!HasUnlockedFirstQueen)
        {
            PlayerSystem.Instance.OnDisplayedGoldUpdated += CheckUnlockedFirstQueenCondition;
        }

        if (!HasUnlockedFirstPowerUp)
        {
            PlayerCreatureSystem.Instance.OnCreatureLevelUpgraded += CheckUnlockedFirstPowerUpCondition;
            PlayerSystem.Instance.OnDisplayedGoldUpdated += CheckUnlockedFirstPowerUpCondition;
        }

        if (!HasFirstBossTimerExpired)
        {
            MonsterSystem.Instance.OnBossTimerExpired += CheckFirstBossTimeExpired;
        }

        if (!HasFirstRelic)
        {
            PlayerSystem.Instance.OnDisplayedRelicsUpdated += CheckFirstRelic;
        }

        if (!HasFirstPrestige)
        {
            PlayerCreatureSystem.Instance.OnCreatureLevelUpgraded += CheckFirstPrestige;
        }

        if (!HasFirstEvolution)
        {
            PlayerCreatureSystem.Instance.OnCreatureLevelUpgraded += CheckFirstEvolutionCondition;
        }

        if (!HasFirstTalent)
        {
            for (int i = 0; i < PowerUpManager.Instance.powerUps.Length; ++i)
            {
                PowerUpManager.Instance.powerUps[i].OnUpgraded += CheckFirstTalentCondition;
            }
        }

        if (!HasGiftedMassiveGold)
        {
            GameManager.Instance.OnLeaveBoss += CheckGiftedMassiveGoldCondition;
        }

        if (!HasFirstCrystal)
        {
            CrystalManager.Instance.OnCrystalAcquired += CheckFirstCrystal;
        }

        if (!HasEnteredSkillTree)
        {
            SkillTreeManager.Instance.OnShown += CheckEnteredSkillTree;
        }

        if (!HasFirstTournamentAvailable)
        {
            TournamentManager.Instance.OnTournamentTimeUpdated += CheckFirstTournamentAvailable;
        }

        if (!HasFirstTournamentJoined)
        {
            TournamentManager.Instance.OnJoinTournament += CheckFirstTournamentJoined;
        }

        if (!HasCoopUnlocked)
        {
            PlayerSystem.Instance.OnProgressUpdated += CheckCoopModeUnlocked;
        }

        if (!HasDailyDungeonUnlocked)
        {
            PlayerSystem.Instance.OnProgressUpdated += CheckDailyDungeonUnlocked;
        }

        if (!HasFirstDailyDungeon)
        {
            DailyDungeonManager.Instance.OnComplete += CheckFirstDailyDungeon;
        }

        if (!HasFirstMonthlyEventAvailable)
        {
            PlayerSystem.Instance.OnProgressUpdated += CheckFirstMonthlyEvent;
            UIManager.Instance.ancientScarabButton.OnClick += CheckFirstMonthlyEvent;
        }
    }

    /// <summary>
    /// Re-checks conditions at the start of a session. The gold, progress and scarab events may not
    /// fire until the values change, and the conditions may already hold.
    /// </summary>
    public void StartGameCheck()
    {
        if (!HasUpgradedFirstCrab)
        {
            CheckUpgradedFirstCrabCondition();
        }

        if (!HasUnlockedFirstQueen)
        {
            CheckUnlockedFirstQueenCondition();
        }

        // The skill tree alert shows only after at least one prestige and while the tree has not
        // been entered.
        if (!HasEnteredSkillTree && PlayerSystem.Instance.PrestigeCount > 0)
        {
            UIManager.Instance.skillTreeAlertIcon.SetActive(true);
        }
        else
        {
            UIManager.Instance.skillTreeAlertIcon.SetActive(false);
        }

        if (!HasCoopUnlocked)
        {
            CheckCoopModeUnlocked();
        }

        if (!HasFirstMonthlyEventAvailable)
        {
            CheckFirstMonthlyEvent();
        }
    }

    /// <summary>
    /// Marks every guided tutorial as done without showing it. The handlers stay attached until
    /// their next call, when they see the flag and detach themselves.
    /// </summary>
    public void SkipTutorial()
    {
        HasStartedGame = true;
        HasUpgradedFirstCrab = true;
        HasUpgradedTenCrab = true;
        HasUnlockedFirstQueen = true;
        HasUnlockedFirstPowerUp = true;
        HasFirstBossTimerExpired = true;
        HasFirstRelic = true;
        HasFirstFairy = true;
        HasFirstPrestige = true;
        HasFirstEvolution = true;
        HasFirstTalent = true;
        HasGiftedMassiveGold = true;
        HasFirstCrystal = true;
        HasEnteredSkillTree = true;
        HasFirstTournamentAvailable = true;
        HasFirstTournamentJoined = true;
        HasRemindVipSubscription = true;
        HasGeneLabUnlocked = true;
        HasCoopUnlocked = true;
        HasDailyDungeonUnlocked = true;
        HasFirstDailyDungeon = true;
        // The monthly event flag is set to false here, not true, so that tutorial can still run
        // once its own conditions hold.
        HasFirstMonthlyEventAvailable = false;
    }

    /// <summary>
    /// Mirrors Load: for each flag that is true, it detaches the matching handlers. Removing a
    /// delegate that was never added is a no-op, so the two lists need not match exactly, but every
    /// handler added in Load should appear here.
    /// </summary>
    private void PostLoadChecking()
    {
        //Version 1
        if (HasStartedGame)
        {
            GameManager.Instance.OnIntroComplete -= CheckHasStartedGame;
        }

        if (HasUpgradedFirstCrab)
        {
            PlayerSystem.Instance.OnDisplayedGoldUpdated -= CheckUpgradedFirstCrabCondition;
        }

        if (HasUpgradedTenCrab)
        {
            PlayerSystem.Instance.OnProgressUpdated -= CheckUpgradedTenCrabCondition;
        }

        if (HasUnlockedFirstQueen)
        {
            PlayerSystem.Instance.OnDisplayedGoldUpdated -= CheckUnlockedFirstQueenCondition;
        }

        if (HasUnlockedFirstPowerUp)
        {
            PlayerCreatureSystem.Instance.OnCreatureLevelUpgraded -= CheckUnlockedFirstPowerUpCondition;
            PlayerSystem.Instance.OnDisplayedGoldUpdated -= CheckUnlockedFirstPowerUpCondition;
        }

        if (HasFirstBossTimerExpired)
        {
            MonsterSystem.Instance.OnBossTimerExpired -= CheckFirstBossTimeExpired;
        }

        if (HasFirstRelic)
        {
            PlayerSystem.Instance.OnDisplayedRelicsUpdated -= CheckFirstRelic;
        }

        if (HasFirstPrestige)
        {
            PlayerCreatureSystem.Instance.OnCreatureLevelUpgraded -= CheckFirstPrestige;
        }

        if (HasFirstEvolution)
        {
            PlayerCreatureSystem.Instance.OnCreatureLevelUpgraded -= CheckFirstEvolutionCondition;
        }

        if (HasFirstTalent)
        {
            for (int i = 0; i < PowerUpManager.Instance.powerUps.Length; ++i)
            {
                PowerUpManager.Instance.powerUps[i].OnUpgraded -= CheckFirstTalentCondition;
            }
        }

        if (HasGiftedMassiveGold)
        {
            GameManager.Instance.OnLeaveBoss -= CheckGiftedMassiveGoldCondition;
        }

        if (HasFirstCrystal)
        {
            CrystalManager.Instance.OnCrystalAcquired -= CheckFirstCrystal;
        }

        if (HasEnteredSkillTree)
        {
            SkillTreeManager.Instance.OnShown -= CheckEnteredSkillTree;
        }

        if (HasFirstTournamentAvailable)
        {
            TournamentManager.Instance.OnTournamentTimeUpdated -= CheckFirstTournamentAvailable;
        }

        if (HasFirstTournamentJoined)
        {
            TournamentManager.Instance.OnJoinTournament -= CheckFirstTournamentJoined;
        }

        if (HasCoopUnlocked)
        {
            PlayerSystem.Instance.OnProgressUpdated -= CheckCoopModeUnlocked;
        }

        if (HasDailyDungeonUnlocked)
        {
            PlayerSystem.Instance.OnProgressUpdated -= CheckDailyDungeonUnlocked;
        }

        if (HasFirstDailyDungeon)
        {
            DailyDungeonManager.Instance.OnComplete -= CheckFirstDailyDungeon;
        }

        if (HasFirstMonthlyEventAvailable)
        {
            PlayerSystem.Instance.OnProgressUpdated -= CheckFirstMonthlyEvent;
            UIManager.Instance.ancientScarabButton.OnClick -= CheckFirstMonthlyEvent;
        }
    }

    private void ShowTutorialArrow(Transform parent, Vector3 targetPosition, float angle, float endDistance, bool flip = false)
    {
        ShowTutorialArrow(tutorialArrowTransform, parent, targetPosition, angle, endDistance, flip);
    }

    private void ShowTutorialArrow2(Transform parent, Vector3 targetPosition, float angle, float endDistance, bool flip = false)
    {
        ShowTutorialArrow(tutorialArrowTransform2, parent, targetPosition, angle, endDistance, flip);
    }

    private void ShowTutorialArrow(Transform arrowTransform, Transform parent, Vector3 targetPosition, float angle, float endDistance, bool flip = false)
    {
        arrowTransform.SetParent(parent);
        arrowTransform.localPosition = targetPosition;
        arrowTransform.rotation = Quaternion.AngleAxis(angle, Vector3.back);
        arrowTransform.localScale = new Vector3(flip ? -1.0f : 1.0f, 1.0f, 1.0f);
        // The arrow is rotated around Vector3.back and, when flip is set, mirrored by a negative X
        // scale. This moves its tip endDistance along its own local down, so the tip follows the
        // arrow's direction. With endDistance 0 the end point is the target position itself.
        arrowTransform.position = arrowTransform.TransformPoint(Vector3.down * endDistance);

        Vector3 endPosition = arrowTransform.position;
        // The start point is 20 local units further along the arrow's local down from the end
        // point. The tween then moves back and forth between the two.
        arrowTransform.position = arrowTransform.TransformPoint(Vector3.down * 20.0f);

        arrowTransform.DOKill();
        // Tweens start when the arrow is moved back to its start point. Each loop lasts 0.2 s and
        // yoyos forever. The id is the arrow transform, so DOKill on that transform (here and in
        // HideTutorialArrow) is what stops it. The DOKill just before this keeps repeated calls
        // from stacking tweens on the same arrow.
        arrowTransform.DOLocalMove(endPosition - arrowTransform.position, 0.2f).SetRelative(true).SetEase(Ease.InOutQuad).SetLoops(-1, LoopType.Yoyo).SetId(arrowTransform);
        arrowTransform.gameObject.SetActive(true);
    }

    private void HideTutorialArrow()
    {
        HideTutorialArrow(tutorialArrowTransform);
    }

    private void HideTutorialArrow2()
    {
        HideTutorialArrow(tutorialArrowTransform2);
    }

    private void HideTutorialArrow(Transform arrowTransform)
    {
        // Detached with its world position kept, so the arrow no longer moves with, or is disabled
        // along with, the control it pointed at.
        arrowTransform.SetParent(null, true);
        arrowTransform.DOKill();
        arrowTransform.gameObject.SetActive(false);
    }

    #endregion

    #region //////////// CONDITION CHECKS ////////////

    /// <summary>
    /// Pattern for all condition handlers: while the flag is false, check the condition and maybe
    /// start the tutorial. Once it is true, detach from the event, so the check costs nothing after
    /// the tutorial.
    /// </summary>
    private void CheckHasStartedGame()
    {
        if (!HasStartedGame)
        {
            if (!isTutorialRunning)
            {
                StartCoroutine(StartTutorial_StartedGame());
            }
        }
        else
        {
            GameManager.Instance.OnIntroComplete -= CheckHasStartedGame;
        }
    }

    private void CheckUpgradedFirstCrabCondition()
	{
        if (!HasUpgradedFirstCrab)
        {
            if (!isTutorialRunning)
            {
                BigNumber firstCrabUpgradeCost = FormulaCalculations.CalculatePlayerCreatureUpgradeCost(PlayerCreatureSystem.Instance.CreatureSlots[0], 1);

                // Both the shown gold and the real gold must cover the cost. The tutorial then
                // never asks for a purchase the counter has not yet caught up with, nor one the
                // real balance cannot pay.
                if (PlayerSystem.Instance.DisplayedGold >= firstCrabUpgradeCost && (BigNumber)PlayerSystem.Instance.Gold >= firstCrabUpgradeCost)
                {
                    // The gate is set before StartCoroutine, so a second gold event in the same
                    // frame cannot start a second copy.
                    isTutorialRunning = true;
                    StartCoroutine(StartTutorial_UpgradedFirstCrab());
                }
            }
        }
        else
        {
            PlayerSystem.Instance.OnDisplayedGoldUpdated -= CheckUpgradedFirstCrabCondition;
        }
    }

    private void CheckUpgradedTenCrabCondition()
    {
        if (!HasUpgradedTenCrab)
        {
            // Shown once progress reaches 50 while the first crab is still below level 10.
            if (PlayerSystem.Instance.Progress >= 50 && PlayerCreatureSystem.Instance.CreatureSlots[0].Level < 10)
            {
                StartCoroutine(StartTutorial_UpgradedTenCrab());
            }
        }
        else
        {
            PlayerSystem.Instance.OnProgressUpdated -= CheckUpgradedTenCrabCondition;
        }
    }

    private void CheckUnlockedFirstQueenCondition()
    {
        if (!HasUnlockedFirstQueen)
        {
            if (!isTutorialRunning)
            {
                BigNumber firstQueenUpgradeCost = FormulaCalculations.CalculateAutoCreatureUpgradeCost(AutoCreatureSystem.Instance.CreatureSlots[0], 0);

                if (PlayerSystem.Instance.DisplayedGold >= firstQueenUpgradeCost && (BigNumber)PlayerSystem.Instance.Gold >= firstQueenUpgradeCost)
                {
                    isTutorialRunning = true;
                    StartCoroutine(StartTutorial_UnlockedFirstQueen());
                }
            }
        }
        else
        {
            PlayerSystem.Instance.OnDisplayedGoldUpdated -= CheckUnlockedFirstQueenCondition;
        }
    }

    private void CheckUnlockedFirstPowerUpCondition()
	{
        if (!HasUnlockedFirstPowerUp)
        {
            if (!isTutorialRunning)
            {
                if (PlayerCreatureSystem.Instance.CreatureSlots[0].Level >= PowerUpManager.Instance.powerUps[0].powerUpData.unlockLevelRequirement)
                {
                    BigNumber firstPowerUpUpgradeCost = FormulaCalculations.CalculatePowerUpUpgradeCost(PowerUpManager.Instance.powerUps[0], 1);

                    if (PlayerSystem.Instance.DisplayedGold >= firstPowerUpUpgradeCost && (BigNumber)PlayerSystem.Instance.Gold >= firstPowerUpUpgradeCost)
                    {
                        isTutorialRunning = true;
                        StartCoroutine(StartTutorial_UnlockedFirstPowerUp());
                    }
                }
            }
        }
        else
        {
            PlayerCreatureSystem.Instance.OnCreatureLevelUpgraded -= CheckUnlockedFirstPowerUpCondition;
            PlayerSystem.Instance.OnDisplayedGoldUpdated -= CheckUnlockedFirstPowerUpCondition;
        }
    }

    private void CheckFirstBossTimeExpired(Monster monster)
	{
        if (!HasFirstBossTimerExpired)
        {
            if (!isTutorialRunning)
            {
                StartCoroutine(StartTutorial_FirstBossTimerExpired());
            }
        }
        else
        {
            MonsterSystem.Instance.OnBossTimerExpired -= CheckFirstBossTimeExpired;
        }
    }

    private void CheckFirstRelic()
	{
        if (!HasFirstRelic)
        {
            if (PlayerSystem.Instance.DisplayedRelics > 0 && PlayerSystem.Instance.Relics > 0)
            {
                StartCoroutine(StartTutorial_FirstRelic());
            }
        }
        else
        {
            PlayerSystem.Instance.OnDisplayedRelicsUpdated -= CheckFirstRelic;
        }
    }

    private void CheckFirstPrestige()
	{
        if (!HasFirstPrestige)
        {
            if (PlayerCreatureSystem.Instance.GetCrabUpgradeLevel() >= FormulaSettings.Instance.gameVars.prestigeLevelRequirement)
            {
                StartCoroutine(StartTutorial_FirstPrestige());
            }
        }
        else
        {
            PlayerCreatureSystem.Instance.OnCreatureLevelUpgraded -= CheckFirstPrestige;
        }
    }

    private void CheckFirstEvolutionCondition()
    {
        if (!HasFirstEvolution)
        {
            if (!isTutorialRunning)
            {
                // If the first creature already has an evolution selected, the tutorial is marked
                // done without being shown.
                if (PlayerCreatureSystem.Instance.CreatureSlots[0].EvolutionSelections.Count > 0)
                {
                    //Was evolving, skip directly to evolved
                    HasFirstEvolution = true;
                    PlayerCreatureSystem.Instance.OnCreatureLevelUpgraded -= CheckFirstEvolutionCondition;
                }
                else if (PlayerCreatureSystem.Instance.GetCrabUpgradeLevel() >= ((PlayerCreatureSlotBaseSetting)PlayerCreatureSystem.Instance.CreatureSlots[0].BaseSetting).evolutions.tiers[0].levelRequirement)
                {
                    isTutorialRunning = true;
                    StartCoroutine(StartTutorial_FirstEvolution());
                }
            }
        }
        else
        {
            PlayerCreatureSystem.Instance.OnCreatureLevelUpgraded -= CheckFirstEvolutionCondition;
        }
    }

    private void CheckFirstTalentCondition()
	{
        if (!HasFirstTalent)
        {
            bool isTalentUnlocked = false;
            for (int i = 0; i < PowerUpManager.Instance.powerUps.Length; ++i)
            {
                if (PowerUpManager.Instance.powerUps[i].IsTalentRequirementMet)
                {
                    isTalentUnlocked = true;
                    break;
                }
            }

            if (isTalentUnlocked)
            {
                StartCoroutine(StartTutorial_FirstTalent());
            }
        }
        else
        {
            for (int i = 0; i < PowerUpManager.Instance.powerUps.Length; ++i)
            {
                PowerUpManager.Instance.powerUps[i].OnUpgraded -= CheckFirstTalentCondition;
            }
        }
	}

    private void CheckGiftedMassiveGoldCondition()
    {
        if (!HasGiftedMassiveGold)
        {
            if (!isTutorialRunning)
            {
                if (PlayerSystem.Instance.Progress >= FormulaSettings.Instance.gameVars.massiveGoldPowerUpProgressRequirement)
                {
                    isTutorialRunning = true;
                    StartCoroutine(StartTutorial_GiftedMassiveGold());
                }
            }
        }
        else
        {
            GameManager.Instance.OnLeaveBoss -= CheckGiftedMassiveGoldCondition;
        }
    }

    private void CheckUnlockedDiggingCondition(AutoCreatureSlot creatureSlot)
    {

    }

    private void CheckFirstDiggingCompleteCondition(AutoCreatureSlot creatureSlot)
    {

    }

    private void CheckFirstCrystal(CrystalData crystalData)
    {
        if (!HasFirstCrystal)
        {
            if (!isTutorialRunning)
            {
                if (CrystalManager.Instance.TotalCrystalCount > 0)
                {
                    isTutorialRunning = true;
                    StartCoroutine(StartTutorial_FirstCrystal());
                }
            }
        }
        else
        {
            CrystalManager.Instance.OnCrystalAcquired -= CheckFirstCrystal;
        }
    }

    private void CheckEnteredSkillTree()
    {
        if (!HasEnteredSkillTree)
        {
            if (!isTutorialRunning)
            {
                if (PlayerSystem.Instance.PrestigeCount > 0)
                {
                    StartCoroutine(StartTutorial_EnteredSkillTree());
                }
            }
        }
        else
        {
            SkillTreeManager.Instance.OnShown -= CheckEnteredSkillTree;
        }
    }

    private void CheckFirstTournamentAvailable()
    {
        if (!HasFirstTournamentAvailable)
        {
            if (!isTutorialRunning)
            {
                if (PlayerSystem.Instance.PrestigeCount > 0 && TournamentManager.Instance.IsTournamentAvailableForJoin && TournamentManager.Instance.CurrentPlayerStatus == TournamentManager.PlayerStatus.NotJoined)
                {
                    StartCoroutine(StartTutorial_FirstTournamentAvailable());
                }
            }
        }
        else
        {
            TournamentManager.Instance.OnTournamentTimeUpdated -= CheckFirstTournamentAvailable;
        }
    }

    private void CheckFirstTournamentJoined()
    {
        if (!HasFirstTournamentJoined)
        {
            StartCoroutine(StartTutorial_FirstTournamentJoined());
        }
        else
        {
            TournamentManager.Instance.OnJoinTournament -= CheckFirstTournamentJoined;
        }
    }

    public void CheckGeneLabUnlocked()
    {
        if (!HasGeneLabUnlocked)
        {
            if (StatisticsManager.Instance.GetStatistic(StatisticsManager.AllTimeStatisticsType.AccumulatedSkillPointsCollected) >= 50)
            {
                // The tree is opened first, because the gene lab arrow points at a button inside
                // it.
                SkillTreeManager.Instance.ShowTree();
                StartCoroutine(StartTutorial_GeneLabUnlocked());
            }
        }
    }

    public void CheckCoopModeUnlocked()
    {
        if (!HasCoopUnlocked)
        {
            if (!isTutorialRunning)
            {
                // Progress is truncated to int, so co-op unlocks from progress 751 on, or after
                // any prestige.
                if ((int)PlayerSystem.Instance.Progress > 750 || PlayerSystem.Instance.PrestigeCount > 0)
                {
                    isTutorialRunning = true;
                    StartCoroutine(StartTutorial_CoopMode());
                }
            }
        }
        else
        {
            PlayerSystem.Instance.OnProgressUpdated -= CheckCoopModeUnlocked;
        }
    }

    public void CheckDailyDungeonUnlocked()
    {
        if (!HasDailyDungeonUnlocked)
        {
            if ((int)PlayerSystem.Instance.Progress > FormulaSettings.Instance.gameVars.dailyDungeonProgressRequirement || PlayerSystem.Instance.PrestigeCount > 0)
            {
                StartCoroutine(StartTutorial_DailyDungeonUnlocked());
            }
        }
        else
        {
            PlayerSystem.Instance.OnProgressUpdated -= CheckDailyDungeonUnlocked;
        }
    }

    public void CheckFirstDailyDungeon()
    {
        if (!HasFirstDailyDungeon)
        {
            StartCoroutine(StartTutorial_FirstDailyDungeon());
        }
        else
        {
            DailyDungeonManager.Instance.OnComplete -= CheckFirstDailyDungeon;
        }
    }

    public void CheckFirstMonthlyEvent()
    {
        if (!HasFirstMonthlyEventAvailable)
        {
            if (!isTutorialRunning)
            {
                // Requires a prestige, progress past the event requirement, and both the "MONTHLY"
                // and "MONTHLY_GENE" events to be active.
                if (PlayerSystem.Instance.PrestigeCount > 0 && (int)PlayerSystem.Instance.Progress > FormulaSettings.Instance.gameVars.monthlyEventUnlockProgressRequirement &&
                    EventsManager.Instance.CheckIsEventActive("MONTHLY", true) && EventsManager.Instance.CheckIsEventActive("MONTHLY_GENE", true))
                {
                    isTutorialRunning = true;
                    StartCoroutine(StartTutorial_FirstMonthlyEvent());
                }
            }
        }
        else
        {
            // Once the monthly tutorial is done, event bugs may spawn on their own.
            EventBugManager.Instance.IsAutoSpawnEnabled = true;

            PlayerSystem.Instance.OnProgressUpdated -= CheckFirstMonthlyEvent;
            UIManager.Instance.ancientScarabButton.OnClick -= CheckFirstMonthlyEvent;
        }
    }
    #endregion

    #region // TUTORIALS
    private IEnumerator StartTutorial_StartedGame()
    {
        isTutorialRunning = true;
        UIManager.Instance.IsBackButtonEnabled = false;

        PopUpManager.Instance.ShowPopUp(PopUpManager.PopUpType.WELCOME_MESSAGE);
        PopUp popUp = PopUpManager.Instance.GetPopUp(PopUpManager.PopUpType.WELCOME_MESSAGE);
        yield return StartCoroutine(new WaitForClick(popUp.closeButton));

        waitForTapEffect.PlayEffect();

        isTutorialRunning = false;
        HasStartedGame = true;
        UIManager.Instance.IsBackButtonEnabled = true;
    }

	private IEnumerator StartTutorial_UpgradedFirstCrab()
    {
        isTutorialRunning = true;
        UIManager.Instance.IsBackButtonEnabled = false;
        UIManager.Instance.ShowSlidingMessage(Language.Get("tutorial_firstcrab", LOCALIZATION_SHEET_NAME), tutorialFirstCrabPopUpIcon, false);
        tutorialOverlay.SetActive(true);

        UIManager.Instance.ShowPlayerCreatureUpgradeList();

        // A scroll value of 0 puts the list at its top, where item 0 (the one the arrow targets)
        // is visible.
        UIManager.Instance.uiPlayerCreatureList.GetComponent<PlayerCreatureUpgradeList>().scrollableArea.Value = 0;

        if (!UIManager.Instance.CheckIsMenuOpen())
        {
            float previousZ = BringToFront(openUpgradeMenuButton);
            Vector3 offset = new Vector3(openUpgradeMenuButton.GetComponent<tk2dUILayout>().GetBoundsWidth() - 100.0f, -50.0f, -1.0f);

            ShowTutorialArrow(openUpgradeMenuButton, offset, 180.0f, 0.0f);

            yield return StartCoroutine(new WaitForClick(openUpgradeMenuButton.GetComponent<tk2dUIItem>()));

            openUpgradeMenuButton.SetPositionZ(previousZ);
        }

        // this button needs to stay on top of the overlay
        float previousZUi = BringToFront(upgradeFirstCrabButtonUiItem.transform);
        ShowTutorialArrow(upgradeFirstCrabButtonUiItem.transform, new Vector3(50.0f, -50.0f, -1.0f), 0, 0, true);

        // the complexity in deactivating registerPressFromChildren on the parent container is required because an active detector 
        // is necessary on the parent container, so the contents behind it can be physically clicked by the virtual player
        upgradeFirstCrabButtonUiItem.ParentUIItem.registerPressFromChildren = false;
        yield return StartCoroutine(new WaitForClick(upgradeFirstCrabButtonUiItem));
        upgradeFirstCrabButtonUiItem.ParentUIItem.registerPressFromChildren = true;

        upgradeFirstCrabButtonUiItem.transform.SetPositionZ(previousZUi);

        UIManager.Instance.HideSlidingMessage();
        HideTutorialArrow();
        tutorialOverlay.SetActive(false);
        isTutorialRunning = false;
        HasUpgradedFirstCrab = true;
        UIManager.Instance.IsBackButtonEnabled = true;

        // The queen check was blocked while this tutorial ran. Re-run it now so the queen tutorial
        // can follow right away if gold already allows it.
        CheckUnlockedFirstQueenCondition();
    }

    private IEnumerator StartTutorial_UpgradedTenCrab()
    {
        isTutorialRunning = true;
        HasUpgradedTenCrab = true;
        UIManager.Instance.ShowSlidingMessage(Language.Get("tutorial_upgradecrabreminder", LOCALIZATION_SHEET_NAME), tutorialFirstCrabPopUpIcon);

        isTutorialRunning = false;

        yield break;
    }

    private IEnumerator StartTutorial_UnlockedFirstQueen()
    {
        isTutorialRunning = true;

        UIManager.Instance.IsBackButtonEnabled = false;
        UIManager.Instance.ShowSlidingMessage(Language.Get("tutorial_firstqueen", LOCALIZATION_SHEET_NAME), tutorialFirstQueenPopUpIcon, false);
        tutorialOverlay.SetActive(true);

        UIManager.Instance.uiAutoCreatureList.GetComponent<AutoCreatureUpgradeList>().scrollableArea.Value = 0.0f;

        float previousZ;

        if (!UIManager.Instance.CheckIsMenuOpen())
        {
            previousZ = BringToFront(openUpgradeMenuButton);

            Vector3 offset = new Vector3(openUpgradeMenuButton.GetComponent<tk2dUILayout>().GetBoundsWidth() - 100.0f, -50.0f, -1.0f);

            ShowTutorialArrow(openUpgradeMenuButton, offset, 180.0f, 0.0f);

            yield return StartCoroutine(new WaitForClick(openUpgradeMenuButton.GetComponent<tk2dUIItem>()));

            openUpgradeMenuButton.SetPositionZ(previousZ);
        }

        //Tab bar
        if (!UIManager.Instance.uiAutoCreatureList.activeSelf)
        {
            BringToFront(openQueenTabButton);
            ShowTutorialArrow(openQueenTabButton, new Vector3(120.0f, -70.0f, -1.0f), 0, 0);

            yield return StartCoroutine(new WaitForClick(openQueenTabButton.GetComponent<tk2dUIItem>()));
        }

        // this button needs to stay on top of the overlay
        tk2dUIItem firstQueenUpgradeUiItem = UIManager.Instance.uiAutoCreatureList.GetComponent<AutoCreatureUpgradeList>().scrollableArea.ContentLayoutContainer.layoutItems[0].gameObj.GetComponent<AutoCreatureUpgradeListItem>().upgradeButton.GetUIItem();

        previousZ = BringToFront(firstQueenUpgradeUiItem.transform);
        ShowTutorialArrow(firstQueenUpgradeUiItem.transform, new Vector3(50.0f, -50.0f, -1.0f), 0, 0, true);

        // the complexity in deactivating registerPressFromChildren on the parent container is required because an active detector 
        // is necessary on the parent container, so the contents behind it can be physically clicked by the virtual player
        firstQueenUpgradeUiItem.ParentUIItem.registerPressFromChildren = false;
        yield return StartCoroutine(new WaitForClick(firstQueenUpgradeUiItem));
        firstQueenUpgradeUiItem.ParentUIItem.registerPressFromChildren = true;

        firstQueenUpgradeUiItem.transform.SetPositionZ(previousZ);

        UIManager.Instance.HideSlidingMessage();
        HideTutorialArrow();
        tutorialOverlay.SetActive(false);

        isTutorialRunning = false;
        HasUnlockedFirstQueen = true;
        UIManager.Instance.IsBackButtonEnabled = true;
    }

	private IEnumerator StartTutorial_UnlockedFirstPowerUp()
    {
        isTutorialRunning = true;
        UIManager.Instance.IsBackButtonEnabled = false;

        HasUnlockedFirstPowerUp = true;

        UIManager.Instance.ShowSlidingMessage(Language.Get("tutorial_firstability", LOCALIZATION_SHEET_NAME), tutorialFirstPowerUpPopUpIcon, false);
        tutorialOverlay.SetActive(true);

        UIManager.Instance.uiPowerUpList.GetComponent<PowerUpUpgradeList>().scrollableArea.Value = 0.0f;

        float previousZ;

        if (!UIManager.Instance.CheckIsMenuOpen())
        {
            previousZ = BringToFront(openUpgradeMenuButton);

            Vector3 offset = new Vector3(openUpgradeMenuButton.GetComponent<tk2dUILayout>().GetBoundsWidth() - 100.0f, -50.0f, -1.0f);

            ShowTutorialArrow(openUpgradeMenuButton, offset, 180.0f, 0.0f);

            yield return StartCoroutine(new WaitForClick(openUpgradeMenuButton.GetComponent<tk2dUIItem>()));

            openUpgradeMenuButton.SetPositionZ(previousZ);
        }

        //Tab bar
        if (!UIManager.Instance.uiPowerUpList.activeSelf)
        {
            BringToFront(openPowerUpTabButton);
            ShowTutorialArrow(openPowerUpTabButton, new Vector3(120.0f, -70.0f, -1.0f), 0, 0);

            yield return StartCoroutine(new WaitForClick(openPowerUpTabButton.GetComponent<tk2dUIItem>()));
        }

        // this button needs to stay on top of the overlay
        tk2dUIItem firstPowerUpUpgradeUiItem = UIManager.Instance.uiPowerUpList.GetComponent<PowerUpUpgradeList>().scrollableArea.ContentLayoutContainer.layoutItems[0].gameObj.GetComponent<PowerUpUpgradeListItem>().upgradeButton.GetUIItem();

        previousZ = BringToFront(firstPowerUpUpgradeUiItem.transform);
        ShowTutorialArrow(firstPowerUpUpgradeUiItem.transform, new Vector3(50.0f, -50.0f, -1.0f), 0, 0, true);

        // the complexity in deactivating registerPressFromChildren on the parent container is required because an active detector 
        // is necessary on the parent container, so the contents behind it can be physically clicked by the virtual player
        firstPowerUpUpgradeUiItem.ParentUIItem.registerPressFromChildren = false;
        yield return StartCoroutine(new WaitForClick(firstPowerUpUpgradeUiItem));
        firstPowerUpUpgradeUiItem.ParentUIItem.registerPressFromChildren = true;

        firstPowerUpUpgradeUiItem.transform.SetPositionZ(previousZ);

        tutorialOverlay.SetActive(false);
        UIManager.Instance.HideSlidingMessage();
        isTutorialRunning = false;
        UIManager.Instance.IsBackButtonEnabled = true;

        ShowTutorialArrow(PowerUpManager.Instance.skillButtons[0].transform, new Vector3(75.0f, -100.0f, -1.0f), 0, 0);

        // Optional follow-up: the arrow stays until the skill is tapped or 10 s pass, after the
        // overlay and gate are already released.
        yield return StartCoroutine(new WaitForClick(PowerUpManager.Instance.skillButtons[0].GetUIItem(), 10.0f));

        HideTutorialArrow();
    }

    private IEnumerator StartTutorial_FirstBossTimerExpired()
	{
        isTutorialRunning = true;

        UIManager.Instance.ShowSlidingMessage(Language.Get("tutorial_bosstimer", LOCALIZATION_SHEET_NAME), tutorialBossTimerPopUpIcon);

        // Passive hints clear the gate and set their flag before the optional click. The last step
        // waits at most 10 s and does not block other tutorials.
        isTutorialRunning = false;
        HasFirstBossTimerExpired = true;

        ShowTutorialArrow(UIManager.Instance.fightBossButton.transform, new Vector3(100.0f, -70.0f, -1.0f), 0, 0);

        yield return StartCoroutine(new WaitForClick(UIManager.Instance.fightBossButton.GetComponent<tk2dUIItem>(), 10.0f));

        UIManager.Instance.HideSlidingMessage();
        HideTutorialArrow();
    }

    private IEnumerator StartTutorial_FirstRelic()
    {
        isTutorialRunning = true;

        UIManager.Instance.ShowSlidingMessage(Language.Get("tutorial_relic", LOCALIZATION_SHEET_NAME), tutorialRelicPopUpIcon);

        isTutorialRunning = false;
        HasFirstRelic = true;

        if (!UIManager.Instance.CheckIsMenuOpen())
        {
            UIManager.Instance.ShowMenu();
        }

        UIManager.Instance.ShowArtifactUpgradeList();

        ShowTutorialArrow(UIManager.Instance.buyArtifactButton.transform, new Vector3(750.0f, -50.0f, -1.0f), 0, 0);

        yield return StartCoroutine(new WaitForClick(UIManager.Instance.buyArtifactButton.GetComponent<tk2dUIItem>(), 10.0f));

        UIManager.Instance.HideSlidingMessage();
        HideTutorialArrow();
    }

    private IEnumerator StartTutorial_FirstFairy()
    {
        HasFirstFairy = true;
        FairyManager.Instance.GiveFairyBonus(null, Fairy.Bonus.Skill_AutoSpawn);

        UIManager.Instance.ShowSlidingMessage(Language.Get("tutorial_fairy", LOCALIZATION_SHEET_NAME), tutorialFairyPopUpIcon);

        yield break;
    }

    private IEnumerator StartTutorial_FirstPrestige()
	{
        isTutorialRunning = true;

        HasFirstPrestige = true;

        UIManager.Instance.ShowSlidingMessage(Language.Get("tutorial_prestige", LOCALIZATION_SHEET_NAME), tutorialPrestigePopUpIcon);

        isTutorialRunning = false;

        UIManager.Instance.ShowPlayerCreatureUpgradeList();

        // A scroll value of 1 puts the list at its end, where the prestige button is.
        UIManager.Instance.uiPlayerCreatureList.GetComponent<PlayerCreatureUpgradeList>().scrollableArea.Value = 1.0f;

        ShowTutorialArrow(prestigeButton.transform, new Vector3(50.0f, -50.0f, -1.0f), 180.0f, 0.0f);

        yield return StartCoroutine(new WaitForClick(prestigeButton, 10.0f));

        UIManager.Instance.HideSlidingMessage();
        HideTutorialArrow();
    }

    private IEnumerator StartTutorial_FirstEvolution()
	{
        isTutorialRunning = true;
        UIManager.Instance.IsBackButtonEnabled = false;
        UIManager.Instance.ShowSlidingMessage(Language.Get("tutorial_firstevolution", LOCALIZATION_SHEET_NAME), tutorialFirstEvolutionPopUpIcon, false);
        tutorialOverlay.SetActive(true);

        UIManager.Instance.ShowPlayerCreatureUpgradeList();
        PlayerCreatureUpgradeListItem listItem = UIManager.Instance.uiPlayerCreatureList.GetComponent<PlayerCreatureUpgradeList>().layoutContainerSizer.layoutItems[0].gameObj.GetComponent<PlayerCreatureUpgradeListItem>();

        // this button needs to stay on top of the overlay
        tk2dUIItem firstCrabEvolveUiItem = listItem.evolveButton.GetUIItem();

        float previousZ = BringToFront(firstCrabEvolveUiItem.transform);
        ShowTutorialArrow(firstCrabEvolveUiItem.transform, new Vector3(50.0f, -50.0f, -1.0f), 0, 0, true);

        // the complexity in deactivating registerPressFromChildren on the parent container is required because an active detector 
        // is necessary on the parent container, so the contents behind it can be physically clicked by the virtual player
        firstCrabEvolveUiItem.ParentUIItem.registerPressFromChildren = false;
        yield return StartCoroutine(new WaitForClick(firstCrabEvolveUiItem));
        firstCrabEvolveUiItem.ParentUIItem.registerPressFromChildren = true;

        firstCrabEvolveUiItem.transform.SetPositionZ(previousZ);

        UIManager.Instance.HideSlidingMessage();
        tk2dUIItem[] uiItemList = new tk2dUIItem[listItem.evolutionChoices.Length];

        for (int i = 0; i < uiItemList.Length; ++i)
        {
            uiItemList[i] = listItem.evolutionChoices[i].uiItem;
            uiItemList[i].ParentUIItem.registerPressFromChildren = false;
            previousZ = BringToFront(listItem.evolutionChoices[i].transform);
        }

        Sequence sequence = DOTween.Sequence();
        // The second message waits for the sliding message tween, so the first message has time to
        // slide out before the second slides in.
        sequence.AppendInterval(UIManager.Instance.slidingMessage.tweenDuration).AppendCallback(() =>
        {
            UIManager.Instance.ShowSlidingMessage(Language.Get("tutorial_firstevolution2", LOCALIZATION_SHEET_NAME), tutorialFirstEvolutionPopUpIcon, false);
        });
        // The arrows appear after 0.3 s, once the evolution choices have been shown. The code uses
        // choices 0 and 1, so it needs at least two choices.
        DOTween.Sequence().AppendInterval(0.3f).AppendCallback(() =>
        {
            ShowTutorialArrow(uiItemList[0].transform, new Vector3(92, -35, -1), 0, 0, true);
            ShowTutorialArrow2(uiItemList[1].transform, new Vector3(92, -35, -1), 0, 0, true);
        });

        yield return StartCoroutine(new WaitForClick(uiItemList));

        for (int i = 0; i < uiItemList.Length; ++i)
        {
            listItem.evolutionChoices[i].transform.SetPositionZ(previousZ);
            uiItemList[i].ParentUIItem.registerPressFromChildren = true;
        }

        // Kills the delayed message if the player chose before it fired, so it does not appear
        // after the tutorial ends.
        sequence.Kill();
        UIManager.Instance.HideSlidingMessage();
        HideTutorialArrow();
        HideTutorialArrow2();
        tutorialOverlay.SetActive(false);

        isTutorialRunning = false;
        HasFirstEvolution = true;
        UIManager.Instance.IsBackButtonEnabled = true;
    }

    private IEnumerator StartTutorial_FirstTalent()
	{
        isTutorialRunning = true;
        HasFirstTalent = true;
        UIManager.Instance.IsBackButtonEnabled = false;
        UIManager.Instance.ShowSlidingMessage(Language.Get("tutorial_firsttalent", LOCALIZATION_SHEET_NAME), tutorialFirstTalentPopUpIcon, false);
        tutorialOverlay.SetActive(true);

        UIManager.Instance.ShowPowerUpUpgradeList();

        // Uses the first power-up whose talent requirement is met. If none is met, index 0 is
        // used.
        int powerUpIndex = 0;
        for (int i = 0; i < PowerUpManager.Instance.powerUps.Length; ++i)
        {
            if (PowerUpManager.Instance.powerUps[i].IsTalentRequirementMet)
            {
                powerUpIndex = i;
                break;
            }
        }

        //Open talent bar
        tk2dUIItem powerUpTalentUiItem = UIManager.Instance.uiPowerUpList.GetComponent<PowerUpUpgradeList>().scrollableArea.ContentLayoutContainer.layoutItems[powerUpIndex].gameObj.GetComponent<PowerUpUpgradeListItem>().talentButton.GetUIItem();

        float previousZ = BringToFront(powerUpTalentUiItem.transform);
        ShowTutorialArrow(powerUpTalentUiItem.transform, new Vector3(50.0f, -50.0f, -1.0f), 0, 0, true);

        yield return StartCoroutine(new WaitForClick(powerUpTalentUiItem));

        powerUpTalentUiItem.transform.SetPositionZ(previousZ);

        UIManager.Instance.HideSlidingMessage();
        HideTutorialArrow();
        tutorialOverlay.SetActive(false);

        isTutorialRunning = false;
        UIManager.Instance.IsBackButtonEnabled = true;
    }

    private IEnumerator StartTutorial_GiftedMassiveGold()
    {
        isTutorialRunning = true;
        UIManager.Instance.IsBackButtonEnabled = false;
        UIManager.Instance.ShowSlidingMessage(Language.Get("tutorial_giftgoldenray", LOCALIZATION_SHEET_NAME), tutorialGiftMassiveGoldPopUpIcon, false);
        tutorialOverlay.SetActive(true);

        UIManager.Instance.uiShop.GetComponent<ShopMenuList>().scrollableArea.Value = 0.0f;

        //Modify settings to make it free
        double originalPrice = (double)ShopManager.Instance.Items[0].price;
        ShopManager.Instance.Items[0].price = 0;
        ShopMenuListItem goldenRayItem = UIManager.Instance.uiShop.GetComponent<ShopMenuList>().scrollableArea.ContentLayoutContainer.layoutItems[1].gameObj.GetComponent<ShopMenuListItem>();
        goldenRayItem.allowFreeItem = true;
        goldenRayItem.UpdateStatInfo();

        float previousZ;

        if (!UIManager.Instance.CheckIsMenuOpen())
        {
            previousZ = BringToFront(openUpgradeMenuButton);

            Vector3 offset = new Vector3(openUpgradeMenuButton.GetComponent<tk2dUILayout>().GetBoundsWidth() - 100.0f, -50.0f, -1.0f);

            ShowTutorialArrow(openUpgradeMenuButton, offset, 180.0f, 0.0f);

            yield return StartCoroutine(new WaitForClick(openUpgradeMenuButton.GetComponent<tk2dUIItem>()));

            openUpgradeMenuButton.SetPositionZ(previousZ);
        }

        //Tab bar
        if (!UIManager.Instance.uiShop.activeSelf)
        {
            BringToFront(openShopTabButton);

            ShowTutorialArrow(openShopTabButton, new Vector3(120.0f, -70.0f, -1.0f), 0, 0);

            yield return StartCoroutine(new WaitForClick(openShopTabButton.GetComponent<tk2dUIItem>()));
        }

        // this button needs to stay on top of the overlay
        tk2dUIItem buyGoldenRayButtonUiItem = goldenRayItem.buyWithGemButton.GetUIItem();

        previousZ = BringToFront(buyGoldenRayButtonUiItem.transform);

        ShowTutorialArrow(buyGoldenRayButtonUiItem.transform, new Vector3(50.0f, -50.0f, -1.0f), 0.0f, 0.0f, true);
            
        // the complexity in deactivating registerPressFromChildren on the parent container is required because an active detector 
        // is necessary on the parent container, so the contents behind it can be physically clicked by the virtual player
        buyGoldenRayButtonUiItem.ParentUIItem.registerPressFromChildren = false;
        yield return StartCoroutine(new WaitForClick(buyGoldenRayButtonUiItem));
        buyGoldenRayButtonUiItem.ParentUIItem.registerPressFromChildren = true;

        buyGoldenRayButtonUiItem.transform.SetPositionZ(previousZ);

        //Restore settings
        ShopManager.Instance.Items[0].price = (CodeStage.AntiCheat.ObscuredTypes.ObscuredDouble)originalPrice;
        goldenRayItem.allowFreeItem = false;
        goldenRayItem.UpdateStatInfo();

        UIManager.Instance.HideSlidingMessage();
        HideTutorialArrow();
        tutorialOverlay.SetActive(false);

        isTutorialRunning = false;
        HasGiftedMassiveGold = true;
        UIManager.Instance.IsBackButtonEnabled = true;
    }

    private IEnumerator StartTutorial_FirstCrystal()
    {
        UIManager.Instance.IsBackButtonEnabled = false;

        // Holds here until Trigger is called. The gate was already set by CheckFirstCrystal.
        yield return StartCoroutine(WaitForTrigger());

        tutorialOverlay.SetActive(true);
        UIManager.Instance.ShowSlidingMessage(Language.Get("tutorial_firstcrystal", LOCALIZATION_SHEET_NAME), tutorialFirstCrystalPopUpIcon, false);

        float previousZ = BringToFront(openSettingsMenuButton);
        // The arrow sits on the settings button's own origin.
        ShowTutorialArrow(openSettingsMenuButton, Vector3.zero, 0, 0, true);

        yield return StartCoroutine(new WaitForClick(openSettingsMenuButton.GetComponent<tk2dUIItem>()));

        openSettingsMenuButton.SetPositionZ(previousZ);

        UIManager.Instance.HideSlidingMessage();
        HideTutorialArrow();

        MenuPopUp popUp = PopUpManager.Instance.GetPopUp(PopUpManager.PopUpType.MENU) as MenuPopUp;

        tutorialOverlay2.SetActive(true);

        previousZ = BringToFrontOfPopUps(popUp.crystalsButton.transform);
        ShowTutorialArrow2(popUp.crystalsButton.transform, new Vector3(-20.0f, -20.0f, -1.0f), 0, 0);

        yield return StartCoroutine(new WaitForClick(popUp.crystalsButton.GetComponent<tk2dUIItem>()));

        popUp.crystalsButton.transform.SetPositionZ(previousZ);

        HideTutorialArrow2();
        tutorialOverlay2.SetActive(false);
        tutorialOverlay.SetActive(false);

        isTutorialRunning = false;
        HasFirstCrystal = true;
        UIManager.Instance.IsBackButtonEnabled = true;
    }

    private IEnumerator StartTutorial_AfterFirstPrestige()
    {
        isTutorialRunning = true;
        UIManager.Instance.IsBackButtonEnabled = false;
        tutorialOverlay.SetActive(true);
        UIManager.Instance.ShowSlidingMessage(Language.Get("tutorial_afterfirstprestige1", LOCALIZATION_SHEET_NAME), tutorialPrestigePopUpIcon, false);

        float previousZ;

        if (!UIManager.Instance.CheckIsMenuOpen())
        {
            previousZ = BringToFront(openUpgradeMenuButton);

            Vector3 offset = new Vector3(openUpgradeMenuButton.GetComponent<tk2dUILayout>().GetBoundsWidth() - 100.0f, -50.0f, -1.0f);

            ShowTutorialArrow(openUpgradeMenuButton, offset, 180.0f, 0.0f);

            yield return StartCoroutine(new WaitForClick(openUpgradeMenuButton.GetComponent<tk2dUIItem>()));

            openUpgradeMenuButton.SetPositionZ(previousZ);
        }

        //Open artifact menu bar
        if (!UIManager.Instance.uiArtifactList.activeSelf)
        {
            BringToFront(artifactsTabButton);

            ShowTutorialArrow(artifactsTabButton, new Vector3(120.0f, -70.0f, -1.0f), 0, 0);

            yield return StartCoroutine(new WaitForClick(artifactsTabButton.GetComponent<tk2dUIItem>()));
        }

        tutorialOverlay.SetActive(false);
        UIManager.Instance.IsBackButtonEnabled = true;

        isTutorialRunning = false;

        UIManager.Instance.ShowSlidingMessage(Language.Get("tutorial_afterfirstprestige2", LOCALIZATION_SHEET_NAME), tutorialRelicPopUpIcon);
        UIManager.Instance.uiArtifactList.GetComponent<ArtifactUpgradeList>().scrollableArea.Value = 0.0f;

        ShowTutorialArrow(UIManager.Instance.buyArtifactButton.transform, new Vector3(750.0f, -50.0f, -1.0f), 0, 0);

        yield return StartCoroutine(new WaitForClick(UIManager.Instance.buyArtifactButton, 10.0f));

        UIManager.Instance.HideSlidingMessage();
        HideTutorialArrow();

        // The 2 s delay lets the UI finish appearing before the tournament tutorial may start.
        yield return new WaitForSeconds(2.0f); // wait a little delay for when UI elements has been shown

        CheckFirstTournamentAvailable();
    }

    private IEnumerator StartTutorial_EnteredSkillTree()
    {
        isTutorialRunning = true;
        UIManager.Instance.IsBackButtonEnabled = false;

        HasEnteredSkillTree = true;

        SkillManager.Instance.AddSkillPoints(3);
        // The three granted points are also added to the all-time statistic, so the 50-point gene
        // lab check counts them.
        StatisticsManager.Instance.UpdateStatistic(StatisticsManager.AllTimeStatisticsType.AccumulatedSkillPointsCollected, 3);
        UIManager.Instance.skillTreeAlertIcon.SetActive(false);

        SkillTreeManager.Instance.ShowTutorialPopUp1();

        yield return StartCoroutine(new WaitForClick(SkillTreeManager.Instance.skillTreeTutorialPopUp.closeButton));

        SkillTreeManager.Instance.GiveFreeSkillPoints();
        yield return new WaitForSeconds(3.0f);
        SkillTreeManager.Instance.ShowTutorialPopUp2();

        tutorialOverlay.SetActive(false);

        UIManager.Instance.IsBackButtonEnabled = true;
        isTutorialRunning = false;

        yield break;
    }

    private IEnumerator StartTutorial_FirstTournamentAvailable()
    {
        isTutorialRunning = true;
        UIManager.Instance.IsBackButtonEnabled = false;

        HasFirstTournamentAvailable = true;

        tutorialOverlay.SetActive(true);
        UIManager.Instance.ShowSlidingMessage(Language.Get("tutorial_tournament1", LOCALIZATION_SHEET_NAME), tutorialTournamentPopUpIcon, false);

        float previousZ = BringToFront(tournamentSideButton);
        ShowTutorialArrow(tournamentSideButton, new Vector3(100.0f, -50.0f, -1.0f), 0.0f, 0.0f);

        yield return StartCoroutine(new WaitForClick(tournamentSideButton.GetComponent<tk2dUIItem>()));

        tournamentSideButton.SetPositionZ(previousZ);
        UIManager.Instance.HideSlidingMessage();
        HideTutorialArrow();
        tutorialOverlay.SetActive(false);

        UIManager.Instance.IsBackButtonEnabled = true;
        isTutorialRunning = false;

        TournamentPopUp popUp = PopUpManager.Instance.GetPopUp(PopUpManager.PopUpType.TOURNAMENT) as TournamentPopUp;
        ShowTutorialArrow2(popUp.joinButton.transform, new Vector3(100.0f, -75.0f, -1.0f), 0.0f, 0.0f);

        yield return StartCoroutine(new WaitForClick(popUp.joinButton.GetComponent<tk2dUIItem>(), 10.0f));

        HideTutorialArrow2();
    }

    private IEnumerator StartTutorial_FirstTournamentJoined()
    {
        HasFirstTournamentJoined = true;

        UIManager.Instance.ShowSlidingMessage(Language.Get("tutorial_tournament2", LOCALIZATION_SHEET_NAME), tutorialTournamentPopUpIcon);

        ShowTutorialArrow(tournamentSideButton, new Vector3(100.0f, -50.0f, -1.0f), 0.0f, 0.0f);

        yield return StartCoroutine(new WaitForClick(tournamentSideButton.GetComponent<tk2dUIItem>(), 10.0f));

        HideTutorialArrow();
    }

    private IEnumerator StartTutorial_EvmevanCrabXmasSkin()
    {
        UIManager.Instance.ShowSlidingMessage(Language.Get("tutorial_evmevancrabskin", LOCALIZATION_SHEET_NAME), tutorialFirstCrabPopUpIcon);

        yield break;
    }

    private IEnumerator StartTutorial_RemindVipSubscription()
    {
        HasRemindVipSubscription = true;

        UIManager.Instance.HideVipSubscriptionOfferButton(true);
        UIManager.Instance.vipSubscriptionAlertIcon.SetActive(true);

        yield break;
    }
    private IEnumerator StartTutorial_GeneLabUnlocked()
    {
        isTutorialRunning = true;
        UIManager.Instance.IsBackButtonEnabled = false;

        HasGeneLabUnlocked = true;
        SkillTreeManager.Instance.ShowGeneLabTutorialPopUp();
        // The tree and close buttons are disabled, so the only way forward is the lab button the
        // arrow points at.
        SkillTreeManager.Instance.treeButton.IsEnabled = false;
        SkillTreeManager.Instance.closeButton.IsEnabled = false;

        ShowTutorialArrow(SkillTreeManager.Instance.tutorialArrowTransform, SkillTreeManager.Instance.skillTreeObject.transform, SkillTreeManager.Instance.labButton.transform.position + new Vector3(132.0f, -44.0f, -0.1f), 0.0f, 0.0f);

        yield return StartCoroutine(new WaitForClick(SkillTreeManager.Instance.labButton));

        HideTutorialArrow(SkillTreeManager.Instance.tutorialArrowTransform);
        SkillTreeManager.Instance.treeButton.IsEnabled = true;
        SkillTreeManager.Instance.closeButton.IsEnabled = true;
        SkillTreeManager.Instance.HideGeneLabTutorialPopUp();

        UIManager.Instance.IsBackButtonEnabled = true;
        isTutorialRunning = false;
    }

    public IEnumerator StartTutorial_CoopMode()
    {
        isTutorialRunning = true;
        UIManager.Instance.IsBackButtonEnabled = false;
        tutorialOverlay.SetActive(true);

        SpriteButton coopSideButton = UIManager.Instance.coopButton;
        UIManager.Instance.ShowSlidingMessage(Language.Get("tutorial_coop1", LOCALIZATION_SHEET_NAME), tutorialCoopPopUpIcon, false);

        float previousZ = BringToFront(coopSideButton.transform);
        ShowTutorialArrow(coopSideButton.transform, new Vector3(100.0f, -50.0f, -1.0f), 0.0f, 0.0f);

        yield return StartCoroutine(new WaitForClick(coopSideButton));

        coopSideButton.transform.SetPositionZ(previousZ);
        UIManager.Instance.HideSlidingMessage();
        HideTutorialArrow();
        tutorialOverlay.SetActive(false);

        yield return StartCoroutine(CoopGameManager.Instance.EnterCoopTutorialCoroutine());

        yield return new WaitForSeconds(1.0f);

        CoopMainPopUp coopMainPopUp = PopUpManager.Instance.GetPopUp(PopUpManager.PopUpType.COOP_MAIN) as CoopMainPopUp;
        PopUpManager.Instance.ShowPopUp(PopUpManager.PopUpType.COOP_MAIN);
        CustomCreatureManager.Instance.UnlockPlayerCustomCreature();

        CustomCreatureUnlockedPopUp unlockedPopUp = PopUpManager.Instance.GetPopUp(PopUpManager.PopUpType.CUSTOM_CREATURE_UNLOCKED) as CustomCreatureUnlockedPopUp;
        PopUpManager.Instance.ShowPopUp(PopUpManager.PopUpType.CUSTOM_CREATURE_UNLOCKED);
        yield return unlockedPopUp.WaitForStateClosed();

        ShowTutorialArrow2(coopMainPopUp.fightButton.transform, new Vector3(0.0f, 0.0f, -5.0f), 180.0f, 0.0f);

        // The flag and gate are set only after the unlock pop-up closes. The arrow on the fight
        // button is an optional 10 s hint.
        HasCoopUnlocked = true;
        UIManager.Instance.IsBackButtonEnabled = true;
        isTutorialRunning = false;

        yield return StartCoroutine(new WaitForClick(coopMainPopUp.fightButton, 10.0f));

        HideTutorialArrow2();
    }

    public IEnumerator StartTutorial_DailyDungeonUnlocked()
    {
        HasDailyDungeonUnlocked = true;
        UIManager.Instance.ShowDailyDungeonButton(true);

        UIManager.Instance.ShowSlidingMessage(Language.Get("tutorial_dailydungeon", LOCALIZATION_SHEET_NAME), tutorialBossTimerPopUpIcon);

        ShowTutorialArrow(UIManager.Instance.dailyDungeonButton.transform, new Vector3(90.0f, -70.0f, -1.0f), 180.0f, 0.0f);

        yield return StartCoroutine(new WaitForClick(UIManager.Instance.dailyDungeonButton.GetComponent<tk2dUIItem>(), 10.0f));

        UIManager.Instance.HideSlidingMessage();
        HideTutorialArrow();
    }

    public IEnumerator StartTutorial_FirstDailyDungeon()
    {
        HasFirstDailyDungeon = true;

        yield break;
    }

    public IEnumerator StartTutorial_FirstMonthlyEvent()
    {
        UIManager.Instance.IsBackButtonEnabled = false;
        tutorialOverlay.SetActive(true);
        SpriteButton sideButton = UIManager.Instance.ancientScarabButton;

        if (UIManager.Instance.CheckIsMenuOpen())
        {
            UIManager.Instance.HideMenu();
        }

        if (!UIManager.Instance.ancientScarabButton.gameObject.activeSelf)
        {
            UIManager.Instance.ShowJadeButton(true);
        }

        // Grants one monthly skill point when the player has none, so the bingo step has a point
        // to spend. The analytics event pads the collected count to three digits, for example 7
        // becomes "007".
        if (MonthlySkillManager.Instance.SkillPoints < 1)
        {
            MonthlySkillManager.Instance.AddSkillPoints(1);
            UIManager.Instance.ancientScarabButton.UpdateAlertText();
            AnalyticsManager.SendDesignEvent(string.Format("Events:{0}:Collected:{1}", MonthlySkillManager.Instance.CurrentUniqueEventCode, MonthlySkillManager.Instance.MonthlyCollectedSkillPoints.ToString("D3")), 1);
        }

        AncientScarabPopup popup = PopUpManager.Instance.GetPopUp(PopUpManager.PopUpType.ANCIENT_SCARAB_POPUP).GetComponent<AncientScarabPopup>();

        HasFirstMonthlyEventAvailable = true;
        //In case the popup is not enabled - enable it and add tutorial on the button that popup it
        if (!popup.isActiveAndEnabled)
        {
            SlidingMessage tempMessage = UIManager.Instance.ShowSlidingMessage(Language.Get("tutorial_monthly1", LOCALIZATION_SHEET_NAME), tutorialJadePopUpIcon1, false);

            float tempPreviousSlidingY = tempMessage.transform.position.y;
            // Moved down 300 while the pop-up is closed so the message does not cover the side
            // button. The old y is restored after the click.
            tempMessage.transform.SetPositionY(tempPreviousSlidingY - 300);

            yield return ClickActionRoutine(sideButton, () =>
            {
                ShowTutorialArrow(sideButton.transform, new Vector3(0, 0, -5), 0, 0);
            });

            UIManager.Instance.HideSlidingMessage();
            tempMessage.transform.SetPositionY(tempPreviousSlidingY);
            HideTutorialArrow();
        }

        // The overlay goes to -445 (offset 20). That puts it in front of the scarab pop-up content
        // but behind the buttons and messages brought to -465. Its old z is restored near the end.
        float overlayPrevZ = BringToFrontOfPopUps(tutorialOverlay.transform, 20);
        // this UI is not ready for awhile, until the UI appearing animation is completed
        yield return new WaitUntil(() => popup.IsPopupReady);

        // now, pop up is ready
        SlidingMessage message = UIManager.Instance.ShowSlidingMessage(Language.Get("tutorial_monthly2", LOCALIZATION_SHEET_NAME), tutorialJadePopUpIcon2, false);

        float previousSlidingY = message.transform.position.y;
        float previousSlidingZ = BringToFrontOfPopUps(message.transform);
        message.transform.SetPositionY(previousSlidingY + 200);

        sideButton = popup.enterBingoButton;
        float previousZUI = popup.centerPieceParent.transform.position.z;
        // The centre piece is placed 0.1 in front of the overlay (-445.1), so it stays visible and
        // clickable above it.
        popup.centerPieceParent.transform.SetPositionZ(tutorialOverlay.transform.position.z - 0.1f);

        yield return ClickActionRoutine (sideButton, () => 
        {
            ShowTutorialArrow(sideButton.transform, new Vector3(0, 0, -5), 0, 0);
        }, BringToFrontOfPopUps(sideButton.transform));
        HideTutorialArrow();
        popup.centerPieceParent.transform.SetPositionZ(previousZUI);
        UIManager.Instance.HideSlidingMessage();
        message.transform.SetPositionZ(previousSlidingZ);
        message.transform.SetPositionY(previousSlidingY);

        yield return new WaitUntil(() => popup.IsPopupReady);
        // now, popup is in the bingo table
        message = UIManager.Instance.ShowSlidingMessage(Language.Get("tutorial_monthly3", LOCALIZATION_SHEET_NAME), tutorialJadePopUpIcon2, false);
        previousSlidingY = message.transform.position.y;
        previousSlidingZ = BringToFrontOfPopUps (message.transform);
        message.transform.SetPositionY(previousSlidingY + 200);

        sideButton = popup.bingoContent.bingoButton;

        // add a visible arrow below the bingo button
        yield return ClickActionRoutine(sideButton, () => {
            ShowTutorialArrow (sideButton.transform, new Vector3 (0, 0, -5), 0, 0, true);
        }, BringToFrontOfPopUps(sideButton.transform));

        HideTutorialArrow();
        UIManager.Instance.HideSlidingMessage();

        message.transform.SetPositionZ(previousSlidingZ);
        message.transform.SetPositionY(previousSlidingY);
        message = UIManager.Instance.ShowSlidingMessage(Language.Get("tutorial_monthly4", LOCALIZATION_SHEET_NAME), tutorialJadePopUpIcon3, false);
        previousSlidingY = message.transform.position.y;
        previousSlidingZ = BringToFrontOfPopUps(message.transform);
        message.transform.SetPositionY(previousSlidingY + 200);
        // A fixed z of -490.01 puts this message in front of the new bingo item effect's overlay.
        message.transform.SetPositionZ(-490.01f);

        NewBingoItemEffect effect = MonoSingleton<EffectsManager>.Instance.GetSceneEffect(EffectsManager.Effects.NewBingoItem) as NewBingoItemEffect;
        // Waits for a tap on the new bingo item effect's overlay, with no timeout.
        yield return new WaitForClick(effect.Overlay);
        UIManager.Instance.HideSlidingMessage();
        message.transform.SetPositionZ(previousSlidingZ);
        message.transform.SetPositionY(previousSlidingY);

        yield return new WaitForSeconds(1.0f);

        sideButton = popup.bingoContent.backButton;
        yield return ClickActionRoutine (sideButton, () => {
            ShowTutorialArrow (sideButton.transform, new Vector3 (0, 0, -5), 0, 0);
        }, BringToFrontOfPopUps(sideButton.transform));
        HideTutorialArrow();

        yield return new WaitUntil(() => popup.IsPopupReady);
        // now, popup is in the story bingo table
        popup.ShowStoryInfoContent();

        tutorialOverlay.SetActive(false);
        tutorialOverlay.transform.SetPositionZ(overlayPrevZ);

        yield return new WaitForClick(popup.closeButton);

        yield return new WaitUntil(() => popup.IsPopupReady);
        UIManager.Instance.HideSlidingMessage();
        message.transform.SetPositionZ(previousSlidingZ);
        message.transform.SetPositionY(previousSlidingY);

        EventBug eventBug = MonoSingleton<EventBugManager>.Instance.SpawnBug(EventBug.Types.NORMAL);
        ShowTutorialArrow(eventBug.transform, new Vector3(10, 0, -5), 0, 0);
        // The arrow's sprite is moved to the Drops layer so it is drawn with the spawned bug. It
        // goes back to UI after the 5 s hint.
        tutorialArrowTransform.GetChild(0).gameObject.layer = LayerMask.NameToLayer("Drops");
        yield return new WaitForSeconds(5.0f);
        HideTutorialArrow();
        tutorialArrowTransform.GetChild(0).gameObject.layer = LayerMask.NameToLayer("UI");
        isTutorialRunning = false;
        yield break;
    }

    /// <summary>
    /// Raises the button, runs the setup action, waits for the click, then puts the button back at
    /// its old z. Callers that pass previousZ have already raised the button themselves, such as to
    /// the pop-up layer, since the argument is evaluated before the routine starts.
    /// </summary>
    private IEnumerator ClickActionRoutine (SpriteButton sideButton, System.Action OnBeforeClick = null, float? previousZ = null)
    {
        if (!previousZ.HasValue)
        {
            previousZ = BringToFront(sideButton.transform);
        }

        if (OnBeforeClick != null)
        {
            OnBeforeClick();
        }

        yield return new WaitForClick(sideButton);
        sideButton.transform.SetPositionZ(previousZ.Value);
    }
    #endregion

    #region //////////// UTILS ////////////

    /// <summary>
    /// Yield instruction that finishes after the first click on any of the given items, or after
    /// timeOut seconds when timeOut is positive. It can be started with StartCoroutine or yielded
    /// directly, since Unity runs a yielded IEnumerator as a nested routine.
    /// </summary>
    public class WaitForClick : IEnumerator
    {
        tk2dUIItem[] uiItemList;
        float timeOut;

        bool hasClicked;
        float startTime;

        public WaitForClick(tk2dUIItem uiItem, float timeOut = 0.0f)
        {
            Initialize(new tk2dUIItem[] { uiItem }, timeOut);
        }

        public WaitForClick(SpriteButton button, float timeOut = 0.0f)
        {
            Initialize(new tk2dUIItem[] { button.GetUIItem() }, timeOut);
        }

        public WaitForClick(tk2dUIItem[] uiItemList, float timeOut = 0.0f)
        {
            Initialize(uiItemList, timeOut);
        }

        public WaitForClick(SpriteButton[] buttonList, float timeOut = 0.0f)
        {
            tk2dUIItem[] uiItemList = new tk2dUIItem[buttonList.Length];
            for (int i = 0; i < buttonList.Length; ++i)
            {
                uiItemList[i] = buttonList[i].GetUIItem();
            }

            Initialize(uiItemList, timeOut);
        }

        private void Initialize(tk2dUIItem[] uiItemList, float timeOut = 0.0f)
        {
            this.uiItemList = uiItemList;
            this.timeOut = timeOut;

            // The clock starts when the object is constructed, not on the first MoveNext. Build it
            // right where it is yielded, or the timeout starts early.
            startTime = Time.realtimeSinceStartup;

            for (int i = 0; i < this.uiItemList.Length; ++i)
            {
                // Click handlers are attached here, so a click that happens before the object
                // exists is not seen.
                this.uiItemList[i].OnClick += UiItemClickHandler;
            }
        }

        public bool MoveNext()
        {
            if (!hasClicked && HasTimeRunOut())
            {
                for (int i = 0; i < uiItemList.Length; ++i)
                {
                    uiItemList[i].OnClick -= UiItemClickHandler;
                }

                return false;
            }

            return !hasClicked;
        }

        public void Reset()
        {
            hasClicked = false;
        }

        public object Current
        {
            get
            {
                // While still waiting it yields WaitForEndOfFrame, so the click is checked once
                // per frame.
                if (!hasClicked && !HasTimeRunOut())
                {
                    return new WaitForEndOfFrame();
                }

                return null;
            }
        }

        /// <summary>
        /// The first click detaches the handler from every item, so later clicks on the same
        /// buttons do not reach this instance.
        /// </summary>
        private void UiItemClickHandler()
        {
            hasClicked = true;

            for (int i = 0; i < uiItemList.Length; ++i)
            {
                uiItemList[i].OnClick -= UiItemClickHandler;
            }
        }

        private bool HasTimeRunOut()
        {
            // A timeOut of zero or less means wait forever. It uses realtimeSinceStartup, so a
            // paused or scaled Time.timeScale does not stretch the wait.
            if (timeOut > 0.0f)
            {
                return (Time.realtimeSinceStartup - startTime > timeOut);
            }

            return false;
        }
    }

    /// <summary>
    /// Moves the item to z -110 so it draws in front of the tutorial overlay. It returns the old z,
    /// which the caller must restore after the click.
    /// </summary>
    private float BringToFront(Transform t)
    {
        float zPos = t.position.z;
        t.SetPositionZ(-110.0f);
        return zPos;
    }

    /// <summary>
    /// Same as BringToFront, but at z -465 plus offset, which places the item with the pop-ups. An
    /// offset of 20 gives -445, just behind items moved to -465.
    /// </summary>
    private float BringToFrontOfPopUps(Transform t, float offset = 0.0f)
    {
        float zPos = t.position.z;
        t.SetPositionZ(-465.0f + offset);
        return zPos;
    }

    private IEnumerator WaitForTrigger()
    {
        // The trigger is cleared when the wait begins, so a Trigger call made before this point is
        // ignored. Only a call made while waiting releases it.
        isTriggered = false;
        while (!isTriggered)
        {
            yield return null;
        }
    }

    /// <summary>
    /// Releases a pending WaitForTrigger. Calls with no waiter only set the flag, which the next
    /// WaitForTrigger clears again.
    /// </summary>
    public void Trigger()
    {
        if (!isTriggered)
        {
            isTriggered = true;
        }
    }

    //Events
    public void TriggerAfterFirstPrestigeTutorial()
    {
        // Starts only when no other tutorial is running. Otherwise this tutorial is skipped for
        // this call.
        if (!isTutorialRunning)
        {
            isTutorialRunning = true;
            StartCoroutine(StartTutorial_AfterFirstPrestige());
        }

        // The skill tree alert is shown even when another tutorial is running and this one is not
        // started.
        UIManager.Instance.skillTreeAlertIcon.SetActive(true);
    }

    public void TriggerFirstAdvancedFairyTutorial()
    {
        StartCoroutine(StartTutorial_FirstFairy());
    }

    public void TriggerEvmevanCrabNewSkinTutorial()
    {
        StartCoroutine(StartTutorial_EvmevanCrabXmasSkin());
    }

    public void TriggerVipSubscriptionTutorial()
    {
        if (!HasRemindVipSubscription)
        {
            // Truncated progress must reach 301, or the player must have prestiged at least once.
            if ((int)PlayerSystem.Instance.Progress >= 301 || PlayerSystem.Instance.PrestigeCount > 0)
            {
                StartCoroutine(StartTutorial_RemindVipSubscription());
            }
        }
    }

    public void RemoveVipSubscriptionTutorial()
    {
        if (!HasRemindVipSubscription)
        {
            HasRemindVipSubscription = true;
            UIManager.Instance.HideVipSubscriptionOfferButton(true);
        }
    }

    public void ResetVipSubscriptionTutorial()
    {
        if (HasRemindVipSubscription)
        {
            HasRemindVipSubscription = false;
            UIManager.Instance.ShowVipSubscriptionOfferButton(true);
        }
    }
    #endregion

    #region //////////// SAVING ////////////

    /// <summary>
    /// The JSON field names here are what existing saves contain. Renaming a field in
    /// TutorialManagerSaveData makes it read back as its default.
    /// </summary>
    public string GetSaveGameData()
    {
        TutorialManagerSaveData tutorialManagerSaveData = new TutorialManagerSaveData
        {
            StartedGame = HasStartedGame,
            FirstCrab = HasUpgradedFirstCrab,
            TenCrab = HasUpgradedTenCrab,
            FirstQueen = HasUnlockedFirstQueen,
            FirstPowerUp = HasUnlockedFirstPowerUp,
            FirstBossExpired = HasFirstBossTimerExpired,
            FirstRelic = HasFirstRelic,
            FirstFairy = HasFirstFairy,
            FirstPrestige = HasFirstPrestige,
            FirstEvolution = HasFirstEvolution,
            FirstTalent = HasFirstTalent,
            GiftedGold = HasGiftedMassiveGold,
            FirstCrystal = HasFirstCrystal,
            SkillTree = HasEnteredSkillTree,
            FirstTournamentAvailable = HasFirstTournamentAvailable,
            FirstTournamentJoin = HasFirstTournamentJoined,
            RemindVipSubscription = HasRemindVipSubscription,
            GeneLabUnlock = HasGeneLabUnlocked,
            CoopUnlock = HasCoopUnlocked,
            DgnUnlock = HasDailyDungeonUnlocked,
            FirstDgn = HasFirstDailyDungeon,
            FirstJade = HasFirstMonthlyEventAvailable
        };

        return JsonConvert.SerializeObject(tutorialManagerSaveData);
    }

    /// <summary>
    /// Restores every flag from the saved JSON, then derives some flags from the live game state
    /// and from the save version. PowerUpManager, CrystalManager and PlayerSystem must already hold
    /// their loaded values when this runs.
    /// </summary>
    public void LoadSaveGameData(int versionNumber, string dataString)
    {
        TutorialManagerSaveData tutorialManagerSaveData = JsonConvert.DeserializeObject<TutorialManagerSaveData>(dataString);

        HasStartedGame = tutorialManagerSaveData.StartedGame;
        HasUpgradedFirstCrab = tutorialManagerSaveData.FirstCrab;

        // A save that has already reached the first evolution never shows the level-ten crab
        // reminder, whatever TenCrab says.
        if (!tutorialManagerSaveData.FirstEvolution)
        {
            HasUpgradedTenCrab = tutorialManagerSaveData.TenCrab;
        }
        else
        {
            HasUpgradedTenCrab = true;
        }

        HasUnlockedFirstQueen = tutorialManagerSaveData.FirstQueen;
        HasUnlockedFirstPowerUp = tutorialManagerSaveData.FirstPowerUp;
        HasFirstBossTimerExpired = tutorialManagerSaveData.FirstBossExpired;
        HasFirstRelic = tutorialManagerSaveData.FirstRelic;
        HasFirstFairy = tutorialManagerSaveData.FirstFairy;
        HasFirstPrestige = tutorialManagerSaveData.FirstPrestige;
        HasFirstEvolution = tutorialManagerSaveData.FirstEvolution;
        HasFirstTalent = tutorialManagerSaveData.FirstTalent;
        HasGiftedMassiveGold = tutorialManagerSaveData.GiftedGold;
        HasFirstCrystal = tutorialManagerSaveData.FirstCrystal;
        HasEnteredSkillTree = tutorialManagerSaveData.SkillTree;
        HasFirstTournamentAvailable = tutorialManagerSaveData.FirstTournamentAvailable;
        HasFirstTournamentJoined = tutorialManagerSaveData.FirstTournamentJoin;
        HasRemindVipSubscription = tutorialManagerSaveData.RemindVipSubscription;
        HasGeneLabUnlocked = tutorialManagerSaveData.GeneLabUnlock;
        HasCoopUnlocked = tutorialManagerSaveData.CoopUnlock;
        HasDailyDungeonUnlocked = tutorialManagerSaveData.DgnUnlock;
        HasFirstDailyDungeon = tutorialManagerSaveData.FirstDgn;
        HasFirstMonthlyEventAvailable = tutorialManagerSaveData.FirstJade;

        // A player who already owns a level of the first power-up has passed that tutorial, even
        // if the flag was never saved.
        if (!HasUnlockedFirstPowerUp && PowerUpManager.Instance.powerUps[0].level > 0)
        {
            HasUnlockedFirstPowerUp = true;
        }


        // The same applies to crystals: any crystal owned counts as the crystal tutorial having
        // been seen.
        if (!HasFirstCrystal && CrystalManager.Instance.TotalCrystalCount > 0)
        {
            HasFirstCrystal = true;
        }

        // Saves older than version 6 always get the skill tree tutorial, so existing players see
        // it once.
        if (versionNumber < 6)
        {
            HasEnteredSkillTree = false;
        }

        // Saves older than version 11 mark the fairy tutorial as done, so it is never shown to
        // those players.
        if (versionNumber < 11)
        {
            HasFirstFairy = true;
        }

        // Saves older than version 27 always get the co-op tutorial.
        if (versionNumber < 27)
        {
            HasCoopUnlocked = false;
        }

        // Saves older than version 40 skip the dungeon unlock hint when the player has already
        // prestiged or is past the dungeon progress requirement.
        if (versionNumber < 40)
        {
            if (PlayerSystem.Instance.PrestigeCount > 0 || (int)PlayerSystem.Instance.Progress > FormulaSettings.Instance.gameVars.dailyDungeonProgressRequirement)
            {
                HasDailyDungeonUnlocked = true;
            }
        }

        // Must come after all flags are final, because it detaches the handlers that Load attached
        // for flags that are now true.
        PostLoadChecking();
    }

    #endregion


    /// <summary>
    /// Clears the monthly flag and re-attaches both handlers, as Load does, so the tutorial can run
    /// again.
    /// </summary>
    public void ResetFirstMonthlyEventTutorial()
    {
        if (HasFirstMonthlyEventAvailable)
        {
            HasFirstMonthlyEventAvailable = false;

            PlayerSystem.Instance.OnProgressUpdated += CheckFirstMonthlyEvent;
            UIManager.Instance.ancientScarabButton.OnClick += CheckFirstMonthlyEvent;
        }
    }

}
