/*
 * Drives the co-op pop-up. It marks one difficulty selector, shows progress toward the special
 * boss from the normal kill count, and switches between a ready panel and a cooldown panel that
 * offers a gem-paid fight. Init wires the selectors, the buttons and a one-second poll once;
 * PrepareBeforeShowPopUp refreshes every panel on each show and arms the poll while the free entry
 * is on cooldown. Both fight buttons lead into StartCoopBattle, which runs local guards, asks
 * CoopManager to enter the battle and handles each server result in a callback.
 * selectedLevelSelector and isUpdating are the state these paths share.
 */
using System;
using UnityEngine;

public class CoopReptilePopUp : PopUp
{
    /// <summary>
    /// One selector per difficulty; array index i holds level i + 1, as assigned in Init.
    /// </summary>
    public CoopLevelSelector[] coopLevelSelector;
    /// <summary>
    /// Pips lit one per normal kill, filled from index 0 upward by UpdateReptilePanel.
    /// </summary>
    public ToggleSprite[] reptileCountIndicator;
    public tk2dTextMesh specialReptileTitle;
    public tk2dTextMesh specialReptileDescription;
    public Transform specialReptileThumbnailContainer;
    public tk2dTextMesh cooldownTimeText;
    public SpriteButton fightButton;
    public BuyButton fightNowButton;
    public BuyButton confirmFightNowButton;
    public GameObject cooldownReadyPanel;
    public GameObject cooldownNotReadyPanel;
	public ToggleSprite bossMonsterBackgroundToggleSprite;
	public ToggleSprite bossMonsterButtonToggleSprite;
    public GameObject doubleExpIconObject;


#region privateProperties
	/// <summary>
	/// True only while the free entry is on cooldown; it gates the per-second countdown refresh.
	/// </summary>
	private bool			isUpdating = false;
	/// <summary>
	/// The chosen difficulty. It is kept disabled as the selection mark, and StartCoopBattle reads
	/// its level to send.
	/// </summary>
	private CoopLevelSelector	selectedLevelSelector	= null;
#endregion


#region publicMethods
    public override bool Init()
    {
        if (base.Init())
        {
            // Both paid buttons show the fixed 100-gem price that
            // ConfirmFightNowButtonClickHandler charges.
            fightNowButton.UpdateCostText(100);
            confirmFightNowButton.UpdateCostText(100);

            for (int i = 0; i < coopLevelSelector.Length; i++)
            {
                // Levels are 1-based, so selector 0 is level 1; the int overload of
                // SelectDifficultyLevel relies on this.
                coopLevelSelector[i].Init(i + 1);
                coopLevelSelector[i].OnClickUIItem += CoopLevelSelectedHandler;
            }

            // Restores the difficulty stored in CoopManager; a level outside the array leaves
            // nothing selected.
            SelectDifficultyLevel(
                MonoSingleton<CoopManager>.Instance.SelectedDifficulty
            );

            fightButton.OnClick += FightButtonClickHandler;
            fightNowButton.OnClick += FightNowButtonClickHandler;
            confirmFightNowButton.OnClick += ConfirmFightNowButtonClickHandler;

            // Subscribed once here and never removed, so the handler keeps firing; isUpdating
            // decides whether it does anything.
            MonoSingleton<PollingHelper>.Instance.OnOneSecondInterval += PollingHelperOneSecondUpdate;

            return true;
        }

        return false;
    }

    private void PollingHelperOneSecondUpdate()
    {
        // Ticks the countdown text each second. Once the free entry is back, it swaps to the ready
        // panel and clears the flag, so the swap happens once.
        if (isUpdating)
        {
            if (MonoSingleton<CoopManager>.Instance.IsFreeEntryAvailable)
            {
                UpdateReadyPanels();
                isUpdating = false;
            }
            else
            {
                UpdateCooldownTimeText();
            }
        }
    }
#endregion


#region privateMethods
    private void ConfirmFightNowButtonClickHandler()
    {
        // Both the displayed and the stored gem totals must cover 100, and both are lowered
        // together once the server accepts, so they stay in step.
        if (PlayerSystem.Instance.DisplayedGems >= 100 &&
            PlayerSystem.Instance.Gems >= 100)
        {
            // A paid entry skips the free-entry guard and does not consume a free entry in the
            // callback.
            StartCoopBattle(true);

            AnalyticsManager.SendResourceEvent(AnalyticsManager.ResourceFlowType.Sink, "Pearl", 100f, "CoopMode", "CoopFightNow");

            if (MonoSingleton<EventsManager>.Instance.CheckIsEventActive("EASTER2018_COOP", true))
            {
                AnalyticsManager.SendUniqueDesignEvent("EASTER2018_COOP_PAY", string.Format("Events:{0}:PayingUser", "EASTER2018_COOP"));
            }
            else if(MonoSingleton<EventsManager>.Instance.CheckIsEventActive("CNY2018_COOP2", true))
            {
                AnalyticsManager.SendUniqueDesignEvent("CNY2018_COOP2_PAY", string.Format("Events:{0}:PayingUser", "CNY2018_COOP2"));
            }
        }
        else
        {
            MonoSingleton<UIManager>.Instance.ShowNotEnoughGemPopUp(100);
        }
       
    }

