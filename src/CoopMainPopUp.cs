using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;

public class CoopMainPopUp : PopUp
{
    [Header("Player Stats")]
    public CustomCreatureUI playerCustomCreatureUI;
    public tk2dUIProgressBar playerExpProgressBar;
    public Transform playerExpBarChestTransform;
    public tk2dTextMesh playerExpText;
    public tk2dTextMesh playerRankText;
    public tk2dTextMesh playerCustomCreatureDamageText;
    public tk2dTextMesh playerCustomCreatureStatCritRateText;
    public tk2dTextMesh playerCustomCreatureStatCritDamageText;
    public tk2dTextMesh playerCustomCreatureStatDodgeText;
    public tk2dTextMesh playerCustomCreatureStatSpeedText;
    public tk2dTextMesh playerCustomCreatureStatExpText;
    public tk2dTextMesh playerCustomCreatureStatAllyExpText;
    public AlertIcon newCreaturePartAlertIcon;

    [Header("War Status")]
    public tk2dTextMesh warStatusTitleText;
    public tk2dTextMesh globalReptilesKilledText;
    public tk2dTextMesh playerReptilesKilledText;
    public tk2dTextMesh globalContributionText;
    public tk2dTextMesh playerContributionText;
    public tk2dTextMesh timeLeftText;
    public GameObject timeLeftPanel;
    public SpriteButton claimWarRewardButton;

    [Header("Others")]
    public tk2dTextMesh descriptionText;
    public SpriteButton fightButton;
    public SpriteButton chestButton;
    public SpriteButton eventChestButton;
    public SpriteButton event2Button;
    public SpriteButton alliesButton;
    public tk2dUIItem customCreatureUiItem;
    public GameObject chestAlertObject;
    public tk2dTextMesh chestAlertText;
    public GameObject eventChestAlertObject;
    public ParticleSystem loveParticleSystem;
    public Collider blockerCollider;
    public GameObject event2AlertObject;

    private Action expParticleReachedCallback;

    public float fightButtonHiddenY = -695f;
    public float fightButtonShownY = -865f;
    public float fightButtonHiddenZ = -0.1f;
    public float fightButtonShownZ = -0.5f;
	private float startAngle = -15f;
	private float endAngle = 15f;

    public override bool Init()
    {
        if (base.Init())
        {
            // Argument order puts the highlight colour code before the second text and white after
            // it, so only that text is coloured.
            descriptionText.SetText(string.Format("{0}\n{2}{1}{3}", Language.Get("ui_popup_coopmain_desc", "Game"), Language.Get("ui_popup_coopmain_desc2", "Game"), MonoSingleton<ColorSettingManager>.Instance.uiStatHighlightColor2.ToTk2dTextColorCode(), Color.white.ToTk2dTextColorCode()), true);

            fightButton.OnClick += FightButtonClickHandler;
            chestButton.OnClick += ChestButtonClickHandler;
            eventChestButton.OnClick += EventChestButtonClickHandler;
            event2Button.OnClick += Event2ButtonClickHandler;
            alliesButton.OnClick += AlliesButtonClickHandler;
            customCreatureUiItem.OnClick += CustomCreatureUiItemClickHandler;
            claimWarRewardButton.OnClick += ClaimWarRewardButtonClickHandler;

            MonoSingleton<PollingHelper>.Instance.OnOneSecondInterval += OneSecondUpdate;

            MonoSingleton<CustomCreatureManager>.Instance.PlayerCustomCreatureUpdated += PlayerCustomCreatureUpdatedHandler;

            MonoSingleton<CoopManager>.Instance.UnopenedChestsUpdated += CoopManagerUnopenedChestsUpdatedHandler;

            return true;
        }

        return false;
    }

    private void CoopManagerUnopenedChestsUpdatedHandler()
    {
        UpdateAlertObjects();
    }

    private void PlayerCustomCreatureUpdatedHandler()
    {
        UpdatePlayerCustomCreatureUI();
    }

    private void OneSecondUpdate()
    {
        DateTime timeNow = MonoSingleton<TimeManager>.Instance.ServerUtcTime;
        // Midnight after the current server time. At 22:30:00 the countdown shows 5400 seconds'
        // worth, in hours and minutes.
        DateTime warTodayTime = timeNow.AddDays(1).Date;
        double secondsDifference = (warTodayTime - timeNow).TotalSeconds;
        timeLeftText.SetText(DateTimeEx.SecondsToHourMinutesString(secondsDifference), true);
    }

