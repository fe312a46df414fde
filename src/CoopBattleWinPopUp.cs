/*
 * Victory screen for co-op mode. Init builds a fixed set of helper list items once, and
 * PrepareBeforeShowPopUp fills them, shows the pre-reward stats and locks both buttons. ShowPopUp
 * plays the intro sequence, and only when that sequence ends are the pooled exp and contribution
 * granted, the exp bar animated, the game saved and the buttons unlocked. Watching an ad requests
 * a new co-op battle; on success the fight is marked as an ad fight and the mode restarts, and on
 * failure the buttons are unlocked again.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class CoopBattleWinPopUp : PopUp
{
    /// <summary>
    /// Vertical spacing between helper items: item i sits at y = -210 * i, so the fourth item is at
    /// -630.
    /// </summary>
    private const float ITEM_GAP = 210f;
    /// <summary>
    /// Both Init and PrepareBeforeShowPopUp loop to this count, so coopHelperItems must hold
    /// exactly this many entries.
    /// </summary>
    private const int HELPER_COUNT = 4;

    public tk2dUIProgressBar playerExpProgressBar;
    public Transform playerExpBarChestTransform;
    public tk2dTextMesh playerExpText;
    public tk2dTextMesh playerRankText;
    public tk2dTextMesh playerExpRewardText;
    public tk2dTextMesh playerContributionRewardText;
    public SpriteButton doneButton;
    public SpriteButton watchAdButton;

    public Transform coopHelperListTransform;
    public GameObject listItemPrefab;

    // Renew UI
    public Transform mainFrameTransform;
    public Transform victoryTitle;
    public ParticleSystem victoryParticles;

    /// <summary>
    /// Move tweens last distance divided by this speed; for example, a start Y of -1000 and a pause
    /// Y of 0 give a one second move.
    /// </summary>
    public float tweenMoveSpeed = 1000f;
    public float victoryStartY;
    public float victoryEndY;
    public float mainTransformStartY;
    public float mainTransformPauseY;
    public float mainTransformEndY;

    /// <summary>
    /// Filled once in Init; PrepareBeforeShowPopUp indexes it directly, so Init must have run
    /// before the first showing.
    /// </summary>
    private List<CoopHelperListItem> coopHelperItems = new List<CoopHelperListItem>();

    public override bool Init()
    {
        if (base.Init())
        {
            // Clear list
            this.coopHelperListTransform.ClearChildren();
            // Create list of helpers
            for (int i = 0; i < HELPER_COUNT; ++i)
            {
                var index = i; // Index used to offset listitem position
                // Each item is created inactive and stays hidden until PrepareBeforeShowPopUp
                // finds a helper for its slot.
                GameObject obj = Instantiate(listItemPrefab);

                var script = obj.GetComponent<CoopHelperListItem>();
                script.transform.SetParent(this.coopHelperListTransform);
                // Position is set after parenting, so the offset is relative to the list
                // transform.
                script.transform.localPosition = new Vector3(0f, index * -ITEM_GAP, 0f);

                obj.gameObject.SetActiveWithCheck(false);
                this.coopHelperItems.Add(script);
            }

            this.doneButton.OnClick += new Action(this.DoneButtonClickHandler);
            this.watchAdButton.OnClick += new Action(this.WatchAdButtonClickHandler);
            return true;
        }
        return false;
    }

    private void WatchAdButtonClickHandler()
    {
        // Offline, no ad is requested: both buttons stay usable and the internet-required pop-up
        // is shown instead.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            watchAdButton.IsEnabled = true;
            doneButton.IsEnabled = true;
            MonoSingleton<PopUpManager>.Instance.ShowPopUp(PopUpManager.PopUpType.INTERNET_REQUIRED);
            return;
        }

        // Both buttons stay locked while the ad plays; ShowVideoAdCallback either unlocks them or
        // starts a new battle.
        this.watchAdButton.IsEnabled = false;
        this.doneButton.IsEnabled = false;
        MonoSingleton<UIManager>.Instance.ShowProcessingOverlay();
        MonoSingleton<AdManager>.Instance.ShowVideoAds("coop", new Action<AdManager.VideoAdResult>(this.ShowVideoAdCallback));
    }

    private void DoneButtonClickHandler()
    {
        MonoSingleton<CoopGameManager>.Instance.LeaveCoopMode();
        this.HidePopUp(true);
    }

    protected override void PrepareBeforeShowPopUp()
    {
        base.PrepareBeforeShowPopUp();
        // Display helper
        for (int i = 0; i < HELPER_COUNT; ++i)
        {
            // A slot is shown only when both a helper and a thank token exist at the same index,
            // because the two lists are paired by position.
            if (MonoSingleton<CoopManager>.Instance.CoopHelpersList.HasIndex(i) && MonoSingleton<CoopManager>.Instance.ThankTokens.HasIndex(i))
            {
                this.coopHelperItems[i].Init(MonoSingleton<CoopManager>.Instance.CoopHelpersList[i],
                    MonoSingleton<CoopManager>.Instance.ThankTokens[i]);
                this.coopHelperItems[i].gameObject.SetActiveWithCheck(true);
            }
            else
            {
                this.coopHelperItems[i].gameObject.SetActiveWithCheck(false);
            }
        }
        // Shows the stats from before the reward; the pooled exp is added only when the intro
        // sequence completes, which is what lets the bar animate from the old value.
        UpdatePlayerStats();

        // Reset reward text
        this.playerExpRewardText.SetText(string.Empty);
        this.playerContributionRewardText.SetText(string.Empty);

        // Disable until exp bar tween is done or ads button is handled
        this.watchAdButton.IsEnabled = false;
        this.doneButton.IsEnabled = false;
    }

    public override void ShowPopUp(bool isSilent = false)
    {
        base.ShowPopUp(isSilent);
        // Positions and scale are reset on every showing so the intro always replays from the same
        // starting layout.
        this.victoryTitle.localScale = 0.00001f * Vector3.one;
        this.mainFrameTransform.SetLocalPositionY(mainTransformStartY);
        this.victoryTitle.SetLocalPositionY(victoryStartY);
        this.victoryParticles.Play();

        // Title grows for 0.5 s, then a 1 s pause, then the frame moves to its pause Y, then the
        // frame moves to its end Y while the title slides to its end Y at the same time (Join
        // attaches the title move to the last appended tween).
        DOTween.Sequence()
            .Append(this.victoryTitle.DOScale(Vector3.one, 0.5f).SetEase(Ease.InOutSine))
            .AppendInterval(1)
            .Append(this.mainFrameTransform.DOLocalMoveY(mainTransformPauseY, (mainTransformPauseY - mainTransformStartY)/tweenMoveSpeed))
            .Append(this.mainFrameTransform.DOLocalMoveY(mainTransformEndY, (mainTransformEndY - mainTransformPauseY)/tweenMoveSpeed))
            .Join(this.victoryTitle.DOLocalMoveY(victoryEndY, (victoryEndY - victoryStartY)/tweenMoveSpeed))
            .OnComplete(() =>
            {
                // Add pooled exp
                var exp = MonoSingleton<CoopManager>.Instance.PooledExp;
                // AddExp returns how many levels were gained. The current-level values are read
                // after adding, so they describe the new level; for example, 30 of 120 makes the
                // bar end at 0.25.
                var levelUpCount = MonoSingleton<CoopManager>.Instance.AddExp(exp);
                var fromExp = MonoSingleton<CoopManager>.Instance.CurrentLevelExp;
                var toExp = MonoSingleton<CoopManager>.Instance.ExpToNextLevel;
                // The pool is cleared once it has been added, so a later showing does not grant
                // the same exp again.
                MonoSingleton<CoopManager>.Instance.ResetPooledExp();
                MonoSingleton<CoopManager>.Instance.AddChest(levelUpCount);

                // Contribution is 20% of the monster exp for the chosen difficulty, using the
                // reptile type only if at least one normal reptile was killed; for example, 250
                // gives 250 * 20 / 100 = 50.
                var contribution = FormulaCalculations.CalculateMonsterExp(MonoSingleton<CoopManager>.Instance.SelectedDifficulty,
                    MonoSingleton<CoopManager>.Instance.NormalReptileKillCount == 0 ? Monster.Type.CoopBoss : Monster.Type.CoopNormal)
                    * 20 / 100; // 20% of its max exp

                if (EventsManager.Instance.CheckIsEventActive("2XEXP", true))
                    contribution *= 2;

                this.playerExpRewardText.SetLanguageFormatText("ui_textformat_exp_plus_colored", "Game", exp,
                    MonoSingleton<ColorSettingManager>.Instance.uiStatHighlightColor, Color.white);
                this.playerContributionRewardText.SetLanguageFormatText("ui_textformat_contribution_plus_colored", "Game",
                    contribution,
                    MonoSingleton<ColorSettingManager>.Instance.uiStatHighlightColor, Color.white);

                // UpdatePlayerStats runs when the bar animation finishes, so the exp and rank
                // texts switch to the new level only then.
                this.PlayGainExpEffect(levelUpCount, (float) fromExp / toExp, UpdatePlayerStats);

                // Save game
                MonoSingleton<GameManager>.Instance.SaveGame(true);

                // Check if is adfight
                if (MonoSingleton<CoopGameManager>.Instance.IsAdFight)
                {
                    // A fight that was itself granted by an ad cannot offer another ad.
                    this.watchAdButton.IsEnabled = false;
                }
                else
                {
                    this.watchAdButton.IsEnabled = true;
                    AnalyticsManager.SendDesignEvent("Ads:Coop:Shown");
                }
                // Done is unlocked in both cases, and only after the rewards have been committed
                // and saved.
                this.doneButton.IsEnabled = true;
            });

        // Send contribution
        MonoSingleton<CoopManager>.Instance.SendContribution(result =>
        {
        });
    }

    /// <summary>
    /// Sets the bar to the exp ratio of the current level and refreshes the exp and rank texts; for
    /// example, 60 of 200 exp gives a bar value of 0.3.
    /// </summary>
    private void UpdatePlayerStats()
    {
        var exp = MonoSingleton<CoopManager>.Instance.CurrentLevelExp;
        var expToNextLevel = MonoSingleton<CoopManager>.Instance.ExpToNextLevel;
        this.playerExpProgressBar.Value = (float)exp/expToNextLevel;
        this.playerExpText.SetLanguageFormatText("ui_textformat_expratio", "Game", exp, expToNextLevel);
        this.playerRankText.SetLanguageFormatText("ui_textformat_rank_colored", "Game", 
            MonoSingleton<CoopManager>.Instance.PlayerLevel,
            MonoSingleton<ColorSettingManager>.Instance.uiStatHighlightColor,
            Color.white);
    }

    /// <summary>
    /// Builds one DOTween sequence for the exp bar. With no level-up, the bar fills straight to the
    /// end value. With level-ups, it fills to full, punches the chest, plays the rank-up effect and
    /// resets to zero once per level, then fills from zero to the end value.
    /// </summary>
    private void PlayGainExpEffect(int levelUpCount, float progressBarEndValue, System.Action onCompleteCallback)
    {
        var tweenSequence = DOTween.Sequence();
        const float EXP_MOVE_SPEED = 2;
        const float LEVEL_MOVE_SPEED_MULT = 2;
        // The start value is whatever the bar currently shows, which is the pre-reward ratio set
        // during PrepareBeforeShowPopUp.
        var progressBarStartValue = this.playerExpProgressBar.Value;
        var rankUpEffect = (MonoSingleton<EffectsManager>.Instance.GetSceneEffect(EffectsManager.Effects.CoopRankUp) as CoopRankUpEffect);

        // No level up occured
        if (levelUpCount == 0)
        {
            // The duration is the bar distance times 4, with a minimum of 1 s; for example, 0.2 to
            // 0.5 takes 1.2 s, and 0.2 to 0.3 is raised from 0.4 s to 1 s.
            var endValueDuration = (progressBarEndValue - progressBarStartValue) * EXP_MOVE_SPEED * 2;
            endValueDuration = Mathf.Max(endValueDuration, 1f);
            tweenSequence
                .Append(DOTween.To(() => this.playerExpProgressBar.Value,
                    x => this.playerExpProgressBar.Value = x,
                    progressBarEndValue,
                    endValueDuration));
        }
        else // There was level up
        {
            // The first level-up fills only the remaining part of the bar, taking (1 - start) * 2
            // seconds; for example, from 0.6 it takes 0.8 s.
            tweenSequence
                .Append(DOTween.To(() => this.playerExpProgressBar.Value,
                    x => this.playerExpProgressBar.Value = x,
                    1, (1 - progressBarStartValue) * LEVEL_MOVE_SPEED_MULT))
                .Append(this.playerExpBarChestTransform.DOPunchScale(new Vector3(1.1f, 1.1f, 1f), .3f, 1, 1))
                .Append(rankUpEffect.GetEffectTween()) // Set progress bar to 0, leave only the light, then tween to full again
                .AppendCallback(() => this.playerExpProgressBar.Value = 0) // Add a small interval to give time for filleffect to catch up visually
                .AppendInterval(0.1f);

            // The loop starts at 1 because the first level-up was already appended; each further
            // level fills a full bar in 2 s, so two level-ups add one extra full fill.
            for (int i = 1; i < levelUpCount; i++)
            {
                tweenSequence
                    .Append(DOTween.To(() => this.playerExpProgressBar.Value,
                        x => this.playerExpProgressBar.Value = x,
                        1, 1 * LEVEL_MOVE_SPEED_MULT))
                    .Append(this.playerExpBarChestTransform.DOPunchScale(new Vector3(1.1f, 1.1f, 1f), .3f, 1, 1))
                    .Append(rankUpEffect.GetEffectTween()) // Set progress bar to 0, leave only the light, then tween to full again
                    .AppendCallback(() => this.playerExpProgressBar.Value = 0) // Add a small interval to give time for filleffect to catch up visually
                    .AppendInterval(0.1f);
            }

            // The last fill runs from zero to the new level's ratio in end * 2 seconds; for
            // example, 0.25 takes 0.5 s.
            tweenSequence
                .Append(DOTween.To(() => this.playerExpProgressBar.Value,
                    x => this.playerExpProgressBar.Value = x,
                    progressBarEndValue, progressBarEndValue * EXP_MOVE_SPEED));

        }

        // The callback fires only after the whole sequence, including all level-up effects, has
        // finished.
        tweenSequence.OnComplete(() => onCompleteCallback());
    }

    /// <summary>
    /// Success, timeout and no-ads are all treated as a granted reward and start a new battle; a
    /// no-ads result also shows an explanatory message first.
    /// </summary>
    private void ShowVideoAdCallback(AdManager.VideoAdResult result)
    {
        // if video success, show reward
        if (result == AdManager.VideoAdResult.SUCCESS || result == AdManager.VideoAdResult.TIMEOUT || result == AdManager.VideoAdResult.NO_ADS)
        {
            if (result == AdManager.VideoAdResult.NO_ADS)
                MonoSingleton<UIManager>.Instance.DisplayGeneralMessagePopUp(Language.Get("ui_text_noads_title", "Game"), Language.Get("ui_text_noads_desc", "Game"), MonoSingleton<SpriteSettingManager>.Instance.internetRequiredSprite);

            // The server result decides the next step. Only success restarts the mode and hides
            // this screen; the other results show the matching error pop-up and remove the
            // processing overlay.
            MonoSingleton<CoopManager>.Instance.EnterCoopBattle(MonoSingleton<CustomCreatureManager>.Instance.InitNewCoopHelper, coopResult =>
            {
                switch (coopResult)
                {
                    case CoopManager.ServerResult.SUCCESS:
                        // The fight is marked as an ad fight before restarting, which is what
                        // locks the watch-ad button on the next victory screen.
                        MonoSingleton<CoopGameManager>.Instance.TriggerAdFight();
                        MonoSingleton<CoopGameManager>.Instance.RestartCoopMode();
                        AnalyticsManager.SendDesignEvent(string.Format("Coop:Start:{0}", "Ads"));

                        this.HidePopUp(true);
                        break;
                    case CoopManager.ServerResult.CHEATER:
                        MonoSingleton<PopUpManager>.Instance.ShowPopUp(PopUpManager.PopUpType.CHEATER);
                        MonoSingleton<UIManager>.Instance.HideProcessingOverlay();
                        break;
                    case CoopManager.ServerResult.FEATURE_NOT_AVAILABLE:
                        MonoSingleton<PopUpManager>.Instance.ShowPopUp(PopUpManager.PopUpType.ERROR);
                        MonoSingleton<UIManager>.Instance.HideProcessingOverlay();
                        break;
                    case CoopManager.ServerResult.NO_INTERNET:
                        MonoSingleton<PopUpManager>.Instance.ShowPopUp(PopUpManager.PopUpType.INTERNET_REQUIRED);
                        MonoSingleton<UIManager>.Instance.HideProcessingOverlay();
                        break;
                    case CoopManager.ServerResult.VERSION_MISMATCH:
                        // The dialog's OK button saves the game, opens the app's store page and
                        // quits the application.
                        PluginAgent.Instance.callDialogBox(Language.Get("ui_dialog_update_title", "Game"),
                            Language.Get("ui_dialog_update_message", "Game"),
                            Language.Get("ui_text_ok", "Game"), () =>
                            {
                                MonoSingleton<GameManager>.Instance.SaveGame(false);
                                Application.OpenURL ("market://details?id=com.evmevan.crabwar");
                                Application.Quit();
                            }, false);
                        MonoSingleton<UIManager>.Instance.HideProcessingOverlay();
                        Debug.Log("Version Outdated!");
                        break;
                    case CoopManager.ServerResult.FAILED:
                        MonoSingleton<PopUpManager>.Instance.ShowPopUp(PopUpManager.PopUpType.ERROR);
                        MonoSingleton<UIManager>.Instance.HideProcessingOverlay();
                        break;
                }
                if (coopResult != CoopManager.ServerResult.SUCCESS)
                {
                    this.watchAdButton.IsEnabled = true;
                    this.doneButton.IsEnabled = true;
                }
            });

            // Sent once the battle has been requested, whatever the server result turns out to be.
            AnalyticsManager.SendDesignEvent("Ads:Coop:Watched");
        }
        else //Ads And Internet Issue
        {
            // For any other ad result, the overlay is removed and both buttons are unlocked so the
            // player can retry or leave.
            MonoSingleton<UIManager>.Instance.HideProcessingOverlay();
            this.watchAdButton.IsEnabled = true;
            this.doneButton.IsEnabled = true;
            MonoSingleton<UIManager>.Instance.DisplayGeneralMessagePopUp(Language.Get("ui_text_genericerror_title", "Game"), Language.Get("ui_text_genericerror_desc", "Game"), MonoSingleton<SpriteSettingManager>.Instance.internetRequiredSprite);
        }
    }
}
