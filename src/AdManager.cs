using System;
using DG.Tweening;
using UnityEngine;

using GameAnalyticsSDK;
using Evmevan.APCP;

public class AdManager : MonoSingleton<AdManager>, ISaveGameDataHandler
{
    public const string SAVEKEY = "Ads";

    public const string CROSSPROMOLOC_MAINMENU = "main_menu";
    public const string CROSSPROMOLOC_GENETREE = "gene_tree";
    public const string CROSSPROMOLOC_COOP = "coop";
    public const string CROSSPROMOLOC_ANNOUNCEMENT = "announcement";

    /// <summary>
    /// Measured against Time.time and never saved, so this cooldown restarts every session. The
    /// cross-promo cooldown uses UTC time and is saved.
    /// </summary>
    private const float INTERSTITIAL_COOLDOWN = 3 * 60f;
    private const float CROSSPROMO_COOLDOWN = 10 * 60f;

    private int showChance;
    private float lastInterstitialTime;
    private DateTime lastCrossPromoTime;

    private bool isDisabledForAds;
    private bool isInputManagerEnabled;
    private bool isUIManagerEnabled;
    private bool isBackButtonEnabled;

    public event Action<string> OnVideoAdCompleted;

    /// <summary>
    /// Ad consent is taken from APCPAgent once, at init.
    /// </summary>
    protected override void init()
    {
        base.init();

        SSAgent.createInstanceIfNeeded();
        SSAgent.Instance.setConsent(APCPAgent.Instance.isConsentGiven());

        // Backdates the last cross promotion so the first one becomes eligible three minutes after
        // init: now - 600 + 180 = now - 420, plus the 600 s cooldown gives now + 180.
        lastCrossPromoTime = DateTime.UtcNow.AddSeconds(-CROSSPROMO_COOLDOWN + 3 * 60f);
        SaveGameSystem.Instance.RegisterSaveGameData(SAVEKEY, this);
    }

    /// <summary>
    /// Returns true only if an interstitial was actually shown.
    /// </summary>
    public bool ShowInterstitial()
    {
        if (PlayerSystem.Instance.IsPayingUser)
        {
            return false;
        }

        if (SSAgent.Instance.isInterstitialsAvailable(null))
        {
            DisableBeforeAd();

            // When nothing is shown the close callback is not expected, so input is restored right
            // here.
            bool hasAds = SSAgent.Instance.showInterstitials(null, EnableAfterAd);
            if (hasAds)
            {
                return true;
            }
            else
            {
                EnableAfterAd();
                return false;
            }
        }

        return false;
    }

    public void ShowInterstitialWithChance(string location)
    {
        bool crossPromoReady = false;
        // A cross promotion takes precedence. An interstitial is considered only when none was
        // shown.
        if (this.lastCrossPromoTime.AddSeconds(CROSSPROMO_COOLDOWN).CompareTo(DateTime.UtcNow) < 0)
        {
            crossPromoReady = this.ShowCrossPromotion(location);
        }
        if (crossPromoReady == false)
        {
            if (Time.time > this.lastInterstitialTime + INTERSTITIAL_COOLDOWN)
            {
                // The cooldown restarts whenever this roll succeeds, even if ShowInterstitial
                // shows nothing, for example for a paying user.
                if (RandomEx.Chance(this.showChance, 3))
                {
                    this.ShowInterstitial();
                    this.lastInterstitialTime = Time.time;
                }
                // Grows after every roll past the cooldown, hit or miss, until
                // ResetInterstitialChance sets it back to 0..2.
                this.showChance++;
            }
        }
    }

    public void ResetInterstitialChance()
    {
        this.showChance = UnityEngine.Random.Range(0, 3);
    }

    public bool CheckVideoAdsAvailable(string _name)
    {
        return SSAgent.Instance.isVideoAdsAvailable(_name);
    }