    private void ClaimWarRewardButtonClickHandler()
    {
        ClaimCoopReward();
    }

    private void CustomCreatureUiItemClickHandler()
    {
        MonoSingleton<PopUpManager>.Instance.ShowPopUp(PopUpManager.PopUpType.CUSTOM_CREATURE_DETAILS, false);
    }

    private void AlliesButtonClickHandler()
    {
        MonoSingleton<PopUpManager>.Instance.ShowPopUp(PopUpManager.PopUpType.COOP_ALLIES, false);
    }

    private void ChestButtonClickHandler()
    {
        MonoSingleton<PopUpManager>.Instance.ShowPopUp(PopUpManager.PopUpType.COOP_CHEST, false);
    }

    private void EventChestButtonClickHandler()
    {
        if (MonoSingleton<EventsManager>.Instance.CheckIsEventActive("EASTER2018_COOP", false))
        {
            MonoSingleton<PopUpManager>.Instance.ShowPopUp(PopUpManager.PopUpType.COOP_EVENTCHEST, false);
        }
        else
        {
            MonoSingleton<PopUpManager>.Instance.ShowPopUp(PopUpManager.PopUpType.COOP_EVENTCHEST_ENDED, false);
        }
    }

    private void Event2ButtonClickHandler()
    {
        MonoSingleton<PopUpManager>.Instance.ShowPopUp(PopUpManager.PopUpType.COOP2_EVENT, false);
    }

    private void FightButtonClickHandler()
    {
        // The server time sync check comes before the cheater check, so an unsynced cheater sees
        // the internet-required popup.
        if (!MonoSingleton<TimeManager>.Instance.IsServerTimeSync)
        {
            MonoSingleton<PopUpManager>.Instance.ShowPopUp(PopUpManager.PopUpType.INTERNET_REQUIRED, false);
        }
        else if (PlayerSystem.Instance.IsCheater)
        {
            MonoSingleton<PopUpManager>.Instance.ShowPopUp(PopUpManager.PopUpType.CHEATER, false);
        }
        else
        {
            MonoSingleton<PopUpManager>.Instance.ShowPopUp(PopUpManager.PopUpType.COOP_REPTILE, false);
        }
    }

    private void UpdateCreatureStats()
    {
        CustomCreatureSlot customCreatureSlot = MonoSingleton<CustomCreatureManager>.Instance.PlayerCustomCreatureSlot;
        playerCustomCreatureDamageText.SetLanguageFormatText("ui_textformat_damage_colored", "Game", customCreatureSlot.FinalDamage.ToGameDisplayString(), MonoSingleton<ColorSettingManager>.Instance.uiStatHighlightColor2, Color.white);

        string textFormat = "{0}%";
        playerCustomCreatureStatCritRateText.SetText(String.Format(textFormat, customCreatureSlot.FinalCriticalChance), true);
        playerCustomCreatureStatCritDamageText.SetText(String.Format("x{0}", customCreatureSlot.FinalCriticalDamageMultiplier), true);
        playerCustomCreatureStatDodgeText.SetText(String.Format(textFormat, customCreatureSlot.FinalDodgeChance), true);
        // Speed is shown rounded to a whole number. Mathf.Round sends exact halves to the even
        // integer.
        playerCustomCreatureStatSpeedText.SetText(((int)Mathf.Round(customCreatureSlot.FinalSpeed)).ToString(), true);

        string exponentTextFormat = "+{0}%";
        // The multiplier is divided by 100 for display. For example, 2500 shows "+25%".
        playerCustomCreatureStatExpText.SetText(String.Format(exponentTextFormat, MonoSingleton<GlobalStatSystem>.Instance.CoopEXPMultiplier / 100f), true);
        playerCustomCreatureStatAllyExpText.SetText(String.Format(exponentTextFormat, MonoSingleton<GlobalStatSystem>.Instance.CoopAllyEXPMultiplier / 100f), true);
    }