    private void FightNowButtonClickHandler()
    {
        // The first press only swaps in the confirm button; the charge happens on the second
        // press. UpdateReadyPanels swaps them back.
        fightNowButton.gameObject.SetActiveWithCheck(false);
        confirmFightNowButton.gameObject.SetActiveWithCheck(true);
    }

    private void FightButtonClickHandler()
    {
        StartCoopBattle();
    }

    private void CoopLevelSelectedHandler(tk2dUIItem uiItem)
    {
        SelectDifficultyLevel(
            uiItem.GetComponent<CoopLevelSelector>()
        );
    }

    protected override void PrepareBeforeShowPopUp()
    {
        base.PrepareBeforeShowPopUp();

        // Re-applies the current selection: the selector is enabled and then disabled again, so it
        // stays marked. With no selector chosen, nothing changes.
        SelectDifficultyLevel(selectedLevelSelector);

        // Returns whether the special boss changed; only then are its name and thumbnail rebuilt.
        bool isBossUpdated = MonsterSystem.Instance.RecheckCurrentCoopBossData(
            MonoSingleton<TimeManager>.Instance.ServerUtcTime,
            MonoSingleton<EventsManager>.Instance.CheckIsEventActive("EASTER2018_COOPMONSTER", true)
        );

        UpdateReptilePanel(isBossUpdated);
        UpdateReadyPanels();
        UpdateSelectors();
		
        // Arms the countdown only while on cooldown, and draws it now instead of waiting up to a
        // second for the first tick.
        if (MonoSingleton<CoopManager>.Instance.IsFreeEntryAvailable)
        {
            isUpdating = false;
        }
        else
        {
            isUpdating = true;
            UpdateCooldownTimeText();
        }

        if (MonoSingleton<EventsManager>.Instance.CheckIsEventActive("2XEXP", true))
        {
            doubleExpIconObject.SetActiveWithCheck(true);
        }
        else
        {
            doubleExpIconObject.SetActiveWithCheck(false);
        }
    }

    /// <summary>
    /// Radio-style selection: the previous selector is re-enabled and the new one disabled, so
    /// exactly one is unavailable to click. Null is ignored and keeps the old choice.
    /// </summary>
    private void SelectDifficultyLevel(CoopLevelSelector selector)
    {
        if (selector != null)
        {
            if (selectedLevelSelector != null)
            {
                selectedLevelSelector.IsEnabled = true;
            }

            selectedLevelSelector = selector;
            selector.IsEnabled = false;
        }
    }

    /// <summary>
    /// Maps a 1-based level to its selector; for example, level 3 picks index 2. An out-of-range
    /// level is ignored.
    /// </summary>
    private void SelectDifficultyLevel(int level)
    {
        if (coopLevelSelector.HasIndex(level - 1))
        {
            SelectDifficultyLevel(coopLevelSelector[level - 1]);
        }
    }

