using System;
using UnityEngine;
using Facebook.Unity;

/// <summary>
/// Confirmation pop-up for a prestige reset. It shows the reward breakdown and offers a normal
/// prestige, a paid no-reset prestige for 500 gems, or a tournament entry.
/// </summary>
public class PrestigePopUp : PopUp
{
	/// <summary>
	/// Keeps values saved under the old field name when scenes and prefabs load, so the rename does
	/// not drop the reference.
	/// </summary>
	[UnityEngine.Serialization.FormerlySerializedAs("queenSkillsText")]
    public IconText queenLevelsText;
    public IconText distanceReachedText;
    public IconText mutationBonusText;
    public IconText totalDnaText;

    public tk2dTextMesh titleText;

    public SpriteButton prestigeButton;
    public BuyButton premiumPrestigeButton;
    public SpriteButton cancelButton;
    public SpriteButton tournamentPrestigeButton;

    public override bool Init()
    {
        if (base.Init())
        {
            // Every button is optional; a missing one just gets no handler.
            if (prestigeButton != null)
            {
                prestigeButton.OnClick += PrestigeButtonClickHandler;
            }
            if (cancelButton != null)
            {
                cancelButton.OnClick += CancelButtonClickHandler;
            }
            if (premiumPrestigeButton != null)
            {
                premiumPrestigeButton.OnClick += PrestigeNoResetButtonClickHandler;
            }
            if (tournamentPrestigeButton != null)
            {
                tournamentPrestigeButton.OnClick += TournamentPrestigeButtonClickHandler;
            }

            return true;
        }

        return false;
    }

    protected override void PrepareBeforeShowPopUp()
    {
        base.PrepareBeforeShowPopUp();

        // Progress is truncated to an int here and then feeds both the progress reward and the
        // total.
        int distanceReachedCurrencyReward = (int)PlayerSystem.Instance.Progress;
        int queenSkillLevelCurrencyReward = FormulaCalculations.CalculateRelicsForTotalQueenLevels(AutoCreatureSystem.Instance.GetTotalLevels());
        int progressCurrencyReward = FormulaCalculations.CalculateRelicsForProgress(distanceReachedCurrencyReward);
        // The mutation bonus is based on the sum of the level and progress rewards, so it has to
        // be computed after both of them.
        int mutationBonusCurrencyReward = FormulaCalculations.CalculateRelicsForMutationBonus(queenSkillLevelCurrencyReward + progressCurrencyReward, MonoSingleton<ArtifactManager>.Instance.ArtifactsCount);
        // The total is computed again from the raw inputs rather than summed from the parts above.
        int totalCurrencyReward = FormulaCalculations.CalculateTotalRelicsAmount(AutoCreatureSystem.Instance.GetTotalLevels(), distanceReachedCurrencyReward, MonoSingleton<ArtifactManager>.Instance.ArtifactsCount);

        queenLevelsText.SetText(queenSkillLevelCurrencyReward.ToString(), true);
        distanceReachedText.SetText(progressCurrencyReward.ToString(), true);
        mutationBonusText.SetText(mutationBonusCurrencyReward.ToString(), true);
        totalDnaText.SetText(totalCurrencyReward.ToString(), true);

        // This 500 matches the price checked and charged in PrestigeNoResetButtonClickHandler;
        // change both together.
        premiumPrestigeButton.UpdateCostText(500);

        if (titleText != null)
            titleText.SetText(string.Format(Language.Get("ui_textformat_prestigerank"), PlayerSystem.Instance.PrestigeCount));
    }

    private void TournamentPrestigeButtonClickHandler()
    {
        // The overlay stays up until a result path hides it. The outdated-version path leaves it
        // up while the update dialog shows.
        MonoSingleton<UIManager>.Instance.ShowProcessingOverlay();

        if (MonoSingleton<GameSettings>.Instance.IsLoaded)
        {
            CheckVersionAndJoinTournament();
        } else
        {
            // Settings carry the minimum version, so they must be loaded before the check. If
            // loading fails, the pop-up closes and the error pop-up shows.
            MonoSingleton<GameSettings>.Instance.LoadSettingsAsync(() =>
            {
                if (MonoSingleton<GameSettings>.Instance.IsLoaded)
                {
                    CheckVersionAndJoinTournament();
                }
                else
                {
                    MonoSingleton<UIManager>.Instance.HideProcessingOverlay();
                    HidePopUp();
                    MonoSingleton<PopUpManager>.Instance.ShowPopUp(PopUpManager.PopUpType.ERROR);
                }
            });
        }
    }