    protected override void PrepareBeforeShowPopUp()
    {
        base.PrepareBeforeShowPopUp();

        UpdatePlayerCustomCreatureUI();

        UpdatePlayerStats();
        UpdateCreatureStats();

        MissionManager.Mission eventMission = MonoSingleton<MissionManager>.Instance.CoopEventMission;
        // The event chest button stays visible after the event ends while event chests are
        // unopened or the event mission target is complete. Clicking it then shows the ended
        // screen.
        if (MonoSingleton<EventsManager>.Instance.CheckIsEventActive("EASTER2018_COOP", false) ||
            MonoSingleton<CoopManager>.Instance.UnopenedEventChests > 0 ||
            eventMission.IsTargetComplete)
        {
            eventChestButton.gameObject.SetActiveWithCheck(true);
        }
        else
        {
            eventChestButton.gameObject.SetActiveWithCheck(false);
        }

        if (MonoSingleton<EventsManager>.Instance.CheckIsEventActive("CNY2018_COOP2", false))
        {
            event2Button.gameObject.SetActiveWithCheck(true);
        }
        else
        {
            event2Button.gameObject.SetActiveWithCheck(false);
        }

        UpdateAlertObjects();

        blockerCollider.enabled = false;

        UpdateCoopStats();

        // Claiming stays off until fresh stats arrive. The UpdateCoopStats call above fills the
        // panel from cached values while the request is pending.
        claimWarRewardButton.IsEnabled = false;
        MonoSingleton<CoopManager>.Instance.GetCoopStats(delegate (CoopManager.ServerResult result)
        {
            if (result == CoopManager.ServerResult.SUCCESS)
            {
                claimWarRewardButton.IsEnabled = true;
                UpdateCoopStats();
            }
        });

        // Runs now with the cached pool, and again once GetRecentThanks succeeds, which may add
        // more ally experience. The pool is reset after each use, so the second call only animates
        // experience that is new.
        CheckPooledAllyExp();
        MonoSingleton<CoopManager>.Instance.GetRecentThanks(MonoSingleton<CustomCreatureManager>.Instance.InitNewCoopHelper, delegate (CoopManager.ServerResult result)
        {
            if (result == CoopManager.ServerResult.SUCCESS)
            {
                CheckPooledAllyExp();
            }
        });
    }

    private void CheckPooledAllyExp()
    {
        int pooledAllyExp = MonoSingleton<CoopManager>.Instance.PooledAllyExp;
        if (pooledAllyExp > 0)
        {
            int levelUpCount = MonoSingleton<CoopManager>.Instance.AddExp(pooledAllyExp);
            // Read after AddExp, so these are the new level's values. The animation runs toward
            // them while the bar still shows the old state.
            int playerCurrentExp = MonoSingleton<CoopManager>.Instance.CurrentLevelExp;
            int playerExpToNextLevel = MonoSingleton<CoopManager>.Instance.ExpToNextLevel;

            // The pool is reset right after AddExp so the same experience is never applied twice.
            // One chest is added per level gained.
            MonoSingleton<CoopManager>.Instance.ResetPooledAllyExp();
            MonoSingleton<CoopManager>.Instance.AddChest(levelUpCount);

            // The bar animation waits until the first experience particle reaches the bar.
            PlayExpExplosion(alliesButton.transform.position, 700f, 200f, delegate
            {
                // End fraction of the bar at the new level. For example, 30 / 120 gives 0.25.
                PlayGainExpEffect(levelUpCount, (float)playerCurrentExp / (float)playerExpToNextLevel, delegate
                {
                    UpdatePlayerStats();
                });
            });

            loveParticleSystem.Play();
        }
    }