    private void StartCoopBattle(bool isPaidEntry = false)
    {
        // The guards run in order: server time not synced, then the cheater flag, then no free
        // entry on the free path. Each one returns before any server call.
        if (!MonoSingleton<TimeManager>.Instance.IsServerTimeSync)
        {
            MonoSingleton<PopUpManager>.Instance.ShowPopUp(PopUpManager.PopUpType.INTERNET_REQUIRED, false);
            return;
        }

        if (PlayerSystem.Instance.IsCheater)
        {
            MonoSingleton<PopUpManager>.Instance.ShowPopUp(PopUpManager.PopUpType.CHEATER, false);
            return;
        }

        if (isPaidEntry == false &&
            MonoSingleton<CoopManager>.Instance.IsFreeEntryAvailable == false)
        {
            // The cooldown started after the panels were drawn, so the panels switch to the paid
            // option instead of starting a battle.
            UpdateReadyPanels();
            return;
        }

        // selectedLevelSelector must be non-null here; it is dereferenced for the level sent to
        // CoopManager.
        MonoSingleton<CoopManager>.Instance.SetDifficulty(
            selectedLevelSelector.SelectorLevel
        );

        // The overlay stays up until the callback. Every branch hides it except a successful
        // entry, where coop mode takes over.
        MonoSingleton<UIManager>.Instance.ShowProcessingOverlay();

        MonoSingleton<CoopManager>.Instance.EnterCoopBattle(
            MonoSingleton<CustomCreatureManager>.Instance.InitNewCoopHelper,
            (CoopManager.ServerResult result) =>
            {
                switch (result)
                {
                    case CoopManager.ServerResult.SUCCESS:

                        // A free entry is consumed only after the server accepts. If GiveFreeEntry
                        // fails, the overlay is dropped and nothing starts.
                        bool isEntrySuccess = false;
                        if (isPaidEntry)
                        {
                            PlayerSystem.Instance.AddGems(-100);
                            PlayerSystem.Instance.AddDisplayedGems(-100);
                            isEntrySuccess = true;
                        }
                        else if (MonoSingleton<CoopManager>.Instance.GiveFreeEntry())
                        {
                            isEntrySuccess = true;
                        }
                        else
                        {
                            isEntrySuccess = false;
                        }

                        if (isEntrySuccess)
                        {
                            // Progress is saved before switching into coop mode.
                            MonoSingleton<GameManager>.Instance.SaveGame(true);

                            MonoSingleton<CoopGameManager>.Instance.EnterCoopMode();

                            if (isPaidEntry)
                            {
                                AnalyticsManager.SendDesignEvent(string.Format("Coop:Start:{0}", "Paid"));
                            }
                            else
                            {
                                AnalyticsManager.SendDesignEvent(string.Format("Coop:Start:{0}", "Free"));
                            }
                        }
                        else
                        {
                            MonoSingleton<UIManager>.Instance.HideProcessingOverlay();
                        }

                        break;

                    case CoopManager.ServerResult.CHEATER:
                        MonoSingleton<PopUpManager>.Instance.ShowPopUp(PopUpManager.PopUpType.CHEATER, false);
                        MonoSingleton<UIManager>.Instance.HideProcessingOverlay();
                        break;

                    case CoopManager.ServerResult.FEATURE_NOT_AVAILABLE:
                        MonoSingleton<PopUpManager>.Instance.ShowPopUp(PopUpManager.PopUpType.ERROR, false);
                        MonoSingleton<UIManager>.Instance.HideProcessingOverlay();
                        break;

                    case CoopManager.ServerResult.NO_INTERNET:
                        MonoSingleton<PopUpManager>.Instance.ShowPopUp(PopUpManager.PopUpType.INTERNET_REQUIRED, false);
                        MonoSingleton<UIManager>.Instance.HideProcessingOverlay();
                        break;

                    case CoopManager.ServerResult.VERSION_MISMATCH:
					{
						// An outdated client gets a dialog whose button saves, opens the store
						// listing and quits the app.
						PluginAgent.Instance.callDialogBox(Language.Get("ui_dialog_update_title", "Game"), Language.Get("ui_dialog_update_message", "Game"), Language.Get("ui_text_ok", "Game"), () =>
						{
							MonoSingleton<GameManager>.Instance.SaveGame(false);
							Application.OpenURL("market://details?id=" + "com.evmevan.crabwar");
							Application.Quit();
						}, false);
                        MonoSingleton<UIManager>.Instance.HideProcessingOverlay();
                        Debug.Log("Version Outdated!");
					}break;

                    case CoopManager.ServerResult.FAILED:
                        MonoSingleton<PopUpManager>.Instance.ShowPopUp(PopUpManager.PopUpType.ERROR, false);
                        MonoSingleton<UIManager>.Instance.HideProcessingOverlay();
                        break;
                }
            });
    }
#endregion


#region privateMethods
    private void UpdateReadyPanels()
    {
        if (MonoSingleton<CoopManager>.Instance.IsFreeEntryAvailable)
        {
            cooldownReadyPanel.SetActiveWithCheck(true);
            cooldownNotReadyPanel.SetActiveWithCheck(false);
        }
        else
        {
            cooldownReadyPanel.SetActiveWithCheck(false);
            cooldownNotReadyPanel.SetActiveWithCheck(true);
            fightNowButton.gameObject.SetActiveWithCheck(true);
            confirmFightNowButton.gameObject.SetActiveWithCheck(false);
        }
    }