    public void ShowVideoAds(string _name, Action<VideoAdResult> _callback)
    {
        DisableBeforeAd();

        // Every exit path below (finished, no ads, timeout) turns manual session handling off
        // again.
        GameAnalytics.SetEnabledManualSessionHandling(true);

		bool adDone = false;
		var onAdFinished = new Action<bool>((success) =>
		{
			if (adDone)
			{
				return;
			}
			adDone = true;
			EnableAfterAd();

		    GameAnalytics.SetEnabledManualSessionHandling(false);

            // Stops the 30 s timeout from reporting TIMEOUT after a finished ad.
            MonoSingleton<TimeoutHelper>.Instance.CancelTimeout("ShowVideoAds");

			if (success)
            {
				if(_callback != null)
				{
					_callback (VideoAdResult.SUCCESS);
				}
                // Sent directly, so the cheater filter in AnalyticsManager does not apply.
                GameAnalytics.NewDesignEvent("Ads:Completed", 1f);

                if (OnVideoAdCompleted != null)
                {
                    OnVideoAdCompleted(_name);
                }
			}
			else
			{
				if(_callback != null)
				{
					_callback (VideoAdResult.FAILED);
				}
			}
		});

        bool hasAds = false;
        hasAds = SSAgent.Instance.showVideoAds(_name, onAdFinished);
        
		if (hasAds == false)
		{
			EnableAfterAd();

            GameAnalytics.SetEnabledManualSessionHandling(false);
			if(_callback != null)
			{
				_callback (VideoAdResult.NO_ADS);
			}
		}
		else
		{
            // If the ad has not finished within 30 seconds, input is restored and the caller
            // receives TIMEOUT.
            MonoSingleton<TimeoutHelper>.Instance.SetTimeout("ShowVideoAds", 30f, () =>
			{
				if (adDone)
				{
					return;
				}
				adDone = true;
				EnableAfterAd();

                GameAnalytics.SetEnabledManualSessionHandling(false);
				if(_callback != null)
				{
					_callback(VideoAdResult.TIMEOUT);
				}
			});
		}
    }

    public void ShowMoreGames()
    {
        // When not ready, this only starts caching and returns. A later call can show it.
        if (!APCPAgent.Instance.isMoreGameReady())
        {
            APCPAgent.Instance.cacheMoreGame();
            return;
        }

        DisableBeforeAd();

        bool hasAds = APCPAgent.Instance.showMoreGame(EnableAfterAd);
        if (!hasAds)
        {
            EnableAfterAd();
        }
    }

    public bool ShowCrossPromotion(string location, Action callback = null)
    {
        // Players with no prestige and progress at or below 300 never see cross promotions. Every
        // false path still invokes the callback so callers can continue.
        if (PlayerSystem.Instance.PrestigeCount == 0 && (int)PlayerSystem.Instance.Progress <= 300)
        {
            if (callback != null)
            {
                callback();
            }
            return false;
        }
        
        if (APCPAgent.Instance.isInterstitialReady(location))
        {
            DisableBeforeAd();

            bool hasAds = APCPAgent.Instance.showInterstitial(location, () =>
            {
                EnableAfterAd();
                if (callback != null)
                {
                    callback();
                }
            });

            if (hasAds)
            {
                // Only a cross promotion that was actually shown restarts its cooldown.
                this.lastCrossPromoTime = DateTime.UtcNow;
                return true;
            }
            else
            {
                EnableAfterAd();
                if (callback != null)
                {
                    callback();
                }
                return false;
            }
        }
        else
        {
            if (callback != null)
            {
                callback();
            }
            return false;
        }
    }

    /// <summary>
    /// The flag guard keeps a second call from recording already-disabled states as the ones to
    /// restore.
    /// </summary>
    private void DisableBeforeAd()
    {
        if (!isDisabledForAds)
        {
            isInputManagerEnabled = MonoSingleton<InputManager>.Instance.enabled;
            isUIManagerEnabled = tk2dUIManager.Instance.enabled;
            isBackButtonEnabled = MonoSingleton<UIManager>.Instance.IsBackButtonEnabled;

            MonoSingleton<InputManager>.Instance.enabled = false;
            tk2dUIManager.Instance.enabled = false;
            MonoSingleton<UIManager>.Instance.IsBackButtonEnabled = false;
            MonoSingleton<UIManager>.Instance.ShowBlackOverlay();

            isDisabledForAds = true;
        }
    }

    private void EnableAfterAd()
    {
        if (isDisabledForAds)
        {
            MonoSingleton<InputManager>.Instance.enabled = isInputManagerEnabled;
            tk2dUIManager.Instance.enabled = isUIManagerEnabled;
            MonoSingleton<UIManager>.Instance.IsBackButtonEnabled = isBackButtonEnabled;
            MonoSingleton<UIManager>.Instance.HideBlackOverlay();

            isDisabledForAds = false;
        }
    }

    public string GetSaveGameData()
    {
        AdManagerSaveData saveData = new AdManagerSaveData();
        saveData.CrossPromo = this.lastCrossPromoTime;

        // Only the cross-promo time is persisted. Interstitial cooldown and chance start over each
        // session.
        return Newtonsoft.Json.JsonConvert.SerializeObject(saveData);
    }

    public void LoadSaveGameData(int versionNumber, string dataString)
    {
        AdManagerSaveData saveData = Newtonsoft.Json.JsonConvert.DeserializeObject<AdManagerSaveData>(dataString);

        // A saved time in the future, such as after a clock change, is ignored and the init value
        // stays.
        if (saveData.CrossPromo.CompareTo(DateTime.UtcNow) <= 0)
        {
            this.lastCrossPromoTime = saveData.CrossPromo;
        }
    }

    public enum VideoAdResult
    {
        NO_ADS,
        SUCCESS,
        FAILED,
        TIMEOUT
    }
}