    private void UpdateCoopStats()
    {
        // With no contribution date, the title shows the current server date.
        DateTime lastClaimDate = MonoSingleton<TimeManager>.Instance.ServerUtcTime;
        if (MonoSingleton<CoopManager>.Instance.LastContributionDate.HasValue)
        {
            lastClaimDate = MonoSingleton<CoopManager>.Instance.LastContributionDate.Value;
            // A contribution dated before today's server midnight means an earlier day's reward is
            // still unclaimed. In that case the claim button replaces the timer and the fight
            // button. Any time earlier today counts as today.
            if (MonoSingleton<CoopManager>.Instance.LastContributionDate.Value.CompareTo(MonoSingleton<TimeManager>.Instance.ServerUtcTime.Date) < 0)
            {
                claimWarRewardButton.gameObject.SetActiveWithCheck(true);
                timeLeftPanel.SetActiveWithCheck(false);
                fightButton.gameObject.SetActiveWithCheck(false);
            }
            else
            {
                claimWarRewardButton.gameObject.SetActiveWithCheck(false);
                timeLeftPanel.SetActiveWithCheck(true);
                fightButton.gameObject.SetActiveWithCheck(true);
            }
        }
        else
        {
            claimWarRewardButton.gameObject.SetActiveWithCheck(false);
            timeLeftPanel.SetActiveWithCheck(true);
            fightButton.gameObject.SetActiveWithCheck(true);
        }

        // In a custom format "/" is the culture's date separator, so the separator can differ by
        // locale.
        warStatusTitleText.SetLanguageFormatText("ui_popup_coopmain_textformat_warstatusdate", "Game", lastClaimDate.ToString("MM/dd/yyyy"));
        globalContributionText.SetText(MonoSingleton<CoopManager>.Instance.LastRetrievedTotalContributionAmount.ToString(), true);
        playerContributionText.SetText(MonoSingleton<CoopManager>.Instance.LastRetrievedPlayerContributionAmount.ToString(), true);
        globalReptilesKilledText.SetText(MonoSingleton<CoopManager>.Instance.LastRetrievedTotalReptilesCount.ToString(), true);
        playerReptilesKilledText.SetText(MonoSingleton<CoopManager>.Instance.LastRetrievedPlayerReptilesCount.ToString(), true);
    }

    private void ClaimCoopReward()
    {
        claimWarRewardButton.IsEnabled = false;

        MonoSingleton<CoopManager>.Instance.GetCoopReward(delegate (CoopManager.ServerResult getCoopRewardResult)
        {
            if (getCoopRewardResult == CoopManager.ServerResult.SUCCESS)
            {
                int pooledExp = MonoSingleton<CoopManager>.Instance.PooledExp;
                int levelUpCount = MonoSingleton<CoopManager>.Instance.AddExp(pooledExp);
                int playerCurrentExp = MonoSingleton<CoopManager>.Instance.CurrentLevelExp;
                int playerExpToNextLevel = MonoSingleton<CoopManager>.Instance.ExpToNextLevel;

                MonoSingleton<CoopManager>.Instance.ResetPooledExp();
                MonoSingleton<CoopManager>.Instance.AddChest(levelUpCount);

                // A larger burst than the ally version: force 1300 ± 400 here, 700 ± 200 there.
                PlayExpExplosion(claimWarRewardButton.transform.position, 1300f, 400f, delegate
                {
                    PlayGainExpEffect(levelUpCount, (float)playerCurrentExp / (float)playerExpToNextLevel, delegate
                    {
                        UpdatePlayerStats();
                    });
                });

                // The fight button is placed at the hidden position and slid in over 0.5 s. It
                // stays disabled until it arrives, and only then moves to its shown Z.
                fightButton.transform.SetLocalPositionY(fightButtonHiddenY);
                fightButton.transform.SetLocalPositionZ(fightButtonHiddenZ);

                fightButton.gameObject.SetActiveWithCheck(true);

                fightButton.IsEnabled = false;
                fightButton.transform.DOLocalMoveY(fightButtonShownY, 0.5f, false).SetEase(Ease.InOutCubic).OnComplete(delegate
                {
                    fightButton.IsEnabled = true;
                    fightButton.transform.SetLocalPositionZ(fightButtonShownZ);
                });

                UpdateCoopStats();

                claimWarRewardButton.IsEnabled = false;
                MonoSingleton<CoopManager>.Instance.GetCoopStats(delegate (CoopManager.ServerResult getCoopStatsResult)
                {
                    if (getCoopStatsResult == CoopManager.ServerResult.SUCCESS)
                    {
                        claimWarRewardButton.IsEnabled = true;
                        UpdateCoopStats();
                    }
                });
            }
            else
            {
                claimWarRewardButton.IsEnabled = true;
            }
        });
    }

    private void UpdatePlayerStats()
    {
        int currentLevelExp = MonoSingleton<CoopManager>.Instance.CurrentLevelExp;
        int expToNextLevel = MonoSingleton<CoopManager>.Instance.ExpToNextLevel;

        // Fraction of the current level. For example, 30 / 120 gives 0.25.
        playerExpProgressBar.Value = (float)currentLevelExp / (float)expToNextLevel;

        playerExpText.SetLanguageFormatText("ui_textformat_expratio", "Game", currentLevelExp, expToNextLevel);
        playerRankText.SetLanguageFormatText("ui_textformat_rank_colored", "Game", MonoSingleton<CoopManager>.Instance.PlayerLevel, MonoSingleton<ColorSettingManager>.Instance.uiStatHighlightColor, Color.white);
    }