    private void UpdateReptilePanel(bool isSpecialBossUpdated)
    {
        for (int i = 0; i < reptileCountIndicator.Length; i++)
        {
            // Lights the first NormalReptileKillCount pips; for example, 3 kills light indexes 0
            // to 2.
            if (i < MonoSingleton<CoopManager>.Instance.NormalReptileKillCount)
            {
                reptileCountIndicator[i].IsEnabled = true;
            }
            else
            {
                reptileCountIndicator[i].IsEnabled = false;
            }
        }

        if (isSpecialBossUpdated)
        {
            specialReptileTitle.SetLanguageFormatText("ui_popup_coopreptile_textformat_specialreptilename", "Game",
                                                      MonsterSystem.Instance.CurrentSpecialMonsterData.Name);

            // The old thumbnail is cleared before the new one is instantiated at the container
            // origin, so only one is ever shown.
            specialReptileThumbnailContainer.ClearChildren();
            GameObject reptileThumbnail = GameObject.Instantiate(Resources.Load<GameObject>(MonsterSystem.Instance.CurrentSpecialMonsterData.monsterSpritePath));
            reptileThumbnail.transform.SetParent(specialReptileThumbnailContainer);
            reptileThumbnail.transform.localPosition = Vector3.zero;
        }

        // Five normal kills unlock the special boss. For example, 3 kills show 2 still needed and
        // keep both boss sprites off.
        if (MonoSingleton<CoopManager>.Instance.NormalReptileKillCount < 5)
        {
            specialReptileDescription.SetLanguageFormatText("ui_popup_coopreptile_textformat_reptileneeded", "Game",
                              5 - MonoSingleton<CoopManager>.Instance.NormalReptileKillCount);
		    bossMonsterBackgroundToggleSprite.IsEnabled = false;
		    bossMonsterButtonToggleSprite.IsEnabled = false;
		    
        }
        else
        {
            specialReptileDescription.SetLanguageText("ui_popup_coopreptile_text_specialreptilenow", "Game");
		    bossMonsterBackgroundToggleSprite.IsEnabled = true;
		    bossMonsterButtonToggleSprite.IsEnabled = true;
        }
    }

    private void UpdateCooldownTimeText()
    {
        // Formats the remaining cooldown seconds as hours and minutes.
        cooldownTimeText.SetText(DateTimeEx.SecondsToHourMinutesString(MonoSingleton<CoopManager>.Instance.TimeUntilNextFreeEntry), true);
    }

    private void UpdateSelectors()
    {
        // Both statistics are stored as doubles and converted to level counts.
        int highestDefeatedLevel = Convert.ToInt32(
            MonoSingleton<StatisticsManager>.Instance.GetStatistic(StatisticsManager.AllTimeStatisticsType.HighestCoopLevelDefeated)
        );

        int highestUnlockedLevel = Convert.ToInt32(
            MonoSingleton<StatisticsManager>.Instance.GetStatistic(StatisticsManager.AllTimeStatisticsType.HighestCoopLevelUnlocked)
        );

        for (int i = 0; i < coopLevelSelector.Length; i++)
        {
            // Every selector shows the boss variant once 5 normal kills are reached.
            coopLevelSelector[i].UpdateMonster((MonoSingleton<CoopManager>.Instance.NormalReptileKillCount >= 5));

            if (i < highestUnlockedLevel)
            {
                coopLevelSelector[i].SetLocked(false);
            }
            else
            {
                coopLevelSelector[i].SetLocked(true);

                // Unlocks a level whose previous level was defeated. It stays locked in this pass
                // while the statistic is raised to i + 1 and the animation plays; later refreshes
                // show it unlocked. For example, with unlocked 2 and defeated 4, indexes 2, 3 and
                // 4 each animate and the statistic ends at 5.
                if (i <= highestDefeatedLevel)
                {
                    MonoSingleton<StatisticsManager>.Instance.UpdateStatistic(StatisticsManager.AllTimeStatisticsType.HighestCoopLevelUnlocked, i + 1);
                    coopLevelSelector[i].PlayUnlockAnimation();
                }
            }
        }
    }
#endregion
}
