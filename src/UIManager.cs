/*
 * Drives the game's on-screen layer as one scene-wide instance. Start wires button clicks and
 * system events to handlers, and LoadAsyncCoroutine then fetches the object pools and initializes
 * the upgrade lists one frame at a time; after that, other systems call the public Show, Hide and
 * Update methods. Menu state lives in isMenuOpen and lastOpenedMenuIndex, and every path that
 * opens a tab goes through ShowMenu and HideAllMenuList, so only one list is active and its tab
 * button is disabled. Left-side offer and event buttons share one vertical stack whose slots are
 * computed from two ordered lists, with event buttons always placed below every offer button.
 * Update handles the timeout of the gem and relic readouts and the Escape key.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Derives from MonoSingleton, so other code reaches it as UIManager.Instance. Most public methods
/// touch fields that are only set in Start or LoadAsyncCoroutine, so they expect both to have run.
/// </summary>
public class UIManager : MonoSingleton<UIManager> {

	public Camera uiCamera;
	public ObjectLayer uiLayer;
	public GameObject uiContainer;

	[Header ("HUD")]
	public IconText playerGoldText;
    public IconText playerGemText;
    public IconText playerRelicText;
	/// <summary>
	/// Seconds the gem or relic readout stays visible after it was last shown. Update hides both
	/// readouts and uiGemMask once Time.time passes playerGemTextLastShowTime plus this value. With
	/// zero, a readout is hidden on the first later frame where Time.time has advanced.
	/// </summary>
	public float playerGemTextShowDuration;
	public tk2dUIProgressBar monsterHealthBar;
	public tk2dTextMesh monsterHealthText;
	public tk2dUIMultipleProgressBar monsterCooldownBar;
	public tk2dTextMesh monsterTimerText;
	public Transform bossObstacle;
	public ProgressRuler progressRuler;
	public tk2dSprite goldIcon;
    public tk2dTextMesh prestigeText;
	public SpriteButton leaveBossButton;
	public SpriteButton fightBossButton;
	public SpriteButton leaveDungeonButton;
	public SpriteButton reconnectTournamentButton;
	public BurrowCrabLaunchButton launchBurrowCrabButton;
	public AncientScarabButton ancientScarabButton;

	[Header ("Menu")]
	public Transform uiMenu;
	public Transform uiMenuButtonIcon;
	public SpriteButton settingsMenuButton;
	public tk2dSprite settingsMenuButtonIconSprite;
	public SpriteButton upgradeMenuButton;
	public tk2dUILayout uiLayoutMenuBar;
    public Transform layoutSkillBarTransform;
	public tk2dUILayout layoutMenuContent;
	public GameObject menuContentObject;
	/// <summary>
	/// Order matters: Start binds entries 0 to 4 to the player creature list, auto creature list,
	/// power-ups, artifacts and shop, and lastOpenedMenuIndex refers to these positions. The array
	/// needs at least five entries or Start throws.
	/// </summary>
	public MenuTabButton[] uiMenuTabButtons;
	public GameObject uiOuter;
	public GameObject uiPlayerCreatureList;
	public GameObject uiAutoCreatureList;
	public GameObject uiPowerUpList;
	public GameObject uiArtifactList;
    public GameObject uiShop;
    public GameObject uiGemMask;
    public IconText playerGemText2;
    public IconText playerRelicsText2;
    public BuyArtifactButton buyArtifactButton;
	public tk2dTextMesh queenDpsText;
	public tk2dTextMesh crabDamageText;
	public tk2dTextMesh totalDpsText;
	/// <summary>
	/// Used in two places: ShowMenu moves uiMenu to this local Y, and Start uses it as the base
	/// height of the menu content, adding between 0 and 110 extra units.
	/// </summary>
	public float menuHeight;
	public Text playerNameText;
	public CustomCreatureUI playerCustomCreatureUI;

    public SpriteButton skillTreeButton;
    public SkillTreeManager skillTreeManager;

	[Header ("Side Buttons")]
	public SpriteButton offlineGoldButton;
	public SpriteButton dailyDungeonButton;
	public SpriteButton monsterGoldBoostButton;
	public EvmevanCrabOfferButton evmevanCrabOfferButton;
	public PearlValuePackOfferButton pearlValuePackOfferButton;
	public TournamentSideButton joinTournamentButton;
	public SpriteButton garnetGemsPackOfferButton;
	public VipSubscriptionOfferButton vipSubscriptionOfferButton;
	public SpriteButton butterflyEventButton;
    public SpriteButton coopButton;
    public SpriteButton gemsPackOfferButton;
    public SpriteButton idolQuestButton;
    public Transform rightSideButtonContainer;

	[Header ("Camera Anchors")]
	//ANCHORS
	public tk2dCameraAnchor topCameraAnchor;
	public tk2dCameraAnchor bottomCameraAnchor;
	public tk2dCameraAnchor leftCameraAnchor;
	public tk2dCameraAnchor rightCameraAnchor;
	public tk2dCameraAnchor progressRulerCameraAnchor;
	//INITIAL VALUES
	Vector2 topCameraInitialOffset;
	Vector2 bottomCameraInitialOffset;
	Vector2 leftCameraInitialOffset;
	Vector2 rightCameraInitialOffset;
	Vector2 progressRulerCameraInitialOffset;

	[Header("Alert Icons")]
	public AlertIcon menuButtonAlertIcon;
	public AlertIcon crabTabAlertIcon;
	public AlertIcon queenTabAlertIcon;
	public AlertIcon powerupTabAlertIcon;
	public AlertIcon settingsButtonAlertIcon;
	public AlertIcon skillTreeAlertIcon;
	public AlertIcon vipSubscriptionAlertIcon;
	public AlertIcon newCreaturePartAlertIcon;
	/// <summary>
	/// Each of these is shown by ShowMenu and hidden by HideMenu, so their visibility follows the
	/// menu's open state.
	/// </summary>
	public AlertIcon[] menuTabButtonAlertIcons;

	[Header("Others")]
	public tk2dBaseSprite whiteOverlay;
	public tk2dBaseSprite blackOverlay;
	public CrabUnlockedMessage crabUnlockedMessage;
	public BossMessage bossMessage;
	public GameObject processingOverlay;
	public SlidingMessage slidingMessage;

	public NewArtifactEffect newArtifactEffect;
    public ClaimAchievementGemEffect gemExplosionEffect;
    public OfflineGoldEffect offlineGoldEffect;

    public ReceiveGemEffect receiveGemEffect;
    public ReceiveRewardEffect receiveRewardEffect;
    public ReceiveTournamentRewardEffect receiveTournamentRewardEffect;
    public CrystalExplosionEffect crystalExplosionEffect;
    public SkillPointExplosionEffect skillPointExplosionEffect;
    public ReceiveTournamentRewardEffect receiveRewardGravityEffect;

    /// <summary>
    /// displayTextContainer is reparented between these two holders whenever the menu opens or
    /// closes. SetParent is called with worldPositionStays false, so the container keeps its local
    /// position and takes the new holder's placement.
    /// </summary>
    public Transform displayTextContainerWhenMenuClosed;
    public Transform displayTextContainerWhenMenuOpened;
    public Transform displayTextContainer;
    /// <summary>
    /// Checked first by DisplayDamageNumber, DisplayDodgeText, DisplayBlockText and
    /// DisplayGoldText. When false, those return before a pool object is requested, so no floating
    /// text appears.
    /// </summary>
    public bool showFloatingText;

    private bool isMenuOpen;
    /// <summary>
    /// Starts at 0, so the first ShowMenu reopens the player creature tab. Each tab method
    /// overwrites it, and HideMenu leaves it unchanged, so reopening the menu returns to the last
    /// tab.
    /// </summary>
    private int lastOpenedMenuIndex;

    private ObjectPool displayTextObjectPool;
	/// <summary>
	/// Shared by the gem and the relic readout: whichever was shown last restarts the same timeout
	/// in Update.
	/// </summary>
	private float playerGemTextLastShowTime;
	private ObjectPool damageTextPool;
	private ObjectPool criticalDamageTextPool;
	private ObjectPool dodgeTextPool;
	private ObjectPool blockTextPool;
	private ObjectPool coinAmountPool;

    /// <summary>
    /// Position in these lists is the on-screen order from top to bottom. Offer slot i sits at Y =
    /// -171 - 200*i, and event slot k sits at -171 - 200*(k + offer count). Any change to the offer
    /// list must therefore be followed by ShiftLeftSideEventButtons, or the event buttons overlap
    /// or leave a gap.
    /// </summary>
    private List<Transform> leftSideOfferButtonsList = new List<Transform>();
    private List<Transform> leftSideEventButtonsList = new List<Transform>();
    /// <summary>
    /// Floating display texts in stacking order, each 75 units above the previous one. An entry
    /// stays listed until CheckDisplayText finds its object inactive, or until PrestigeReset clears
    /// the list.
    /// </summary>
    private List<DisplayTextWithTimer> displayTextList = new List<DisplayTextWithTimer>();

    /// <summary>
    /// Gates the Escape handling in Update. Start sets it to true, ShowProcessingOverlay turns it
    /// off and HideProcessingOverlay turns it back on.
    /// </summary>
    public bool IsBackButtonEnabled {
        get;
        set;
    }

#region Monobehaviour Functions
    /// <summary>
    /// Reads the anchors' pixel offsets before any ToggleUI tween can move them. base.Awake runs
    /// first.
    /// </summary>
    protected override void Awake ()
    {
        base.Awake();
        topCameraInitialOffset = topCameraAnchor.AnchorOffsetPixels;
        bottomCameraInitialOffset = bottomCameraAnchor.AnchorOffsetPixels;
        leftCameraInitialOffset = leftCameraAnchor.AnchorOffsetPixels;
        rightCameraInitialOffset = rightCameraAnchor.AnchorOffsetPixels;
        progressRulerCameraInitialOffset = progressRulerCameraAnchor.AnchorOffsetPixels;
    }

    /// <summary>
    /// Hooks every click and system event, sizes the menu content to the camera and starts a sweep
    /// that runs CheckDisplayText every half second. PlayerSystem, CustomCreatureManager,
    /// GameManager, EventBugManager and the other singletons used here must already exist, because
    /// their Instance members are used directly.
    /// </summary>
    void Start () {
        IsBackButtonEnabled = true;

        uiMenuTabButtons[0].OnClick += ShowPlayerCreatureUpgradeList;
        uiMenuTabButtons[1].OnClick += ShowAutoCreatureUpgradeList;
        uiMenuTabButtons[2].OnClick += ShowPowerUpUpgradeList;
        uiMenuTabButtons[3].OnClick += ShowArtifactUpgradeList;
        uiMenuTabButtons[4].OnClick += ShowShopList;
        settingsMenuButton.OnClick += ShowMenuPopUp;

        upgradeMenuButton.OnClick += ToggleMenu;
        skillTreeButton.OnClick += SkillTreeButtonClickHandler;
        ancientScarabButton.OnClick += AncientScarabButtonClickHandler;

        PlayerSystem.Instance.OnDisplayedGoldUpdated += GoldUpdatedHandler;
        PlayerSystem.Instance.OnDisplayedGemsUpdated += GemUpdatedHandler;
        PlayerSystem.Instance.OnDisplayedRelicsUpdated += RelicsUpdatedHandler;
        PlayerSystem.Instance.OnNameChanged += PlayerNameChangedHandler;
        CustomCreatureManager.Instance.PlayerCustomCreatureUpdated += PlayerCustomCreatureUpdatedHandler;
        PlayerCreatureSystem.Instance.OnAverageStatsRecalculated += CrabDamageRecalculatedHandler;
        AutoCreatureSystem.Instance.OnTotalAutoCreatureDPSRecalculated += QueenDPSRecalculatedHandler;

        GameManager.Instance.OnGamePaused += GameManagerGamePausedHandler;
        GameManager.Instance.OnGameResumed += GameManagerResumedHandler;

        skillTreeManager.OnShown += SkillTreeManagerShownHandler;
        skillTreeManager.OnHidden += SkillTreeManagerHiddenHandler;

		// While a premium spawn runs, the right-side button container slides to local X 150 and
		// then returns to X 0 when the spawn ends, both animated.
		EventBugManager.Instance.OnPremiumSpawnBegin += delegate() {
			MinimizeRightSideIcons(true);
		};
		EventBugManager.Instance.OnPremiumSpawnEnded += delegate() {
			MaximizeRightSideIcons(true);
		};

        leaveBossButton.OnClick += LeaveBossButtonClickHandler;
        fightBossButton.OnClick += FightBossButtonClickHandler;
        leaveDungeonButton.OnClick += LeaveDungeonButtonClickHandler;
        reconnectTournamentButton.OnClick += ReconnectTournamentButton_OnClick;

        offlineGoldButton.OnClick += OfflineGoldButtonClickHandler;
        dailyDungeonButton.OnClick += DailyDungeonButtonClickHandler;
        evmevanCrabOfferButton.OnClick += EvmevanCrabOfferButtonClickHandler;
        vipSubscriptionOfferButton.OnClick += VipSubscriptionOfferButtonClickHandler;
        joinTournamentButton.OnClick += TournamentButtonClickHandler;
        coopButton.OnClick += CoopButtonClickHandler;

        // These buttons have no named handler: each click opens one fixed pop-up type through
        // PopUpManager.
        monsterGoldBoostButton.OnClick += delegate {
			MonoSingleton<PopUpManager>.Instance.ShowPopUp(PopUpManager.PopUpType.MONSTER_GOLD_BOOST);
        };

		pearlValuePackOfferButton.OnClick += delegate {
			MonoSingleton<PopUpManager>.Instance.ShowPopUp(PopUpManager.PopUpType.PEARL_VALUE_PACK_LIMITED_OFFER);
		};

		garnetGemsPackOfferButton.OnClick += delegate {
			MonoSingleton<PopUpManager>.Instance.ShowPopUp(PopUpManager.PopUpType.GARNET_GEMS_PACK_LIMITED_OFFER);
		};

        butterflyEventButton.OnClick += delegate {
			MonoSingleton<PopUpManager>.Instance.ShowPopUp(PopUpManager.PopUpType.EASTER_EVENT);
		};

        gemsPackOfferButton.OnClick += delegate {
			MonoSingleton<PopUpManager>.Instance.ShowPopUp(PopUpManager.PopUpType.GEMS_PACK_LIMITED_OFFER);
		};

		idolQuestButton.OnClick += delegate {
			MonoSingleton<PopUpManager>.Instance.ShowPopUp(PopUpManager.PopUpType.IDOLQUEST);
		};

		// The viewport rect is read before fitting, so cameraRect.yMin below is the camera's
		// bottom edge in the same space as the layout bounds.
		Rect cameraRect = uiCamera.GetViewportRect2D ();
		uiLayoutMenuBar.FitToCamera (uiCamera, Tk2dExtensions.CameraFitMode.StretchHorizontal);
        layoutMenuContent.FitToCamera (uiCamera, Tk2dExtensions.CameraFitMode.StretchHorizontal);
		// The menu content is stretched to camera width, and its bottom edge is set so its height
		// equals menuHeight plus the gap between its top and the camera bottom, clamped to 0 to
		// 110. Example: with menuHeight 600 and a top 40 above yMin, offset is 40 and the height
		// is 640. A gap of 200 clamps to 110, giving 710, and a negative gap clamps to 0.
		float offset = Mathf.Clamp(layoutMenuContent.GetBoundsTop() - cameraRect.yMin, 0.0f, 110.0f);
		float newHeight = menuHeight + offset;
		layoutMenuContent.SetBoundsBottom(layoutMenuContent.GetBoundsTop() - newHeight);

		// Both overlays start inactive; the Show and FadeIn methods activate them again before
		// use.
		whiteOverlay.gameObject.SetActive (false);
		blackOverlay.gameObject.SetActive (false);

		// These two alert icons start hidden, while the others keep whatever state the scene gives
		// them.
		crabTabAlertIcon.SetActive (false);
		vipSubscriptionAlertIcon.SetActive (false);

		//check display text every 0.5 seconds
		InvokeRepeating("CheckDisplayText", 0.5f, 0.5f);
	}

    /// <summary>
    /// Must be run as a coroutine by the caller. The pools are fetched before the first yield, and
    /// each later yield return null puts one list's Init or the skill tree Load in its own frame.
    /// It ends by opening tab 0 and then hiding the menu, which leaves the lists initialized,
    /// lastOpenedMenuIndex at 0 and the menu closed. Finally it snaps the right-side icons to X 0
    /// without animation.
    /// </summary>
    public IEnumerator LoadAsyncCoroutine ()
    {
        // Pools are looked up by string key. Every floating text and display text method uses
        // these fields, so those methods can't be called before this point.
        displayTextObjectPool = ObjectPoolManager.Instance.GetPool ("DisplayText");

		damageTextPool = ObjectPoolManager.Instance.GetPool ("DamageNumber");
		criticalDamageTextPool = ObjectPoolManager.Instance.GetPool ("CriticalDamageNumber");
		dodgeTextPool = ObjectPoolManager.Instance.GetPool ("DodgeText");
		blockTextPool = ObjectPoolManager.Instance.GetPool ("BlockText");
		coinAmountPool = ObjectPoolManager.Instance.GetPool ("CoinAmount");

		yield return null;
        uiPlayerCreatureList.GetComponent <PlayerCreatureUpgradeList> ().Init ();

        yield return null;
        uiAutoCreatureList.GetComponent <AutoCreatureUpgradeList> ().Init ();

        yield return null;
        uiPowerUpList.GetComponent <PowerUpUpgradeList> ().Init ();

        yield return null;
        uiArtifactList.GetComponent <ArtifactUpgradeList> ().Init ();

        yield return null;
        uiShop.GetComponent <ShopMenuList> ().Init ();

        yield return null;
		idolQuestButton.GetComponent<IdolQuestSpriteButton>().Init();
        yield return null;

        ancientScarabButton.GetComponent<AncientScarabButton>().Init();

        yield return null;
        skillTreeManager.Load ();

        // isMenuOpen is still false here, so this call opens the menu, and ShowMenu also clicks
        // the stored tab. The HideMenu that follows is what leaves the game starting with the menu
        // closed.
        ShowPlayerCreatureUpgradeList ();
        HideMenu ();
		MaximizeRightSideIcons(false);
    }

    void Update () {

		// Hides both readouts and the mask once the shared timeout has passed. SetActiveWithCheck
		// is used every frame, so the cost of repeating this stays small.
		if (playerGemTextLastShowTime + playerGemTextShowDuration < Time.time) {
            playerGemText.gameObject.SetActiveWithCheck(false);
            playerRelicText.gameObject.SetActiveWithCheck(false);
            uiGemMask.SetActiveWithCheck(false);
		}

		// The Escape key is handled in a fixed priority order: an open skill tree is hidden first,
		// then the top pop-up, then an open menu, and only when none of these apply is the quit
		// dialog shown.
		if (IsBackButtonEnabled && Input.GetKeyDown (KeyCode.Escape)) {
			if (SkillTreeManager.Instance.IsSkillTreeActive) {
				SkillTreeManager.Instance.Hide ();
			} else if (PopUpManager.Instance.StackCount > 0) {
				// Only the top pop-up is considered. If it isn't cancellable, the key press does
				// nothing, and neither the menu nor the quit dialog is reached.
				PopUp p = PopUpManager.Instance.PeekStack ();
				if (p.isCancellable) {
					p.CancelPopUp ();
				}
			} else if (CheckIsMenuOpen ()) {
				HideMenu ();
			} else {
				// The native dialog gets an empty title, the localized quit message and localized
				// OK and Cancel labels. Its answer comes back through onQuitReturned.
				PluginAgent.Instance.callDialogBox (string.Empty, Language.Get ("ui_text_quitmessage"), Language.Get ("ui_text_ok"), Language.Get ("ui_text_cancel"), onQuitReturned);
			}
		}
	}

    /// <summary>
    /// Only a yes answer acts. SaveGame runs before Application.Quit so the save happens before the
    /// app exits; a no answer leaves the game running unchanged.
    /// </summary>
    void onQuitReturned (bool _yes)
    {
        if (_yes) {
            GameManager.Instance.SaveGame (false);
            Application.Quit ();
        }
    }

#endregion
    /// <summary>
    /// Pulls every HUD value straight from the systems instead of waiting for change events;
    /// PrestigeReset uses it this way. UpdatePlayerGemText and UpdatePlayerRelicsText each make
    /// their readout visible, so both readouts and the mask are hidden again afterwards and a
    /// refresh doesn't pop them up. Progress is cast to int before it reaches the ruler.
    /// </summary>
    public void RefreshAllUI () {
        UpdateProgress((int)PlayerSystem.Instance.Progress);
        UpdatePlayerGoldText (PlayerSystem.Instance.DisplayedGold);
        UpdatePlayerGemText (PlayerSystem.Instance.DisplayedGems);
        UpdatePlayerRelicsText (PlayerSystem.Instance.DisplayedRelics);
        UpdateBuyArtifactButton ();
        UpdatePlayerCreatureAverageDamage ();
        UpdateAutoCreatureTotalDPS ();
        UpdatePlayerName (PlayerSystem.Instance.Name);
        UpdatePrestigeText (PlayerSystem.Instance.PrestigeCount);
        UpdatePlayerCustomCreatureUI ();

        playerGemText.gameObject.SetActiveWithCheck(false);
        playerRelicText.gameObject.SetActiveWithCheck(false);
        uiGemMask.SetActiveWithCheck(false);

        UpdateLaunchBurrowCrabButton ();
    }

    public void UpdateProgress (int progress) {
        progressRuler.SetProgress(progress);
    }

    /// <summary>
    /// Both defaults give a one-step move that lasts one second; the stepping itself is done by
    /// ProgressRuler.
    /// </summary>
    public void MoveProgressRuler (int moveProgress = 1, float tweenDuration = 1.0f) {
        progressRuler.MoveRulerForward(moveProgress, tweenDuration);
    }

    public void UpdatePlayerGoldText (BigNumber gold) {
		playerGoldText.SetText(NumberUtils.ToGameDisplayString (gold));
    }

    /// <summary>
    /// Updates the timed readout and shows it, which restarts the shared timeout. It also updates
    /// playerGemText2, which is set here but never shown or hidden by this class.
    /// </summary>
    public void UpdatePlayerGemText (int gem) {
		playerGemText.SetText(gem.ToString());
		ShowPlayerGemText();
        playerGemText2.SetText(gem.ToString());
    }

	/// <summary>
	/// The gem and relic readouts share uiGemMask and one timestamp, so showing one hides the other
	/// and restarts the timeout for both.
	/// </summary>
	public void ShowPlayerGemText() {
        uiGemMask.SetActiveWithCheck(true);
        playerRelicText.gameObject.SetActiveWithCheck(false);
		playerGemText.gameObject.SetActiveWithCheck(true);
		playerGemTextLastShowTime = Time.time;
	}

    /// <summary>
    /// The relic counterpart of UpdatePlayerGemText: sets the timed readout, shows it, then updates
    /// playerRelicsText2.
    /// </summary>
    public void UpdatePlayerRelicsText (int relic) {
        playerRelicText.SetText(relic.ToString());
        ShowPlayerRelicText();
        playerRelicsText2.SetText(relic.ToString());
    }

    public void ShowPlayerRelicText() {
        uiGemMask.SetActiveWithCheck(true);
        playerGemText.gameObject.SetActiveWithCheck(false);
        playerRelicText.gameObject.SetActiveWithCheck(true);
        playerGemTextLastShowTime = Time.time;
    }

	/// <summary>
	/// The tween's id is goldIcon itself, so DOTween.IsTweening(goldIcon) finds it. While a pulse
	/// is running, further calls are ignored instead of stacking. The icon scales to 1.2 and back
	/// over two yoyo loops of 0.2 s, about 0.4 s in total.
	/// </summary>
	public void PlayGoldReceivedAnimation () {
		if(!DOTween.IsTweening(goldIcon)) {
			goldIcon.DOToScale(new Vector3(1.2f, 1.2f, 1.0f), 0.2f).SetLoops(2, LoopType.Yoyo).SetRecyclable(true).SetId(goldIcon);
		}
	}

	/// <summary>
	/// Each of these handlers reads the current value from its system when the event fires instead
	/// of taking it from event arguments.
	/// </summary>
	private void GoldUpdatedHandler() {
		UpdatePlayerGoldText (PlayerSystem.Instance.DisplayedGold);
	}

    private void GemUpdatedHandler() {
		UpdatePlayerGemText (PlayerSystem.Instance.DisplayedGems);
	}

    private void RelicsUpdatedHandler () {
        UpdatePlayerRelicsText (PlayerSystem.Instance.DisplayedRelics);
    }

	private void CrabDamageRecalculatedHandler() {
		UpdatePlayerCreatureAverageDamage ();
	}

	private void QueenDPSRecalculatedHandler() {
		UpdateAutoCreatureTotalDPS ();
	}

	/// <summary>
	/// Inserts the formatted average damage into a localized format string; the argument true is
	/// passed on to tk2dTextMesh.SetText with the text.
	/// </summary>
	public void UpdatePlayerCreatureAverageDamage () {
		string crabDamageFormat = Language.Get ("ui_textformat_crabdamage");
		string crabDamageText = string.Format (crabDamageFormat, NumberUtils.ToGameDisplayString (PlayerCreatureSystem.Instance.AverageDamage));
		this.crabDamageText.SetText (crabDamageText, true);
	}

	public void UpdateAutoCreatureTotalDPS () {
		string queenDpsFormat = Language.Get ("ui_textformat_queendps");
		string queenDpsText = string.Format (queenDpsFormat, NumberUtils.ToGameDisplayString (AutoCreatureSystem.Instance.TotalAutoCreatureDPS));
		this.queenDpsText.SetText (queenDpsText, true);
	}

	/// <summary>
	/// The DPS is rounded with BigNumber.Round before it is formatted for display.
	/// </summary>
	public void UpdateTotalDPS (BigNumber dps) {
        totalDpsText.SetText (NumberUtils.ToGameDisplayString (BigNumber.Round (dps)));
    }

	/// <summary>
	/// The bar takes the monster's health ratio as is, and the label puts the formatted current
	/// health into the localized HP format.
	/// </summary>
	public void UpdateMonsterHealthUI (Monster monster) {
		monsterHealthBar.Value = monster.GetHealthRatio ();
		string healthFormat = Language.Get ("ui_textformat_hp");
		monsterHealthText.SetText (string.Format (healthFormat, NumberUtils.ToGameDisplayString (monster.CurrentHealth)));
	}

	/// <summary>
	/// The bar shows 1 minus the given ratio, clamped to 0..1. Example: 0.25 fills it to 0.75, 1.3
	/// empties it to 0, and -0.2 fills it to 1.
	/// </summary>
	public void UpdateMonsterTimerBar (float ratio) {
		monsterCooldownBar.Value = Mathf.Clamp01 (1.0f - ratio);
	}

	public void UpdateMonsterTimerText (float seconds) {
		// The format "0.0" rounds to one decimal: 3.14159 shows as "3.1" and 12.96 as "13.0".
		monsterTimerText.SetText (seconds.ToString ("0.0"));
	}

	public void ToggleMonsterTimerUI (bool isVisible) {
        monsterCooldownBar.gameObject.SetActiveWithCheck(isVisible);
        monsterTimerText.gameObject.SetActiveWithCheck(isVisible);
	}

    public bool CheckIsMenuOpen () {
        return isMenuOpen;
    }

    /// <summary>
    /// Hides the outer HUD panel, raises uiMenu by menuHeight and turns the arrow icon to 0
    /// degrees; HideMenu reverses each of these steps. isMenuOpen is set before the stored tab is
    /// clicked, so tab methods reached from that click don't call ShowMenu again.
    /// </summary>
    public void ShowMenu () {
        uiOuter.SetActiveWithCheck(false);
        menuContentObject.SetActiveWithCheck(true);
        uiMenu.SetLocalPositionY(menuHeight);
        uiMenuButtonIcon.eulerAngles = new Vector3(0, 0, 0);
		for (int i = 0; i < menuTabButtonAlertIcons.Length; i++) {
			menuTabButtonAlertIcons [i].Show ();
		}
		isMenuOpen = true;


        // While the menu is open, the skill bar is moved to local Z 0 and deactivated; HideMenu
        // moves it to Z -2 and reactivates it.
        layoutSkillBarTransform.SetLocalPositionZ(0);
        layoutSkillBarTransform.gameObject.SetActiveWithCheck(false);
        menuButtonAlertIcon.SetActive (false);

        displayTextContainer.SetParent(displayTextContainerWhenMenuOpened, false);
        // HasIndex guards the stored index. The last tab is reselected through the button's
        // TriggerClick instead of calling its Show method directly.
        if (uiMenuTabButtons.HasIndex(lastOpenedMenuIndex)) {
            uiMenuTabButtons[lastOpenedMenuIndex].TriggerClick ();
        }
	}

	/// <summary>
	/// HideAllMenuList turns uiOuter off, so uiOuter must be turned on afterwards, as the next line
	/// does. Reversing these two calls would leave the outer HUD panel hidden while the menu is
	/// closed.
	/// </summary>
	public void HideMenu () {
        HideAllMenuList ();
        uiOuter.SetActiveWithCheck(true);
		uiMenu.SetLocalPositionY(0);
        uiMenuButtonIcon.eulerAngles = new Vector3(0, 0, 180);
		for (int i = 0; i < menuTabButtonAlertIcons.Length; i++) {
			menuTabButtonAlertIcons [i].Hide ();
		}

        isMenuOpen = false;

        layoutSkillBarTransform.SetLocalPositionZ(-2);
        layoutSkillBarTransform.gameObject.SetActiveWithCheck(true);
        menuContentObject.SetActiveWithCheck(false);
        menuButtonAlertIcon.SetActive (true);

        // Moves the floating display texts back to the holder used while the menu is closed.
        displayTextContainer.SetParent(displayTextContainerWhenMenuClosed, false);
	}

	public void ToggleMenu () {
		if (isMenuOpen) {
            HideMenu ();
        } else {
            ShowMenu ();
		}
    }

    /// <summary>
    /// All five tab methods share one pattern: open the menu if it is closed, hide every list and
    /// re-enable every tab, then show this list, disable its own tab button and record its index
    /// for the next ShowMenu. Only the list object and the index differ between them.
    /// </summary>
    public void ShowPlayerCreatureUpgradeList () {
        if (!isMenuOpen) {
            ShowMenu ();
        }
        HideAllMenuList ();
        uiPlayerCreatureList.SetActiveWithCheck(true);
		uiMenuTabButtons[0].IsEnabled = false;
        lastOpenedMenuIndex = 0;
    }

    public void ShowAutoCreatureUpgradeList () {
        if (!isMenuOpen) {
            ShowMenu ();
        }
        HideAllMenuList ();
        uiAutoCreatureList.SetActiveWithCheck(true);
		uiMenuTabButtons[1].IsEnabled = false;
        lastOpenedMenuIndex = 1;
    }

    public void ShowPowerUpUpgradeList () {
        if (!isMenuOpen) {
            ShowMenu ();
        }
        HideAllMenuList ();
        uiPowerUpList.SetActiveWithCheck(true);
		uiMenuTabButtons[2].IsEnabled = false;
        lastOpenedMenuIndex = 2;
    }

    public void ShowArtifactUpgradeList () {
        if (!isMenuOpen) {
            ShowMenu ();
        }
        HideAllMenuList ();
        uiArtifactList.SetActiveWithCheck(true);
		uiMenuTabButtons[3].IsEnabled = false;
        lastOpenedMenuIndex = 3;
    }

    public void ShowShopList () {
        if (!isMenuOpen) {
            ShowMenu ();
        }
        HideAllMenuList ();
        uiShop.SetActiveWithCheck(true);
		uiMenuTabButtons[4].IsEnabled = false;
        lastOpenedMenuIndex = 4;
    }

    /// <summary>
    /// Also turns uiOuter off. Every tab button is re-enabled, so the caller must disable the
    /// active tab afterwards.
    /// </summary>
    void HideAllMenuList () {
        uiOuter.SetActiveWithCheck(false);
        uiPlayerCreatureList.SetActiveWithCheck(false);
        uiAutoCreatureList.SetActiveWithCheck(false);
        uiPowerUpList.SetActiveWithCheck(false);
        uiArtifactList.SetActiveWithCheck(false);
        uiShop.SetActiveWithCheck(false);
		for (int i = 0; i < uiMenuTabButtons.Length; i++) {
			uiMenuTabButtons [i].IsEnabled = true;
		}
    }

	/// <summary>
	/// The button is disabled before LeaveBoss runs, and only ShowLeaveBossButton enables it again.
	/// The fight-boss and leave-dungeon handlers below follow the same order.
	/// </summary>
	private void LeaveBossButtonClickHandler () {
		leaveBossButton.IsEnabled = false;
		GameManager.Instance.LeaveBoss ();
	}

	private void FightBossButtonClickHandler () {
		fightBossButton.IsEnabled = false;
		GameManager.Instance.FightBoss ();
	}

	private void LeaveDungeonButtonClickHandler () {
		leaveDungeonButton.IsEnabled = false;
		GameManager.Instance.LeaveDailyDungeon ();
	}

	/// <summary>
	/// Unlike the other game mode buttons, this one stays enabled after a click, so each tap calls
	/// ReconnectTournament again.
	/// </summary>
	private void ReconnectTournamentButton_OnClick () {
		GameManager.Instance.ReconnectTournament ();
	}

    /// <summary>
    /// Each hide is called without animation, so all four buttons jump to their hidden position at
    /// once.
    /// </summary>
    public void HideAllGameModeButton () {
        HideLeaveBossButton ();
        HideFightBossButton ();
        HideLeaveDungeonButton ();
        HideReconnectTournamentButton ();
    }

    /// <summary>
    /// All game mode buttons sit at local Y -30 when shown and 478 when hidden. DOComplete first
    /// jumps any running tween to its end, so the new move starts from a settled position and two
    /// tweens never fight over Y.
    /// </summary>
    public void ShowLeaveBossButton (bool showAnimation = false) {
        leaveBossButton.IsEnabled = true;

        leaveBossButton.transform.DOComplete ();
        if (showAnimation) {
            leaveBossButton.transform.DOLocalMoveY (-30, 0.5f).SetEase (Ease.InOutCirc);
        } else {
            leaveBossButton.transform.SetLocalPositionY (-30);
        }
    }

    public void HideLeaveBossButton (bool showAnimation = false) {
        leaveBossButton.IsEnabled = false;

        leaveBossButton.transform.DOComplete ();
        if (showAnimation) {
            leaveBossButton.transform.DOLocalMoveY (478, 0.5f).SetEase (Ease.InOutCirc);
        } else {
            leaveBossButton.transform.SetLocalPositionY (478);
        }
    }

    public void ShowFightBossButton (bool showAnimation = false) {
        fightBossButton.IsEnabled = true;

        fightBossButton.transform.DOComplete ();
        if (showAnimation) {
            fightBossButton.transform.DOLocalMoveY (-30, 0.5f).SetEase (Ease.InOutCirc);
        } else {
            fightBossButton.transform.SetLocalPositionY (-30);
        }
    }

    public void HideFightBossButton (bool showAnimation = false) {
        fightBossButton.IsEnabled = false;

        fightBossButton.transform.DOComplete ();
        if (showAnimation) {
            fightBossButton.transform.DOLocalMoveY (478, 0.5f).SetEase (Ease.InOutCirc);
        } else {
            fightBossButton.transform.SetLocalPositionY (478);
        }
    }

    public void ShowLeaveDungeonButton (bool showAnimation = false) {
        leaveDungeonButton.IsEnabled = true;

        leaveDungeonButton.transform.DOComplete ();
        if (showAnimation) {
            leaveDungeonButton.transform.DOLocalMoveY (-30, 0.5f).SetEase (Ease.InOutCirc);
        } else {
            leaveDungeonButton.transform.SetLocalPositionY (-30);
        }
    }

    public void HideLeaveDungeonButton (bool showAnimation = false) {
        leaveDungeonButton.IsEnabled = false;

        leaveDungeonButton.transform.DOComplete ();
        if (showAnimation) {
            leaveDungeonButton.transform.DOLocalMoveY (478, 0.5f).SetEase (Ease.InOutCirc);
        } else {
            leaveDungeonButton.transform.SetLocalPositionY (478);
        }
    }

    public void ShowReconnectTournamentButton (bool showAnimation = false) {
        reconnectTournamentButton.IsEnabled = true;

        reconnectTournamentButton.transform.DOComplete ();
        if (showAnimation) {
            reconnectTournamentButton.transform.DOLocalMoveY (-30, 0.5f).SetEase (Ease.InOutCirc);
        } else {
            reconnectTournamentButton.transform.SetLocalPositionY (-30);
        }
    }

    public void HideReconnectTournamentButton (bool showAnimation = false) {
        reconnectTournamentButton.IsEnabled = false;

        reconnectTournamentButton.transform.DOComplete ();
        if (showAnimation) {
            reconnectTournamentButton.transform.DOLocalMoveY (478, 0.5f).SetEase (Ease.InOutCirc);
        } else {
            reconnectTournamentButton.transform.SetLocalPositionY (478);
        }
    }

    /// <summary>
    /// Takes an object from the DisplayText pool and places it above the entries already listed, 75
    /// units apart: with two entries listed, the new one goes to Y 150. timerDelegate is passed to
    /// Show as is and may be null.
    /// </summary>
    public void ShowDisplayText (string text, tk2dSpriteData iconSpriteData, System.Func<float> timerDelegate = null) {
        GameObject displayTextObj = displayTextObjectPool.RequestObject ();
        DisplayTextWithTimer displayText = displayTextObj.GetComponent<DisplayTextWithTimer> ();
        displayText.Init ();
        displayText.UpdateDisplayText (text);
        displayText.UpdateIconSprite (iconSpriteData);
        displayText.transform.SetLocalPositionY (displayTextList.Count * 75.0f);
        displayText.Show (timerDelegate);
        displayTextList.Add (displayText);
    }

    /// <summary>
    /// Runs every 0.5 s through Start's InvokeRepeating. It snaps each entry to i*75 and drops
    /// entries whose object is inactive without advancing i, so the next entry takes the freed slot
    /// on the same pass. Example: A, B, C at 0, 75, 150 with B inactive; A stays at 0, B is removed
    /// and C moves to 75.
    /// </summary>
    public void CheckDisplayText () {
        for(int i = 0; i < displayTextList.Count; ) {
            displayTextList[i].transform.SetLocalPositionY (i * 75.0f);
            if (!displayTextList[i].gameObject.activeSelf) {
                displayTextList.Remove(displayTextList[i]);
            } else {
                i++;
            }
        }
    }

    /// <summary>
    /// Shows the black overlay at fixed half alpha with no tween.
    /// </summary>
    public void ShowBlackOverlay () {
        blackOverlay.SetAlpha(0.5f);
        blackOverlay.gameObject.SetActiveWithCheck(true);
    }

    public void HideBlackOverlay () {
        blackOverlay.gameObject.SetActiveWithCheck(false);
    }

    /// <summary>
    /// Resets alpha to 0 and activates the overlay before tweening, so the fade always starts from
    /// transparent. The returned tween lets the caller chain it or wait for it.
    /// </summary>
    public Tween FadeInBlackOverlay (float duration) {
        blackOverlay.SetAlpha(0);
        blackOverlay.gameObject.SetActiveWithCheck(true);
        return blackOverlay.DOToAlpha(0.5f, duration);
    }

    /// <summary>
    /// The overlay is deactivated only in OnComplete. If the tween is killed before it completes,
    /// the object stays active at whatever alpha it had reached.
    /// </summary>
    public Tween FadeOutBlackOverlay (float duration) {
        return blackOverlay.DOToAlpha(0, duration)
            .OnComplete(delegate () {
            blackOverlay.gameObject.SetActiveWithCheck(false);
        });
    }

    /// <summary>
    /// The white overlay fades to full opacity, while the black one stops at 0.5.
    /// </summary>
    public Tween FadeInWhiteOverlay (float duration) {
        whiteOverlay.SetAlpha(0);
        whiteOverlay.gameObject.SetActiveWithCheck(true);
        return whiteOverlay.DOToAlpha(1.0f, duration);
    }

    public Tween FadeOutWhiteOverlay (float duration) {
        return whiteOverlay.DOToAlpha(0, duration)
            .OnComplete (delegate () {
            whiteOverlay.gameObject.SetActiveWithCheck(false);
        });
    }

    /// <summary>
    /// Closes the menu and game mode buttons, resets the three upgrade lists, clears the display
    /// texts and closes five pop-ups without animation, then calls RefreshAllUI last so the HUD
    /// reads post-reset values. The artifact list and the shop are not reset here.
    /// </summary>
    public void PrestigeReset () {
        HideMenu ();
        HideAllGameModeButton ();
        uiPlayerCreatureList.GetComponent<PlayerCreatureUpgradeList> ().PrestigeReset ();
        uiAutoCreatureList.GetComponent<AutoCreatureUpgradeList> ().PrestigeReset ();
        uiPowerUpList.GetComponent<PowerUpUpgradeList> ().PrestigeReset ();

        HideBossObstacle (0.1f);

        // Deactivates each display text and clears the list at once instead of waiting for the
        // next CheckDisplayText sweep.
        for (int i = 0; i < displayTextList.Count; i++) {
            displayTextList[i].gameObject.SetActive (false);
        }
        displayTextList.Clear ();

        PopUpManager.Instance.HidePopUp (PopUpManager.PopUpType.DAILY_DUNGEON, _animateDown: false);
        PopUpManager.Instance.HidePopUp (PopUpManager.PopUpType.OFFLINE_GOLD, _animateDown: false);
        PopUpManager.Instance.HidePopUp (PopUpManager.PopUpType.PRESTIGE, _animateDown: false);
        PopUpManager.Instance.HidePopUp (PopUpManager.PopUpType.MENU, _animateDown: false);
        PopUpManager.Instance.HidePopUp (PopUpManager.PopUpType.AUTO_CREATURE_DETAILS, _animateDown: false);

        RefreshAllUI ();
    }

    public void UpdateBuyArtifactButton () {
        buyArtifactButton.UpdateArtifactCost ();
    }

    /// <summary>
    /// Pop-up methods follow one pattern: get the shared instance for a type, configure it, then
    /// show it. The cast requires the registered ARTIFACT_DETAILS pop-up to be an ArtifactPopUp;
    /// any other type throws InvalidCastException.
    /// </summary>
    public void DisplayArtifact (Artifact artifact) {
        ArtifactPopUp artifactPopUp = (ArtifactPopUp)PopUpManager.Instance.GetPopUp (PopUpManager.PopUpType.ARTIFACT_DETAILS);
        artifactPopUp.SetArtifact (artifact);
        PopUpManager.Instance.ShowPopUp (PopUpManager.PopUpType.ARTIFACT_DETAILS);
    }

    /// <summary>
    /// The obstacle belongs to BackgroundManager; bossObstacle is not used here.
    /// </summary>
    public void ShowBossObstacle (float tweenDuration) {
        BackgroundManager.Instance.Obstacle.Show(tweenDuration);
    }

    public void HideBossObstacle (float tweenDuration) {
        BackgroundManager.Instance.Obstacle.Hide();
    }

    public void ShowOfflineGoldButton(bool showAnimation = false) {
        ShowRightSideButton(offlineGoldButton, showAnimation);
    }

    public void HideOfflineGoldButton(bool showAnimation = false) {
        HideRightSideButton(offlineGoldButton, showAnimation);
    }

    /// <summary>
    /// The offline gold pop-up opens only when TimeManager reports server time as synced. Otherwise
    /// the internet-required pop-up is shown instead.
    /// </summary>
    private void OfflineGoldButtonClickHandler () {
        if (TimeManager.Instance.IsServerTimeSync) {
            PopUpManager.Instance.ShowPopUp(PopUpManager.PopUpType.OFFLINE_GOLD);
        } else {
            PopUpManager.Instance.ShowPopUp(PopUpManager.PopUpType.INTERNET_REQUIRED);
        }
    }

    private void DailyDungeonButtonClickHandler () {
        PopUpManager.Instance.ShowPopUp (PopUpManager.PopUpType.DAILY_DUNGEON);
    }

    public void ShowDailyDungeonButton(bool showAnimation = false) {
        ShowRightSideButton(dailyDungeonButton, showAnimation);
    }

    public void HideDailyDungeonButton(bool showAnimation = false) {
        HideRightSideButton(dailyDungeonButton, showAnimation);
    }

    public void ShowTournamentButton(bool showAnimation = false) {
        ShowRightSideButton(joinTournamentButton, showAnimation);
    }

    public void HideTournamentButton(bool showAnimation = false) {
        HideRightSideButton(joinTournamentButton, showAnimation);
    }

    /// <summary>
    /// These four setters hand the tournament state straight to the side button, which owns its own
    /// visuals.
    /// </summary>
    public void SetTournamentSideButtonAvailable() {
        joinTournamentButton.SetStatusAvailable();
    }

    public void SetTournamentSideButtonInProgress() {
        joinTournamentButton.SetStatusInProgress();
    }

    public void SetTournamentSideButtonEnded() {
        joinTournamentButton.SetStatusEnded();
    }

    public void SetTournamentSideButtonNotAvailable() {
        joinTournamentButton.SetStatusNotAvailable();
    }

    public void ShowDailyDungeonRewardsPopUp() {
        PopUpManager.Instance.ShowPopUp(PopUpManager.PopUpType.DAILY_DUNGEON_REWARD);
    }

	/// <summary>
	/// Icon, title and message are set on the shared pop-up before it is shown, so a later call
	/// overwrites the content of an earlier one.
	/// </summary>
	public void DisplayGeneralMessagePopUp (string title, string message, tk2dSpriteData icon) {
		GeneralMessagePopUp popUp = (GeneralMessagePopUp)PopUpManager.Instance.GetPopUp (PopUpManager.PopUpType.GENERAL_MESSAGE);
		popUp.SetIcon (icon);
		popUp.SetTitle (title);
		popUp.SetMessage (message);
		PopUpManager.Instance.ShowPopUp (PopUpManager.PopUpType.GENERAL_MESSAGE);
	}

	/// <summary>
	/// title, message and buttonText are passed together to SetMessage; an empty buttonText is
	/// passed on unchanged.
	/// </summary>
	public void DisplayAutoSizeMessagePopUp (string title, string message, string buttonText="") {
		AutoSizeMessagePopUp popUp = (AutoSizeMessagePopUp)PopUpManager.Instance.GetPopUp (PopUpManager.PopUpType.AUTOSIZE_MESSAGE);
		popUp.SetMessage (title, message, buttonText);
		PopUpManager.Instance.ShowPopUp (PopUpManager.PopUpType.AUTOSIZE_MESSAGE);
	}

	public void ShowMenuPopUp () {
		PopUpManager.Instance.ShowPopUp (PopUpManager.PopUpType.MENU);
	}

    /// <summary>
    /// The localized format gets three arguments: the creature name, the creature family's colour
    /// as a tk2d colour code, and the message text's current colour as a code. The message's own
    /// colour is read before formatting.
    /// </summary>
    public void ShowCrabUnlockedMessage (CreatureSlot slot) {
		Color color = crabUnlockedMessage.messageText.color;
		string unlockFormat = Language.Get ("ui_messageformat_crabunlocked");
		string message = string.Format (unlockFormat, slot.CreatureName, ColorSettingManager.Instance.GetUiTextCrabFamilyColor (slot.CreatureFamily).ToTk2dTextColorCode (), color.ToTk2dTextColorCode ());
        crabUnlockedMessage.Show(message, slot.CreatureThumbnailSprite);
    }

    public void ShowBossMessage () {
        bossMessage.Show ();
    }

	public void ShowAutoCreatureDetailsPopUp (AutoCreatureSlot slot) {
		AutoCreatureDetailsPopUp popUp = (AutoCreatureDetailsPopUp)PopUpManager.Instance.GetPopUp (PopUpManager.PopUpType.AUTO_CREATURE_DETAILS);
		popUp.SetCreatureSlot (slot);
		PopUpManager.Instance.ShowPopUp (PopUpManager.PopUpType.AUTO_CREATURE_DETAILS);
    }

	public void ShowPlayerCreatureDetailsPopUp (PlayerCreatureSlot slot) {
        PlayerCreatureDetailsPopUp popUp = (PlayerCreatureDetailsPopUp)PopUpManager.Instance.GetPopUp (PopUpManager.PopUpType.PLAYER_CREATURE_DETAILS);
		popUp.SetCreatureSlot (slot);
		PopUpManager.Instance.ShowPopUp (PopUpManager.PopUpType.PLAYER_CREATURE_DETAILS);
    }

    public void ShowSpecialCreatureDetailsPopUp (SpecialCreatureSlot slot) {
        SpecialCreatureDetailsPopUp popUp = (SpecialCreatureDetailsPopUp)PopUpManager.Instance.GetPopUp (PopUpManager.PopUpType.SPECIAL_CREATURE_DETAILS);
        popUp.SetCreatureSlot (slot);
        PopUpManager.Instance.ShowPopUp (PopUpManager.PopUpType.SPECIAL_CREATURE_DETAILS);
    }

    public void ShowPowerUpDetailsPopUp (PowerUp powerUp) {
        PowerUpDetailsPopUp popUp = (PowerUpDetailsPopUp)PopUpManager.Instance.GetPopUp (PopUpManager.PopUpType.POWERUP_DETAILS);
        popUp.SetPowerUp (powerUp);
        PopUpManager.Instance.ShowPopUp (PopUpManager.PopUpType.POWERUP_DETAILS);
    }

	/// <summary>
	/// Sets the bonus and the yes callback on the FAIRY_AD pop-up before showing it.
	/// </summary>
	public void ShowFairyAdPopUp (Fairy.Bonus bonus, System.Action onOptionYesCallback) {
		FairyAdPopUp popUp = (FairyAdPopUp)PopUpManager.Instance.GetPopUp (PopUpManager.PopUpType.FAIRY_AD);
		popUp.SetFairyBonus (bonus);
		popUp.SetCallbacks (onOptionYesCallback);
		PopUpManager.Instance.ShowPopUp (PopUpManager.PopUpType.FAIRY_AD);
	}

	/// <summary>
	/// Never calls ShowPopUp; it only switches the FAIRY_AD pop-up instance to its collect button
	/// with the given callback.
	/// </summary>
	public void ShowFairyCollectPopUp (System.Action onCollectCallback) {
		FairyAdPopUp popUp = (FairyAdPopUp)PopUpManager.Instance.GetPopUp (PopUpManager.PopUpType.FAIRY_AD);
		popUp.ShowCollectButton (onCollectCallback);
	}

	/// <summary>
	/// The caller chooses the pop-up type. Any type passed here must be registered as a
	/// FairyOfferPopUp, or the cast throws.
	/// </summary>
	public void ShowFairyOfferPopUp (Fairy.Offer offer, PopUpManager.PopUpType popUpType) {
		FairyOfferPopUp popUp = (FairyOfferPopUp)PopUpManager.Instance.GetPopUp (popUpType);
		popUp.SetFairyOffer (offer);
		PopUpManager.Instance.ShowPopUp (popUpType);
	}

	/// <summary>
	/// The back key is disabled for as long as the overlay is up, and HideProcessingOverlay
	/// re-enables it.
	/// </summary>
	public void ShowProcessingOverlay () {
		processingOverlay.SetActiveWithCheck(true);
        IsBackButtonEnabled = false;
	}

	public void HideProcessingOverlay () {
		processingOverlay.SetActiveWithCheck(false);
        IsBackButtonEnabled = true;
	}

    /// <summary>
    /// The list items are updated from the number of gems needed before the pop-up opens.
    /// </summary>
    public void ShowNotEnoughGemPopUp (int gemsNeeded) {
        NotEnoughGemPopUp popUp = (NotEnoughGemPopUp)PopUpManager.Instance.GetPopUp (PopUpManager.PopUpType.NOT_ENOUGH_GEM);
        popUp.UpdateListItems (gemsNeeded);
        PopUpManager.Instance.ShowPopUp (PopUpManager.PopUpType.NOT_ENOUGH_GEM);
    }

	/// <summary>
	/// The artifact is assigned before the effect object is activated.
	/// </summary>
	public void ShowNewArtifact (Artifact newArtifact) {
		newArtifactEffect.AssignArtifact (newArtifact);
		newArtifactEffect.gameObject.SetActiveWithCheck(true);
	}

	public void UpdatePlayerName (string name) {
		playerNameText.text = name;
	}

	/// <summary>
	/// The creature UI is shown only when a custom creature is unlocked and its data is not null.
	/// In every other case it is hidden, and no assembly is done.
	/// </summary>
	public void UpdatePlayerCustomCreatureUI () {
		if (CustomCreatureManager.Instance.HasUnlockedCustomCreature && CustomCreatureManager.Instance.PlayerCustomCreatureData != null) {
			playerCustomCreatureUI.SetActive (true);
			playerCustomCreatureUI.AssembleCustomCreatureUI (CustomCreatureManager.Instance.PlayerCustomCreatureData);
		} else {
			playerCustomCreatureUI.SetActive (false);
		}
	}

    /// <summary>
    /// Uses one shared SlidingMessage: a second call overwrites the first message. With autoHide,
    /// 10.0 is passed to ShowMessage, and without it 0.0. The returned instance is the same object
    /// each time.
    /// </summary>
    public SlidingMessage ShowSlidingMessage (string message, tk2dSpriteData iconSpriteData, bool autoHide = true) {
        slidingMessage.SetMessage (message, iconSpriteData);
        slidingMessage.ShowMessage (autoHide ? 10.0f : 0.0f);
        return slidingMessage;
    }

    public void HideSlidingMessage () {
        slidingMessage.HideMessage ();
    }

    public void ShowMonsterGoldBoostButton(bool showAnimation = false) {
        ShowRightSideButton(monsterGoldBoostButton, showAnimation);
    }

    public void HideMonsterGoldBoostButton(bool showAnimation = false) {
        HideRightSideButton(monsterGoldBoostButton, showAnimation);
    }

    /// <summary>
    /// The promo variant of the pop-up is chosen when PromotionManager reports the Evmevan promo
    /// as active.
    /// </summary>
    private void EvmevanCrabOfferButtonClickHandler () {
        if (PromotionManager.Instance.GetIsEvmevanPackPromoActive ()) {
            PopUpManager.Instance.ShowPopUp (PopUpManager.PopUpType.EVMEVAN_CRAB_LIMITED_OFFER_PROMO);
        } else {
            PopUpManager.Instance.ShowPopUp (PopUpManager.PopUpType.EVMEVAN_CRAB_LIMITED_OFFER);
        }
    }

    /// <summary>
    /// The button is placed first, then enabled, then asked to check its remaining time.
    /// </summary>
    public void ShowEvmevanCrabOfferButton (bool showAnimation = false) {
        ShowLeftSideOfferButton (evmevanCrabOfferButton.transform, showAnimation);
        evmevanCrabOfferButton.IsEnabled = true;
        evmevanCrabOfferButton.CheckRemainingTime ();
    }

    public void HideEvmevanCrabOfferButton (bool showAnimation = false) {
        HideLeftSideOfferButton (evmevanCrabOfferButton.transform, showAnimation);
        evmevanCrabOfferButton.IsEnabled = false;
    }

    /// <summary>
    /// Appends the button to the offer list and pushes the event buttons down one slot, then plays
    /// a drop: from (540, -110) at scale 0 it moves to (540, -500) while scaling to 1 over 0.5 s,
    /// waits 0.5 s, then glides for 1 s to its slot. With one offer already listed, index is 1 and
    /// the slot is (80, -371).
    /// </summary>
    public void ShowEvmevanCrabOfferButtonDrop () {
        Transform buttonTransform = evmevanCrabOfferButton.transform;
        int index = leftSideOfferButtonsList.Count;
        leftSideOfferButtonsList.Add(buttonTransform);
        ShiftLeftSideEventButtons(true);

        Vector3 finalPosition = new Vector3(80, -171 - 200 * index, buttonTransform.localPosition.z);

        // Any earlier tween on the transform is killed first. The sequence's id is the transform,
        // so a later DOKill on it from the show and hide helpers also stops this drop.
        buttonTransform.DOKill();
        buttonTransform.localPosition = new Vector3(540, -110, finalPosition.z);
        buttonTransform.localScale = Vector3.zero;
        // The button stays disabled for the whole sequence and is only enabled again in
        // OnComplete.
        evmevanCrabOfferButton.IsEnabled = false;
        evmevanCrabOfferButton.gameObject.SetActiveWithCheck(true);
        DOTween.Sequence().
                Append(buttonTransform.DOLocalMove(new Vector3(540, -500, finalPosition.z), 0.5f).SetEase(Ease.InOutQuad)).
                Join(buttonTransform.DOScale(1.0f, 0.5f).SetEase(Ease.InOutQuad)).
                AppendInterval(0.5f).
                Append(buttonTransform.DOLocalMove(finalPosition, 1.0f).SetEase(Ease.InOutQuad)).
                OnComplete(() => {
                    evmevanCrabOfferButton.IsEnabled = true;
                    evmevanCrabOfferButton.CheckRemainingTime();
                }).SetId(buttonTransform);
    }

    public void ShowPearlValuePackOfferButton (bool showAnimation = false) {
		ShowLeftSideOfferButton (pearlValuePackOfferButton.transform, showAnimation);
		pearlValuePackOfferButton.IsEnabled = true;
        pearlValuePackOfferButton.CheckRemainingTime ();
    }

    public void HidePearlValuePackOfferButton (bool showAnimation = false) {
        HideLeftSideOfferButton (pearlValuePackOfferButton.transform, showAnimation);
		pearlValuePackOfferButton.IsEnabled = false;
    }

	public void ShowGarnetGemsPackOfferButton (bool showAnimation = false) {
		ShowLeftSideOfferButton (garnetGemsPackOfferButton.transform, showAnimation);
		garnetGemsPackOfferButton.IsEnabled = true;
	}

	public void HideGarnetGemsPackOfferButton (bool showAnimation = false) {
		HideLeftSideOfferButton (garnetGemsPackOfferButton.transform, showAnimation);
		garnetGemsPackOfferButton.IsEnabled = false;
	}

	/// <summary>
	/// The sprite is refreshed before the button slides in.
	/// </summary>
	public void ShowVipSubscriptionOfferButton (bool showAnimation = false) {
		vipSubscriptionOfferButton.RefreshSprite ();
		ShowLeftSideOfferButton (vipSubscriptionOfferButton.transform, showAnimation);
		vipSubscriptionOfferButton.IsEnabled = true;
	}

	public void HideVipSubscriptionOfferButton (bool showAnimation = false) {
		HideLeftSideOfferButton (vipSubscriptionOfferButton.transform, showAnimation);
		vipSubscriptionOfferButton.IsEnabled = false;
	}

	private void VipSubscriptionOfferButtonClickHandler () {
		ShowVipSubscriptionOfferPopUp ();
	}

	/// <summary>
	/// Event buttons use the event list, so they always sit below every offer button.
	/// </summary>
	public void ShowButterflyEventButton (bool showAnimation = false) {
		ShowLeftSideEventButton (butterflyEventButton.transform, showAnimation);
		butterflyEventButton.IsEnabled = true;
	}

	public void HideButterflyEventButton (bool showAnimation = false) {
		HideLeftSideEventButton (butterflyEventButton.transform, showAnimation);
		butterflyEventButton.IsEnabled = false;
	}

    public void ShowGemsPackOfferButton (bool showAnimation = false) {
        ShowLeftSideOfferButton (gemsPackOfferButton.transform, showAnimation);
        gemsPackOfferButton.IsEnabled = true;
    }

    public void HideGemsPackOfferButton (bool showAnimation = false) {
        HideLeftSideOfferButton (gemsPackOfferButton.transform, showAnimation);
        gemsPackOfferButton.IsEnabled = false;
    }

	public void ShowIdolQuestButton (bool showAnimation = false) {
        ShowLeftSideEventButton(idolQuestButton.transform, showAnimation);
		idolQuestButton.IsEnabled = true;
	}

	public void HideIdolQuestButton (bool showAnimation = false) {
        HideLeftSideEventButton(idolQuestButton.transform, showAnimation);
		idolQuestButton.IsEnabled = false;
	}

    /// <summary>
    /// Inserts the scarab button at offer index 0, the top slot, pushing the other offer buttons
    /// down. When the offer list is empty, the insert falls back to appending, which also gives
    /// slot 0.
    /// </summary>
    public void ShowJadeButton(bool showAnimation = false) {
        InsertLeftSideOfferButton(ancientScarabButton.transform, 0, showAnimation);
        ancientScarabButton.IsEnabled = true;

    }

    /// <summary>
    /// The scarab button leaves through the ordinary offer hide path, which closes the gap it
    /// leaves.
    /// </summary>
    public void HideJadeButton(bool showAnimation = false) {
        HideLeftSideOfferButton(ancientScarabButton.transform, showAnimation);
        ancientScarabButton.IsEnabled = false;
    }

    public void ShowMoreGames () {
        AdManager.Instance.ShowMoreGames ();
    }

	/// <summary>
	/// Critical hits use their own pool. The position is a world position set before activation,
	/// and the value is formatted through NumberUtils.
	/// </summary>
	public void DisplayDamageNumber (BigNumber damage, Vector3 position, bool isCriticalHit = false) {
        
		if (!showFloatingText)
			return;

		GameObject damageNumberObj = isCriticalHit ? criticalDamageTextPool.RequestObject () : damageTextPool.RequestObject ();
		damageNumberObj.transform.position = position;
		damageNumberObj.GetComponent<tk2dTextMesh> ().SetText (NumberUtils.ToGameDisplayString (damage));
        damageNumberObj.SetActiveWithCheck(true);
	}

	/// <summary>
	/// The dodge and block texts use fixed pooled objects; only their position is set.
	/// </summary>
	public void DisplayDodgeText (Vector3 position) {
		if (!showFloatingText)
			return;

		GameObject dodgeTextObj = dodgeTextPool.RequestObject ();
		dodgeTextObj.transform.position = position;
        dodgeTextObj.SetActiveWithCheck(true);
	}

	public void DisplayBlockText (Vector3 position) {
		if (!showFloatingText)
			return;

		GameObject blockTextObj = blockTextPool.RequestObject ();
		blockTextObj.transform.position = position;
        blockTextObj.SetActiveWithCheck(true);
	}

	/// <summary>
	/// Same flow as damage numbers, but gold always uses the CoinAmount pool.
	/// </summary>
	public void DisplayGoldText (Vector3 position, BigNumber amount) {
		if (!showFloatingText)
			return;

		GameObject coinAmountObj = coinAmountPool.RequestObject ();
		coinAmountObj.transform.position = position;
		coinAmountObj.GetComponent<tk2dTextMesh> ().SetText (NumberUtils.ToGameDisplayString (amount));
        coinAmountObj.SetActiveWithCheck(true);
	}

    public void UpdatePrestigeText (int level) {
        prestigeText.SetText (string.Format(Language.Get("ui_textformat_prestigerank"),level.ToString()), true);
    }

	/// <summary>
	/// Each flag selects one anchor to tween. show returns it to its Awake offset, and hide shifts
	/// it by a fixed amount: top +500 Y, bottom -1500 Y, left -300 X, right +300 X, progress ruler
	/// -200 X. Example: a top anchor starting at (0, -20) tweens to (0, 480) when hidden. Flags
	/// left false are not touched.
	/// </summary>
	public void ToggleUI(bool show, float duration = 0.5f, bool top = false, bool bottom = false, 
		bool left = false, bool right = false, bool progressRuler = false) {
		//caller can hide/show multiple card piece at once
		if (top) {
			DOTween.To (
				() => topCameraAnchor.AnchorOffsetPixels,
				x => {
					topCameraAnchor.AnchorOffsetPixels = x;
					// ForceUpdateTransform in each setter applies the new offset on every tween
					// step; without it the anchor would not move the element during the tween.
					topCameraAnchor.ForceUpdateTransform ();
				},
				topCameraInitialOffset + (show ? new Vector2 (0f, 0f) : new Vector2 (0f, 500f)),
				duration);
		}

		if (bottom) {
			DOTween.To (
				() => bottomCameraAnchor.AnchorOffsetPixels,
				x => {
					bottomCameraAnchor.AnchorOffsetPixels = x;
					bottomCameraAnchor.ForceUpdateTransform ();
				},
				bottomCameraInitialOffset + (show ? new Vector2 (0f, 0f) : new Vector2 (0f, -1500f)),
				duration);
		}

		if (left) {
			DOTween.To (
				() => leftCameraAnchor.AnchorOffsetPixels,
				x => {
					leftCameraAnchor.AnchorOffsetPixels = x;
					leftCameraAnchor.ForceUpdateTransform ();
				},
				leftCameraInitialOffset + (show ? new Vector2 (0f, 0f) : new Vector2 (-300f, 0f)),
				duration);
		}

		if (right) {
			DOTween.To (
				() => rightCameraAnchor.AnchorOffsetPixels,
				x => {
					rightCameraAnchor.AnchorOffsetPixels = x;
					rightCameraAnchor.ForceUpdateTransform ();
				},
				rightCameraInitialOffset + (show ? new Vector2 (0f, 0f) : new Vector2 (300f, 0f)),
				duration);
		}

		if (progressRuler) {
			DOTween.To (
				() => progressRulerCameraAnchor.AnchorOffsetPixels,
				x => {
					progressRulerCameraAnchor.AnchorOffsetPixels = x;
					progressRulerCameraAnchor.ForceUpdateTransform ();
				},
				progressRulerCameraInitialOffset + (show ? new Vector2 (0f, 0f) : new Vector2 (-200f, 0f)),
				duration);
		}
	}

	/// <summary>
	/// Each of these five methods hands a fixed address to Application.OpenURL, which leaves the
	/// game for the matching app or browser.
	/// </summary>
	public void OpenRateAppUrl () {
		Application.OpenURL ("market://details?id=com.example.crabwar");
	}

	public void OpenFacebookUrl () {
		Application.OpenURL ("https://www.facebook.com/examplegame");
	}

	public void OpenTwitterUrl () {
		Application.OpenURL ("https://twitter.com/examplestudio");
	}

	public void OpenYoutubeUrl () {
		Application.OpenURL ("http://www.youtube.com/user/examplestudio");
	}

    public void OpenInstagramUrl () {
        Application.OpenURL ("https://www.instagram.com/examplestudio/");
    }

    /// <summary>
    /// onNoCallback may be omitted and is then passed to the pop-up as null.
    /// </summary>
    public void ShowChangeAccountPopUp (System.Action onYesCallback, System.Action onNoCallback = null) {
        ChangeAccountPopUp popUp = (ChangeAccountPopUp)PopUpManager.Instance.GetPopUp (PopUpManager.PopUpType.CHANGE_ACCOUNT);
        popUp.SetCallbacks (onYesCallback, onNoCallback);
        PopUpManager.Instance.ShowPopUp (PopUpManager.PopUpType.CHANGE_ACCOUNT);
    }

    public void ShowGameServiceAchievementUI () {
        GameAgent.Instance.showAchievementUI ();
    }

    /// <summary>
    /// origin defaults to Vector3.zero, and zPosition overrides only Z, even when origin is null:
    /// no origin with z 5 gives (0, 0, 5). The gems spread over a full 0 to 360 degree arc, the
    /// effect starts when its object is activated, and the gem readout is shown, which restarts its
    /// timeout.
    /// </summary>
    public void ShowGemExplosionEffect (int gemAmount, int gemCount, Vector3? origin = null, float? zPosition = null) {
        Vector3 originPos = Vector3.zero;
        if (origin != null) {
            originPos = (Vector3)origin;
        }

        if (zPosition != null) {
            originPos.z = (float)zPosition;
        }

        gemExplosionEffect.gemAmount = gemAmount;
        gemExplosionEffect.gemCount = gemCount;
        gemExplosionEffect.startAngle = 0.0f;
        gemExplosionEffect.endAngle = 360.0f;
        gemExplosionEffect.transform.position = originPos;
        gemExplosionEffect.gameObject.SetActive (true);

        UIManager.Instance.ShowPlayerGemText ();
    }

    /// <summary>
    /// Uses the same origin and Z rule as the gem effect, with the crystal list assigned to the
    /// effect before activation.
    /// </summary>
    public void ShowCrystalExplosionEffect (List<CrystalData> crystalDataList, Vector3? origin = null, float? zPosition = null) {
        Vector3 originPos = Vector3.zero;
        if (origin != null) {
            originPos = (Vector3)origin;
        }

        if (zPosition != null) {
            originPos.z = (float)zPosition;
        }
     
        crystalExplosionEffect.crystalDataList = crystalDataList;
        crystalExplosionEffect.startAngle = 0.0f;
        crystalExplosionEffect.endAngle = 360.0f;
        crystalExplosionEffect.transform.position = originPos;
        crystalExplosionEffect.gameObject.SetActive (true);
    }

    /// <summary>
    /// Uses the same origin and Z rule; only the skill point amount is assigned before activation.
    /// </summary>
    public void ShowSkillPointExplosionEffect (int skillPointAmount, Vector3? origin = null, float? zPosition = null) {
        Vector3 originPos = Vector3.zero;
        if (origin != null) {
            originPos = (Vector3)origin;
        }

        if (zPosition != null) {
            originPos.z = (float)zPosition;
        }

        skillPointExplosionEffect.skillPointAmount = skillPointAmount;
        skillPointExplosionEffect.startAngle = 0.0f;
        skillPointExplosionEffect.endAngle = 360.0f;
        skillPointExplosionEffect.transform.position = originPos;
        skillPointExplosionEffect.gameObject.SetActive (true);
    }

    /// <summary>
    /// The amount is stored on offlineGoldEffect before the Offline_Gold effect is requested from
    /// EffectsManager.
    /// </summary>
    public void ShowOfflineGoldEffect (BigNumber offlineGoldAmount) {
        offlineGoldEffect.totalAmount = offlineGoldAmount;
        EffectsManager.Instance.PlayEffect (EffectsManager.Effects.Offline_Gold);
    }

    public void ShowReceiveGemEffect (int gemAmount, int gemCount) {
        receiveGemEffect.gemAmount = gemAmount;
        receiveGemEffect.gemCount = gemCount;
        receiveGemEffect.PlayEffect ();
    }

    /// <summary>
    /// PlayEffect takes the completion callback first and the trigger callback second, the reverse
    /// of this method's parameter order.
    /// </summary>
    public void ShowReceiveRewardEffect (RewardData rewardData, System.Action onTriggerCallback = null, System.Action onCompleteCallback = null) {
        receiveRewardEffect.rewardData = rewardData;
        receiveRewardEffect.PlayEffect (onCompleteCallback, onTriggerCallback);
    }

	/// <summary>
	/// StopEffect always runs. With hasAnimation false, the object is also deactivated at once.
	/// </summary>
	public void HideReceiveRewardEffect (bool hasAnimation = true) {
        receiveRewardEffect.StopEffect();
		if (!hasAnimation) {
			receiveRewardEffect.gameObject.SetActive (false);
		}
	}

    /// <summary>
    /// Splitting set and play lets a caller load the tournament rewards now and start the effect
    /// later through PlayReceiveTournamentRewardEffect.
    /// </summary>
    public void ShowReceiveTournamentRewardEffect (int gemAmount, int gemCount, List<CrystalData> crystalDataList, int skillPointAmount = 0, int trophies = 0, System.Action onCompleteCallback = null) {
        SetReceiveTournamentRewardEffect (gemAmount, gemCount, crystalDataList, skillPointAmount, trophies);
        PlayReceiveTournamentRewardEffect (onCompleteCallback);
    }

    public void SetReceiveTournamentRewardEffect (int gemAmount, int gemCount, List<CrystalData> crystalDataList, int skillPointAmount, int trophies) {
        receiveTournamentRewardEffect.gemAmount = gemAmount;
        receiveTournamentRewardEffect.gemCount = gemCount;
        receiveTournamentRewardEffect.crystalDataList = crystalDataList;
        receiveTournamentRewardEffect.skillPointAmount = skillPointAmount;
        receiveTournamentRewardEffect.trophyAmount = trophies;
    }

    public void PlayReceiveTournamentRewardEffect (System.Action onCompleteCallback = null) {
        receiveTournamentRewardEffect.PlayEffect (onCompleteCallback);
    }

    /// <summary>
    /// default(Vector3) is (0, 0, 0) and stands for no position. Any other pos plays the variant
    /// without a sprite at that point, so an explicit (0, 0, 0) behaves the same as omitting pos.
    /// </summary>
    public void ShowReceiveRewardGravityEffect (int gemAmount, int gemCount, List<CrystalData> crystalDataList = null, int skillPointAmount = 0, int trophies = 0, int chestAmount = 0, System.Action onCompleteCallback = null, Vector3 pos = default(Vector3)) {
        receiveRewardGravityEffect.gemAmount = gemAmount;
        receiveRewardGravityEffect.gemCount = gemCount;
        receiveRewardGravityEffect.crystalDataList = crystalDataList;
        receiveRewardGravityEffect.skillPointAmount = skillPointAmount;
        receiveRewardGravityEffect.trophyAmount = trophies;
        receiveRewardGravityEffect.chestAmount = chestAmount;

        if (pos != default(Vector3)) {
            receiveRewardGravityEffect.PlayEffectWithNoSprite (onCompleteCallback, null, pos);
        } else {
            receiveRewardGravityEffect.PlayEffect (onCompleteCallback);
        }
    }

    private void PlayerNameChangedHandler() {
        UpdatePlayerName (PlayerSystem.Instance.Name);
    }

    private void PlayerCustomCreatureUpdatedHandler() {
        UpdatePlayerCustomCreatureUI ();
    }

    private void SkillTreeButtonClickHandler() {
        skillTreeManager.Show ();
    }

    /// <summary>
    /// When the skill tree hides, the UI and game cameras are turned back on and the game resumes.
    /// SkillTreeManagerShownHandler does the reverse.
    /// </summary>
    private void SkillTreeManagerHiddenHandler() {
        uiCamera.gameObject.SetActive (true);
        GameManager.Instance.gameCamera.gameObject.SetActive (true);
        GameManager.Instance.ResumeGame ();
    }

    private void SkillTreeManagerShownHandler() {
        uiCamera.gameObject.SetActive (false);
        GameManager.Instance.gameCamera.gameObject.SetActive (false);
        GameManager.Instance.PauseGame ();
    }
    
    /// <summary>
    /// The pop-up is shown only when its object is inactive, so tapping the button while it is open
    /// does nothing.
    /// </summary>
    private void AncientScarabButtonClickHandler() {
        if (!PopUpManager.Instance.GetPopUp(PopUpManager.PopUpType.ANCIENT_SCARAB_POPUP).gameObject.activeSelf) {
            PopUpManager.Instance.ShowPopUp(PopUpManager.PopUpType.ANCIENT_SCARAB_POPUP);
        }
    }

    private void MonthlyTreeManagerHiddenHandler() {
        uiCamera.gameObject.SetActive (true);
        GameManager.Instance.gameCamera.gameObject.SetActive (true);
        GameManager.Instance.ResumeGame ();
    }

    private void MonthlyTreeManagerShowHandler() {
        uiCamera.gameObject.SetActive (false);
        GameManager.Instance.gameCamera.gameObject.SetActive (false);
        GameManager.Instance.PauseGame ();
    }

    /// <summary>
    /// Pause and resume events only toggle uiContainer, and nothing else in the HUD changes.
    /// </summary>
    private void GameManagerResumedHandler() {
        uiContainer.SetActive (true);
    }

    private void GameManagerGamePausedHandler() {
        uiContainer.SetActive (false);
    }

	/// <summary>
	/// When the connection is unreachable, the internet-required pop-up opens. When PlayerTier is
	/// below the default tier settings' tier and the status is Joined or Left, the claim-old pop-up
	/// opens. Every other case opens the standard tournament pop-up.
	/// </summary>
	private void TournamentButtonClickHandler() {
		if (!MonoSingleton<TournamentManager>.Instance.IsConnectionReachable) {
			PopUpManager.Instance.ShowPopUp (PopUpManager.PopUpType.TOURNAMENT_INTERNET_REQUIRED);
		} else if (MonoSingleton<TournamentManager>.Instance.PlayerTier < MonoSingleton<TournamentManager>.Instance.GetDefaultTierSettings().tier) {
			if ((MonoSingleton<TournamentManager>.Instance.CurrentPlayerStatus == TournamentManager.PlayerStatus.Joined) || 
				(MonoSingleton<TournamentManager>.Instance.CurrentPlayerStatus == TournamentManager.PlayerStatus.Left)) {
				PopUpManager.Instance.ShowPopUp (PopUpManager.PopUpType.TOURNAMENT_CLAIM_OLD);
			} else {
				PopUpManager.Instance.ShowPopUp (PopUpManager.PopUpType.TOURNAMENT);
			}
		} else {
			PopUpManager.Instance.ShowPopUp (PopUpManager.PopUpType.TOURNAMENT);
		}
	}

    /// <summary>
    /// A null or empty title or message is replaced by the localized generic error text. code
    /// defaults to -1 and is passed to SetMessage either way.
    /// </summary>
    public void DisplayErrorCodePopUp(string title = "", string message="", int code=-1) {
        if(string.IsNullOrEmpty(title)) {
            title = Language.Get("ui_text_genericerror_title");
        }
        if(string.IsNullOrEmpty(message)) {
            message = Language.Get("ui_text_genericerror_desc");
        }

        ErrorCodePopUp popUp = (ErrorCodePopUp)PopUpManager.Instance.GetPopUp(PopUpManager.PopUpType.ERROR_CODE);
        popUp.SetTitle(title);
        popUp.SetMessage(message, code);
        PopUpManager.Instance.ShowPopUp(PopUpManager.PopUpType.ERROR_CODE);
    }

#region UI Side Offer Button Management
    /// <summary>
    /// A new button is appended, parked at Y 350, and the event buttons are pushed down by one
    /// slot; a button already listed keeps its index. Either way it is moved to X 80, its tweens
    /// are killed, it is activated and sent to Y -171 - 200*i. Example: a third offer button (i =
    /// 2) goes to -571, and a single event button moves from -571 to -771.
    /// </summary>
    private void ShowLeftSideOfferButton(Transform buttonTransform, bool showAnimation) {
        int i = leftSideOfferButtonsList.IndexOf(buttonTransform);
        if (i < 0) {
            i = leftSideOfferButtonsList.Count;
            leftSideOfferButtonsList.Add(buttonTransform);
            buttonTransform.SetLocalPositionY(350);
            ShiftLeftSideEventButtons(showAnimation);
        }

        buttonTransform.SetLocalPositionX(80);
        buttonTransform.DOKill();
        if (showAnimation) {
            buttonTransform.gameObject.SetActiveWithCheck(true);
            buttonTransform.DOLocalMoveY(-171 - 200 * i, 0.5f).SetEase(Ease.InOutCirc);
        } else {
            buttonTransform.gameObject.SetActiveWithCheck(true);
            buttonTransform.SetLocalPositionY(-171 - 200 * i);
        }
    }

    /// <summary>
    /// The index is read before removal, so the button flies up to 1500 - 200*i, and every button
    /// below it moves up one slot. It is then removed and the event buttons are re-placed with the
    /// smaller count. Example: offers A, B, C, hiding B (i = 1): B goes to 1300 and C moves from
    /// -571 to -371.
    /// </summary>
    private void HideLeftSideOfferButton(Transform buttonTransform, bool showAnimation) {
        int i = leftSideOfferButtonsList.IndexOf(buttonTransform);
        buttonTransform.DOKill();
        if (showAnimation) {
            // With animation, the button is deactivated only when the move completes; without it,
            // the button is deactivated at once.
            buttonTransform.DOLocalMoveY(1500 - 200 * i, 0.5f).SetEase(Ease.InOutCirc).OnComplete(() => {
                buttonTransform.gameObject.SetActiveWithCheck(false);
            });
        } else {
            buttonTransform.SetLocalPositionY(1500 - 200 * i);
            buttonTransform.gameObject.SetActiveWithCheck(false);
        }

        // An unlisted button has index -1. It is still moved to 1700 and hidden, but both lists
        // are left as they were.
        if (i < 0) return;
        for (int j = i + 1; j < leftSideOfferButtonsList.Count; j++) {
            if (showAnimation) {
                leftSideOfferButtonsList[j].DOKill();
                leftSideOfferButtonsList[j].DOLocalMoveY(-171 - 200 * (j - 1), 0.5f).SetEase(Ease.InOutCirc);
            } else {
                leftSideOfferButtonsList[j].DOKill();
                leftSideOfferButtonsList[j].SetLocalPositionY(-171 - 200 * (j - 1));
            }
        }

        leftSideOfferButtonsList.Remove(buttonTransform);
        ShiftLeftSideEventButtons(showAnimation);
    }

    /// <summary>
    /// The slot counts the offer buttons above it: event index 0 with two offers goes to -171 -
    /// 200*2 = -571. Unlike the offer version, this method doesn't change the object's active
    /// state.
    /// </summary>
    private void ShowLeftSideEventButton(Transform buttonTransform, bool showAnimation) {
        int i = leftSideEventButtonsList.IndexOf(buttonTransform);
        if (i < 0) {
            i = leftSideEventButtonsList.Count;
            leftSideEventButtonsList.Add(buttonTransform);
            buttonTransform.SetLocalPositionY(350);
        }


        buttonTransform.SetLocalPositionX(80);
        buttonTransform.DOKill();
        if (showAnimation) {
            buttonTransform.DOLocalMoveY(-171 - 200 * (i + leftSideOfferButtonsList.Count), 0.5f).SetEase(Ease.InOutCirc);
        } else {
            buttonTransform.SetLocalPositionY(-171 - 200 * (i + leftSideOfferButtonsList.Count));
        }
    }

    /// <summary>
    /// Moves the button up to 1500 - 200*i and lifts the events below it by one slot, counting the
    /// offer buttons above them. The object is not deactivated here.
    /// </summary>
    private void HideLeftSideEventButton(Transform buttonTransform, bool showAnimation) {
        int i = leftSideEventButtonsList.IndexOf(buttonTransform);
        buttonTransform.DOKill();
        if (showAnimation) {
            buttonTransform.DOLocalMoveY(1500 - 200 * i, 0.5f).SetEase(Ease.InOutCirc);
        } else {
            buttonTransform.SetLocalPositionY(1500 - 200 * i);
        }

        if (i < 0) return;
        for (int j = i + 1; j < leftSideEventButtonsList.Count; j++) {
            if (showAnimation) {
                leftSideEventButtonsList[j].DOKill();
                leftSideEventButtonsList[j].DOLocalMoveY(-171 - 200 * (j + leftSideOfferButtonsList.Count - 1), 0.5f).SetEase(Ease.InOutCirc);
            } else {
                leftSideEventButtonsList[j].DOKill();
                leftSideEventButtonsList[j].SetLocalPositionY(-171 - 200 * (j + leftSideOfferButtonsList.Count - 1));
            }
        }

        leftSideEventButtonsList.Remove(buttonTransform);
    }

    /// <summary>
    /// When index already exists and the button isn't at it, every button from index down moves one
    /// slot lower and the button is inserted there, parked at Y 350. Example: offers A, B and
    /// inserting S at 0; A goes to -371, B to -571, S to -171, and the events shift by the new
    /// count. An index past the list's end falls back to appending.
    /// </summary>
    private void InsertLeftSideOfferButton(Transform buttonTransform, int index, bool showAnimation) {
        if (leftSideOfferButtonsList.HasIndex(index)) {

            int i = leftSideOfferButtonsList.IndexOf(buttonTransform);
            if (i < 0 || i != index) {
                for (int j = index; j < leftSideOfferButtonsList.Count; j++) {
                    if (showAnimation) {
                        leftSideOfferButtonsList[j].DOKill();
                        leftSideOfferButtonsList[j].DOLocalMoveY(-171 - 200 * (j + 1), 0.5f).SetEase(Ease.InOutCirc);
                    } else {
                        leftSideOfferButtonsList[j].DOKill();
                        leftSideOfferButtonsList[j].SetLocalPositionY(-171 - 200 * (j + 1));
                    }
                }
                leftSideOfferButtonsList.Insert(index, buttonTransform);

                buttonTransform.SetLocalPositionY(350);
                ShiftLeftSideEventButtons(showAnimation);
                i = index;
            }
            buttonTransform.SetLocalPositionX(80);
            buttonTransform.DOKill();
            if (showAnimation) {
                buttonTransform.gameObject.SetActiveWithCheck(true);
                buttonTransform.DOLocalMoveY(-171 - 200 * i, 0.5f).SetEase(Ease.InOutCirc);
            } else {
                buttonTransform.gameObject.SetActiveWithCheck(true);
                buttonTransform.SetLocalPositionY(-171 - 200 * i);
            }
        } else {
            ShowLeftSideOfferButton(buttonTransform, showAnimation);
        }
    }

    /// <summary>
    /// Recomputes every offer slot from its list index: k = 0 goes to -171, k = 1 to -371.
    /// </summary>
    private void ShiftLeftSideOfferButtons(bool showAnimation) {
        for (int k = 0; k < leftSideOfferButtonsList.Count; k++) {
            if (showAnimation) {
                leftSideOfferButtonsList[k].DOKill();
                leftSideOfferButtonsList[k].DOLocalMoveY(-171 - 200 * k, 0.5f).SetEase(Ease.InOutCirc);
            } else {
                leftSideOfferButtonsList[k].DOKill();
                leftSideOfferButtonsList[k].SetLocalPositionY(-171 - 200 * k);
            }
        }
    }

    /// <summary>
    /// Event k goes to -171 - 200*(k + offer count). With two offers, event 0 lands at -571 and
    /// event 1 at -771.
    /// </summary>
    private void ShiftLeftSideEventButtons(bool showAnimation) {
        for (int k = 0; k < leftSideEventButtonsList.Count; k++) {
            if (showAnimation) {
                leftSideEventButtonsList[k].DOKill();
                leftSideEventButtonsList[k].DOLocalMoveY(-171 - 200 * (k + leftSideOfferButtonsList.Count), 0.5f).SetEase(Ease.InOutCirc);
            } else {
                leftSideEventButtonsList[k].DOKill();
                leftSideEventButtonsList[k].SetLocalPositionY(-171 - 200 * (k + leftSideOfferButtonsList.Count));
            }
        }
    }
#endregion

    /// <summary>
    /// Converts through screen space. The depth of the screen point from the game camera is used
    /// again by the UI camera as its own distance, so the result's depth follows the game camera's
    /// distance rather than the UI layer's.
    /// </summary>
    public Vector3 GameWorldToUiPosition(Vector3 gameWorldPosition) {
        return uiCamera.ScreenToWorldPoint(GameManager.Instance.gameCamera.WorldToScreenPoint(gameWorldPosition));
    }

    /// <summary>
    /// The inverse path: UI world to screen, then screen to game world, using the same depth rule.
    /// </summary>
    public Vector3 UiToGameWorldPosition(Vector3 uiPosition) {
        return GameManager.Instance.gameCamera.ScreenToWorldPoint(uiCamera.WorldToScreenPoint(uiPosition));
    }

    /// <summary>
    /// The button is visible only when BurrowCrabCount is above zero, but its count text is updated
    /// in both cases.
    /// </summary>
    public void UpdateLaunchBurrowCrabButton () {
        if (PlayerSystem.Instance.BurrowCrabCount > 0) {
            launchBurrowCrabButton.gameObject.SetActiveWithCheck(true);
        } else {
            launchBurrowCrabButton.gameObject.SetActiveWithCheck(false);
        }

        launchBurrowCrabButton.UpdateCountText ();
    }

	/// <summary>
	/// Chooses the promo pop-up when PromotionManager reports the VIP promo as active, otherwise
	/// the regular VIP offer.
	/// </summary>
	public void ShowVipSubscriptionOfferPopUp () {
		if (PromotionManager.Instance.GetIsVIPPackPromoActive ()) {
			PopUpManager.Instance.ShowPopUp (PopUpManager.PopUpType.VIP_PACK_OFFER_PROMO);
		} else {
			PopUpManager.Instance.ShowPopUp (PopUpManager.PopUpType.VIP_PACK_OFFER);
        }
    }

	public void ShowCoopButton (bool showAnimation = false) {
        ShowRightSideButton (coopButton, showAnimation);
	}

	public void HideCoopButton (bool showAnimation = false) {
        HideRightSideButton (coopButton, showAnimation);
	}

	/// <summary>
	/// Clicks are ignored until the tutorial reports co-op as unlocked; no pop-up or message
	/// appears before that.
	/// </summary>
	private void CoopButtonClickHandler () {
		if (TutorialManager.Instance.HasCoopUnlocked) {
			PopUpManager.Instance.ShowPopUp (PopUpManager.PopUpType.COOP_MAIN);
		}
	}

    /// <summary>
    /// Right-side buttons sit at local X -200 when shown and 50 when hidden. DOComplete finishes
    /// any running move first, and IsEnabled follows the target state at once, even while the move
    /// is still playing.
    /// </summary>
    private void ShowRightSideButton(SpriteButton button, bool showAnimation) {
        button.transform.DOComplete();
        if (showAnimation) {
            button.transform.DOLocalMoveX(-200, 0.5f).SetEase(Ease.InOutCirc);
        } else {
            button.transform.SetLocalPositionX(-200);
        }

        button.IsEnabled = true;
    }

    private void HideRightSideButton(SpriteButton button, bool showAnimation) {
        button.transform.DOComplete();
        if (showAnimation) {
            button.transform.DOLocalMoveX(50, 0.5f).SetEase(Ease.InOutCirc);
        } else {
            button.transform.SetLocalPositionX(50);
        }

        button.IsEnabled = false;
    }

    /// <summary>
    /// Both reward pop-ups are configured through Setup with a completion callback that receives an
    /// int, and true is passed as ShowPopUp's second argument.
    /// </summary>
    public void ShowEventInstantChestPopup(int chestCount, System.Action<int> completedCallback, int rewardIndex) {
        EventInstantChestPopUp popUp = (EventInstantChestPopUp)PopUpManager.Instance.GetPopUp(PopUpManager.PopUpType.EVENTINSTANTCHEST);
        popUp.Setup(chestCount, completedCallback, rewardIndex);
        PopUpManager.Instance.ShowPopUp(PopUpManager.PopUpType.EVENTINSTANTCHEST, true);
    }

    public void ShowDynamicRewardPopup(SelectableRewardItemData rewardItemData, System.Action<int> completedCallback, int rewardIndex) {
        DynamicRewardPopUp popUp = (DynamicRewardPopUp)PopUpManager.Instance.GetPopUp(PopUpManager.PopUpType.DYNAMIC_REWARD);
        popUp.Setup(rewardItemData, completedCallback, rewardIndex);
        PopUpManager.Instance.ShowPopUp(PopUpManager.PopUpType.DYNAMIC_REWARD, true);
    }

    /// <summary>
    /// Moves the whole right-side container, not single buttons: X 150 when minimized and 0 when
    /// restored. DOComplete first settles any earlier move.
    /// </summary>
    public void MinimizeRightSideIcons(bool showAnimation) {
        rightSideButtonContainer.DOComplete();
        if (showAnimation) {
            rightSideButtonContainer.DOLocalMoveX(150, 0.5f).SetEase(Ease.InOutCirc);
        } else {
            rightSideButtonContainer.SetLocalPositionX(150);
        }
    }

    public void MaximizeRightSideIcons(bool showAnimation) {
        rightSideButtonContainer.DOComplete();
        if (showAnimation) {
            rightSideButtonContainer.DOLocalMoveX(0, 0.5f).SetEase(Ease.InOutCirc);
        } else {
            rightSideButtonContainer.SetLocalPositionX(0);
        }
    }
}