    private void UpdatePlayerCustomCreatureUI()
    {
        if (MonoSingleton<CustomCreatureManager>.Instance.HasUnlockedCustomCreature && MonoSingleton<CustomCreatureManager>.Instance.PlayerCustomCreatureData != null)
        {
            playerCustomCreatureUI.SetActive(true);
            playerCustomCreatureUI.AssembleCustomCreatureUI(MonoSingleton<CustomCreatureManager>.Instance.PlayerCustomCreatureData);
        }
        else
        {
            playerCustomCreatureUI.SetActive(false);
        }
    }

    private void PlayGainExpEffect(int levelUpCount, float progressBarEndValue, Action onCompleteCallback)
    {
        // Finishes any earlier gain sequence at once, since they share this id (set below), so two
        // sequences never drive the bar together. With callbacks on, the earlier OnComplete runs
        // here, and the blocker and back button are then locked again by the next lines.
        this.DOComplete(true);

        // Input is blocked and the back button is off for the whole sequence. Both are restored in
        // OnComplete after the caller's callback.
        blockerCollider.enabled = true;
        MonoSingleton<UIManager>.Instance.IsBackButtonEnabled = false;

        Sequence addExpSequence = DOTween.Sequence();
        float progressSpeed = 1f;

        // The bar still shows the value from before the gain, because UpdatePlayerStats only runs
        // after the animation ends. The tween therefore starts from the old value.
        float animationStartValue = playerExpProgressBar.Value;

        CoopRankUpEffect effect = MonoSingleton<EffectsManager>.Instance.GetSceneEffect(EffectsManager.Effects.CoopRankUp) as CoopRankUpEffect;
        if (levelUpCount == 0)
        {
            // Duration is twice the distance, but never less than 1 second. For example, going
            // from 0.2 to 0.6 gives 0.8 s, which is raised to 1 s.
            float newAnimationDuration = (progressBarEndValue - animationStartValue) * progressSpeed * 2f;
            newAnimationDuration = Mathf.Max(newAnimationDuration, 1f);
            addExpSequence.Append(DOTween.To(() => playerExpProgressBar.Value, delegate (float x)
            {
                playerExpProgressBar.Value = x;
            }, progressBarEndValue, newAnimationDuration));
        }
        else
        {
            // First level-up: fill from the current value to full in (1 - start) seconds, punch
            // the chest icon, play the rank-up effect, snap to 0, then pause 0.1 s.
            addExpSequence.Append(DOTween.To(() => playerExpProgressBar.Value, delegate (float x)
            {
                playerExpProgressBar.Value = x;
            }, 1f, (1f - animationStartValue) * progressSpeed))
            .Append(playerExpBarChestTransform.DOPunchScale(new Vector3(1.1f, 1.1f, 1f), 0.3f, 1, 1f))
            .Append(effect.GetEffectTween()).AppendCallback(delegate
            {
                playerExpProgressBar.Value = 0f;
            }).AppendInterval(0.1f);

            // Starts at 1 because the first level-up was played above from the old value. Each
            // further level fills from 0 to full in 1 second. For example, levelUpCount 3 gives
            // one partial fill, two full fills, then the final fill.
            for (int i = 1; i < levelUpCount; i++)
            {
                addExpSequence.Append(DOTween.To(() => playerExpProgressBar.Value, delegate (float x)
                {
                    playerExpProgressBar.Value = x;
                }, 1f, 1f))
                .Append(playerExpBarChestTransform.DOPunchScale(new Vector3(1.1f, 1.1f, 1f), 0.3f, 1, 1f))
                .Append(effect.GetEffectTween()).AppendCallback(delegate
                {
                    playerExpProgressBar.Value = 0f;
                }).AppendInterval(0.1f);
            }

            // The last fill runs from 0 to the new fraction and takes that many seconds. For
            // example, an end value of 0.25 takes 0.25 s.
            addExpSequence.Append(DOTween.To(() => playerExpProgressBar.Value, delegate (float x)
            {
                playerExpProgressBar.Value = x;
            }, progressBarEndValue, progressBarEndValue * progressSpeed));
        }

        addExpSequence.SetId(this);
        addExpSequence.OnComplete(delegate
        {
            onCompleteCallback();

            blockerCollider.enabled = false;
            MonoSingleton<UIManager>.Instance.IsBackButtonEnabled = true;
        });
    }