    private void CheckVersionAndJoinTournament()
    {
        // Entry is refused when the installed version code is below the server minimum. Pressing
        // OK saves the game, opens the store page and quits.
        if (MonoSingleton<GameSettings>.Instance.MinimumVersion > MonoSingleton<GameVersion>.Instance.GetVersionCode())
        {
            PluginAgent.Instance.callDialogBox(Language.Get("ui_dialog_update_title"), Language.Get("ui_dialog_update_message"), Language.Get("ui_text_ok"), () =>
            {
                MonoSingleton<GameManager>.Instance.SaveGame();
                Application.OpenURL("market://details?id=com.evmevan.crabwar");
                Application.Quit();
            });

            Debug.Log("Version Outdated!");
        } else
        {
            JoinTournament();
        }
    }

    private void JoinTournament()
    {
        int prestigeReward = 0;

        // Only SUCCESS performs the prestige. Every result hides the overlay before it is handled.
        MonoSingleton<TournamentManager>.Instance.JoinTournament(PlayerSystem.Instance.PrestigeCount, PlayerSystem.Instance.Name, prestigeReward, PlayerSystem.Instance.GetCheatAttempts(), (TournamentManager.ServerResult serverResult) =>
        {
            MonoSingleton<UIManager>.Instance.HideProcessingOverlay();

            switch (serverResult)
            {
                case TournamentManager.ServerResult.SUCCESS:
                    MonoSingleton<GameManager>.Instance.Prestige(true, true);
                    break;
                case TournamentManager.ServerResult.NO_INTERNET:
                    HidePopUp();
                    MonoSingleton<PopUpManager>.Instance.ShowPopUp(PopUpManager.PopUpType.TOURNAMENT_INTERNET_REQUIRED);
                    break;
                // The server can still reject the version after the local check passed. That case
                // is handled like the local check.
                case TournamentManager.ServerResult.VERSION_MISMATCH:
                    PluginAgent.Instance.callDialogBox(Language.Get("ui_dialog_update_title"), Language.Get("ui_dialog_update_message"), Language.Get("ui_text_ok"), () =>
                    {
                        MonoSingleton<GameManager>.Instance.SaveGame();
                        Application.OpenURL("market://details?id=com.evmevan.crabwar");
                        Application.Quit();
                    });

                    Debug.Log("Version Outdated!");
                    break;
                case TournamentManager.ServerResult.CHEATER:
                    HidePopUp();
                    MonoSingleton<PopUpManager>.Instance.ShowPopUp(PopUpManager.PopUpType.CHEATER);
                    break;
                default:
                    HidePopUp();
                    MonoSingleton<PopUpManager>.Instance.ShowPopUp(PopUpManager.PopUpType.ERROR);
                    break;
            }
        });
    }

    private void PrestigeButtonClickHandler()
    {
        MonoSingleton<GameManager>.Instance.Prestige(true);
    }

    private void CancelButtonClickHandler()
    {
        HidePopUp();
    }

    private void PrestigeNoResetButtonClickHandler()
    {
        // Both the displayed and the real gem balance must cover the price, and both are debited
        // so they stay in step.
        if (PlayerSystem.Instance.DisplayedGems >= 500
            && PlayerSystem.Instance.Gems >= 500)
        {
			PlayerSystem.Instance.AddGems(-500);
			PlayerSystem.Instance.AddDisplayedGems(-500);
            MonoSingleton<GameManager>.Instance.Prestige(false);
            // Logged as a sink of 500 Pearl after the prestige call.
            AnalyticsManager.SendResourceEvent(AnalyticsManager.ResourceFlowType.Sink, "Pearl", 500f, "SuperEcdysis", "SuperEcdysis");
        }
        else
        {
            MonoSingleton<UIManager>.Instance.ShowNotEnoughGemPopUp(500);
        }
    }
}