    private void PlayExpExplosion(Vector3 startPosition, float explosionForce, float explosionForceVariance, Action onParticleReached)
    {
        Sequence sequence = DOTween.Sequence();

        int particleCount = 10;

        // Only one callback is kept. A second explosion started before the first particle lands
        // replaces the pending callback.
        expParticleReachedCallback = onParticleReached;

        for (int i = 0; i < particleCount; i++)
        {
            int idx = i;
            // Ten particles spawned 0.05 s apart, so spawning spans 0.45 s.
            sequence.InsertCallback(i * 0.05f, delegate
            {
				GameObject expParticleObject = MonoSingleton<ObjectPoolManager>.Instance.RequestObject("ExpParticle");
                ExplosionParticle expParticle = expParticleObject.GetComponent<ExplosionParticle>();
                expParticle.transform.position = startPosition;
                expParticle.SetTarget(playerExpProgressBar.transform);

				// Launch direction is straight up, tilted by a random angle between -15 and 15
				// degrees around the z axis.
				Quaternion r = Quaternion.AngleAxis(UnityEngine.Random.Range(startAngle, endAngle), Vector3.forward);
				Vector3 v = r * Vector3.up;

                // Force is the base plus or minus the variance. For example, 700 ± 200 gives 500
                // to 900.
                expParticle.SetExplosion(v, explosionForce + UnityEngine.Random.Range(-explosionForceVariance, explosionForceVariance));
                expParticleObject.SetActive(true);

                // Only the first particle is subscribed, so the gain animation starts once, when
                // the earliest-launched particle arrives.
                if (idx == 0)
                {
                    expParticle.OnTargetReached += Particle_OnTargetReached;
                }
            });
        }
    }

    private void Particle_OnTargetReached(ExplosionParticle particle)
    {
        // Unsubscribes because the particle object is pooled and may be handed out again by a
        // later explosion.
        particle.OnTargetReached -= Particle_OnTargetReached;

        if (expParticleReachedCallback != null)
        {
            expParticleReachedCallback();
            // Cleared after use so the callback runs at most once per explosion.
            expParticleReachedCallback = null;
        }
    }

    public override void HidePopUp(bool isSilent = false)
    {
        base.HidePopUp(isSilent);

        // A silent hide skips the chance of an interstitial ad.
        if (!isSilent)
            MonoSingleton<AdManager>.Instance.ShowInterstitialWithChance("coop");
    }

    private void UpdateAlertObjects()
    {
        if (MonoSingleton<CoopManager>.Instance.UnopenedChests > 0)
        {
            chestAlertText.SetText(MonoSingleton<CoopManager>.Instance.UnopenedChests.ToString(), true);
            chestAlertObject.gameObject.SetActiveWithCheck(true);
        }
        else
        {
            chestAlertObject.gameObject.SetActiveWithCheck(false);
        }

        MissionManager.Mission eventMission = MonoSingleton<MissionManager>.Instance.CoopEventMission;
        if (MonoSingleton<CoopManager>.Instance.UnopenedEventChests > 0 ||
            eventMission.IsTargetComplete)
        {
            eventChestAlertObject.gameObject.SetActiveWithCheck(true);
        }
        else
        {
            eventChestAlertObject.gameObject.SetActiveWithCheck(false);
        }

        MissionManager.Mission coop2EventMission = MonoSingleton<MissionManager>.Instance.Coop2EventMission;
        if (coop2EventMission.IsTargetComplete)
        {
            event2AlertObject.gameObject.SetActiveWithCheck(true);
        }
        else
        {
            event2AlertObject.gameObject.SetActiveWithCheck(false);
        }
    }

    /// <summary>
    /// Only creature stats and alert badges are refreshed when this popup comes back to the front.
    /// </summary>
    public override void BringToFront()
    {
        UpdateCreatureStats();

		UpdateAlertObjects();
    }

    public override void SendToBack()
    {
    }
}
