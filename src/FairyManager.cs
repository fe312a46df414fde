using System.Collections;
using DG.Tweening;
using GameAnalyticsSDK;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// Spawns flying fairies on a timer and turns taps into bonuses, ad prompts, shop offers or event
/// pop-ups. It also persists the offer and event timers.
/// </summary>
public class FairyManager : MonoSingleton<FairyManager>, ISaveGameDataHandler
{
	public FairySettings settings;
	private bool isPaused;
	private int normalFairyCount;
	private ObjectPool _fairyPool;
	private ObjectPool _offerFairyPool;
	private ObjectPool _eventFairyPool;
	private Fairy.Bonus previousBonus = Fairy.Bonus.Player_GemSmall;
	/// <summary>
	/// Without save data, the offer and event cooldowns count from the moment this object is
	/// created. They are compared against server UTC.
	/// </summary>
	private System.DateTime lastOfferFairyDate = System.DateTime.UtcNow;
	private System.DateTime lastEventFairyDate = System.DateTime.UtcNow;
	public event System.Action OnFairySpawned;
	public event System.Action<Fairy> OnFairyActivated;
	/// <summary>
	/// The pools are looked up on first use and cached, and the same applies to the two pools
	/// below.
	/// </summary>
	private ObjectPool FairyPool
	{
		get
		{
			if (this._fairyPool == null)
			{
				this._fairyPool = MonoSingleton<ObjectPoolManager>.Instance.GetPool("Fairy");
			}
			return this._fairyPool;
		}
	}
	private ObjectPool OfferFairyPool
	{
		get
		{
			if (this._offerFairyPool == null)
			{
				this._offerFairyPool = MonoSingleton<ObjectPoolManager>.Instance.GetPool("OfferFairy");
			}
			return this._offerFairyPool;
		}
	}
	private ObjectPool EventFairyPool
	{
		get
		{
			if (this._eventFairyPool == null)
			{
				this._eventFairyPool = MonoSingleton<ObjectPoolManager>.Instance.GetPool("EventFairy");
			}
			return this._eventFairyPool;
		}
	}
	public bool HasAdvancedFairyBonuses
	{
		get
		{
			// Progress must be strictly above the requirement, unless the player has prestiged at
			// least once.
			return (int)PlayerSystem.Instance.Progress > FormulaSettings.Instance.gameVars.fairyAdvancedUnlockProgressRequirement || PlayerSystem.Instance.PrestigeCount > 0;
		}
	}
	public bool IsAutoSpawnEnabled { get; private set; }
	/// <summary>
	/// Registers under the save key "Fairy". Auto-spawn starts enabled until a premium burst turns
	/// it off.
	/// </summary>
	protected override void init()
	{
		base.init();
		SaveGameSystem.Instance.RegisterSaveGameData("Fairy", this);
		this.IsAutoSpawnEnabled = true;
	}
	private void Start()
	{
		MonoSingleton<GameManager>.Instance.OnGamePaused += this.GameManagerGamePausedHandler;
		MonoSingleton<GameManager>.Instance.OnGameResumed += this.GameManagerGameResumedHandler;
		MonoSingleton<EventBugManager>.Instance.OnPremiumSpawnBegin += this.OnBurstSpawnBeginHandler;
		MonoSingleton<EventBugManager>.Instance.OnPremiumSpawnEnded += this.OnBurstSpawnEndHandler;
	}
	private void GameManagerGameResumedHandler()
	{
		this.isPaused = false;
	}
	private void GameManagerGamePausedHandler()
	{
		this.isPaused = true;
	}
	private void OnBurstSpawnBeginHandler()
	{
		this.IsAutoSpawnEnabled = false;
	}
	private void OnBurstSpawnEndHandler()
	{
		this.IsAutoSpawnEnabled = true;
	}
	public void StartGame()
	{
		this.StartSpawnFairyTimer();
	}
	public void StartSpawnFairyTimer()
	{
		base.StartCoroutine(this.SpawnFairyIntervalCoroutine());
	}
	private IEnumerator SpawnFairyIntervalCoroutine()
	{
		// The loop checks enabled only once per interval, so disabling the component stops
		// spawning after the current wait ends.
		while (base.enabled)
		{
			// The base interval is a random value in [minInterval, maxInterval) divided by (1 +
			// FairyIntervalReduce / 100). For example, 90 s with a reduction of 50 gives 90 / 1.5
			// = 60 s, and a reduction of 0 leaves it unchanged.
			float interval = UnityEngine.Random.Range(this.settings.minInterval, this.settings.maxInterval) / (1f + MonoSingleton<GlobalStatSystem>.Instance.FairyIntervalReduce / 100f);
			float timeElapsed = 0f;
			// The timer only advances while the game is not paused and auto-spawn is on. A premium
			// burst freezes the countdown instead of restarting it.
			while (timeElapsed < interval)
			{
				if (!this.isPaused && this.IsAutoSpawnEnabled)
				{
					timeElapsed += Time.deltaTime;
				}
				yield return null;
			}
			// The progress gate is checked after the wait. Below the threshold the whole interval
			// passes without a spawn and a new interval is drawn.
			if ((int)PlayerSystem.Instance.Progress > FormulaSettings.Instance.gameVars.fairyBasicUnlockProgressRequirement)
			{
				this.SpawnFairy(Fairy.Type.Normal);
			}
		}
		yield break;
	}
	public void SpawnFairy(Fairy.Type fairyType = Fairy.Type.Normal)
	{
		FairyManager.FairyDirection fairyDirection = (!RandomEx.SplitChance()) ? FairyManager.FairyDirection.Right : FairyManager.FairyDirection.Left;
		bool isOfferFairyDue = false;
		// A forced offer fairy is due once offerFairyMaxUnseenTime minutes have passed since the
		// last one. Otherwise there is a random offerFairyBaseChance percent roll, gated by
		// offerFairyCooldown. Both paths need synced server time.
		if (MonoSingleton<TimeManager>.Instance.IsServerTimeSync && this.lastOfferFairyDate.AddMinutes(this.settings.offerFairyMaxUnseenTime).CompareTo(MonoSingleton<TimeManager>.Instance.ServerUtcTime) < 0)
		{
			isOfferFairyDue = true;
		}
		else if (MonoSingleton<TimeManager>.Instance.IsServerTimeSync && RandomEx.Chance(this.settings.offerFairyBaseChance, 100) && this.lastOfferFairyDate.AddMinutes(this.settings.offerFairyCooldown).CompareTo(MonoSingleton<TimeManager>.Instance.ServerUtcTime) < 0)
		{
			isOfferFairyDue = true;
		}
		bool isEventFairyDue = false;
		// The event timer is reset only in PickUpFairy, when the event pop-up is shown. Until
		// then, every spawn past the cooldown qualifies for an event fairy.
		isEventFairyDue = (MonoSingleton<TimeManager>.Instance.IsServerTimeSync && this.lastEventFairyDate.AddMinutes(this.settings.eventFairyCooldown).CompareTo(MonoSingleton<TimeManager>.Instance.ServerUtcTime) < 0);
		// The event fairy takes priority over the offer fairy. A spawn that qualifies for both
		// produces only the event fairy, and the offer timer is left untouched.
		if ((fairyType == Fairy.Type.Event || isEventFairyDue) && MonoSingleton<EventsManager>.Instance.CheckIsEventActive("EASTER2018_BFLY", true) && MonoSingleton<EventsManager>.Instance.GetEventByEventCode("EASTER2018_BFLY").CheckIsUnlocked((int)PlayerSystem.Instance.Progress, PlayerSystem.Instance.PrestigeCount))
		{
			fairyType = Fairy.Type.Event;
			this.SpawnFairyInternal(fairyType, fairyDirection);
		}
		else if (fairyType == Fairy.Type.Offer || (isOfferFairyDue && Time.time > 210f && ((int)PlayerSystem.Instance.Progress > this.settings.offerFairyUnlockProgressRequirement || PlayerSystem.Instance.PrestigeCount > 0)))
		{
			fairyType = Fairy.Type.Offer;
			this.SpawnFairyInternal(fairyType, fairyDirection);
			// The offer timer restarts when the fairy spawns, whether or not it is ever tapped.
			this.lastOfferFairyDate = MonoSingleton<TimeManager>.Instance.ServerUtcTime;
		}
		else
		{
			if (!this.HasAdvancedFairyBonuses)
			{
				fairyType = Fairy.Type.Normal;
			}
			else if (MonoSingleton<AdManager>.Instance.CheckVideoAdsAvailable("fairy"))
			{
				// Once more than five normal fairies have been collected since the last premium
				// one, the next fairy is premium whenever a video ad is available.
				if (this.normalFairyCount > 5)
				{
					fairyType = Fairy.Type.Premium;
				}
				else
				{
					fairyType = ((!RandomEx.Chance(this.settings.premiumChance, 100)) ? Fairy.Type.Normal : Fairy.Type.Premium);
				}
			}
			else
			{
				fairyType = Fairy.Type.Normal;
			}
			this.SpawnFairyInternal(fairyType, fairyDirection);
		}
		// A second fairy is sent from the opposite side. It is never an offer or event fairy, and
		// it is never premium when the first one was.
		bool spawnSecondFairy = RandomEx.Chance(MonoSingleton<GlobalStatSystem>.Instance.DoubleFairyChanceIncrease, 100);
		if (spawnSecondFairy)
		{
			if (fairyType == Fairy.Type.Premium)
			{
				fairyType = Fairy.Type.Normal;
			}
			else if (MonoSingleton<AdManager>.Instance.CheckVideoAdsAvailable("fairy"))
			{
				if (this.normalFairyCount > 5)
				{
					fairyType = Fairy.Type.Premium;
				}
				else
				{
					fairyType = ((!RandomEx.Chance(this.settings.premiumChance, 100)) ? Fairy.Type.Normal : Fairy.Type.Premium);
				}
			}
			else
			{
				fairyType = Fairy.Type.Normal;
			}
			FairyManager.FairyDirection oppositeDirection;
			if (fairyDirection == FairyManager.FairyDirection.Left)
			{
				oppositeDirection = FairyManager.FairyDirection.Right;
			}
			else
			{
				oppositeDirection = FairyManager.FairyDirection.Left;
			}
			fairyDirection = oppositeDirection;
			this.SpawnFairyInternal(fairyType, fairyDirection);
		}
	}
	/// <summary>
	/// Normal and Premium fairies share one pool and differ only by type. The type must be set
	/// before Init.
	/// </summary>
	private Fairy SpawnFairyInternal(Fairy.Type fairyType, FairyManager.FairyDirection direction)
	{
		GameObject fairyObject = null;
		switch (fairyType)
		{
		case Fairy.Type.Normal:
		case Fairy.Type.Premium:
			fairyObject = this.FairyPool.RequestObject();
			break;
		case Fairy.Type.Offer:
			fairyObject = this.OfferFairyPool.RequestObject();
			break;
		case Fairy.Type.Event:
			fairyObject = this.EventFairyPool.RequestObject();
			break;
		}
		Fairy fairy = fairyObject.GetComponent<Fairy>();
		fairy.type = fairyType;
		fairy.Init();
		fairyObject.SetActive(true);
		Transform transform = fairyObject.transform;
		int directionSign;
		if (direction == FairyManager.FairyDirection.Right)
		{
			directionSign = 1;
		}
		else
		{
			directionSign = -1;
		}
		// The path is mirrored by the direction sign. Right starts at x = 450 and ends at x =
		// -450, and Left does the reverse.
		Vector3[] path = new Vector3[]
		{
			new Vector3(450f * directionSign, 100f, 0f),
			new Vector3(100f * directionSign, -700f, 0f),
			new Vector3(-300f * directionSign, -900f, 0f),
			new Vector3(-400f * directionSign, -800f, 0f),
			new Vector3(0f * directionSign, -300f, 0f),
			new Vector3(400f * directionSign, -800f, 0f),
			new Vector3(300f * directionSign, -900f, 0f),
			new Vector3(-100f * directionSign, -700f, 0f),
			new Vector3(-450f * directionSign, 100f, 0f)
		};
		transform.localPosition = path[0];
		// The path takes 25 s at constant speed, and the fairy is killed when it ends. The tween
		// id is the transform, so tweens can be looked up or killed by that transform.
		transform.DOLocalPath(path, 25f, PathType.CatmullRom, PathMode.TopDown2D, 10, null).SetLookAt(0.01f, Vector3.back, Vector3.right).SetEase(Ease.Linear).OnComplete(delegate
		{
			fairy.Kill();
		}).SetId(transform);
		MonoSingleton<AudioManager>.Instance.PlayLoopSound(LoopAudio.FAIRY_LOOP, 0f);
		if (this.OnFairySpawned != null)
		{
			this.OnFairySpawned();
		}
		return fairy;
	}
	/// <summary>
	/// Returns numberOfPoints + 1 points. The first is the centre and the rest lie at random angles
	/// on a circle of the given radius, so 4 points gives an array of 5.
	/// </summary>
	private Vector3[] GetHoveringPath(Vector3 center, float radius, int numberOfPoints)
	{
		Vector3[] array = new Vector3[numberOfPoints + 1];
		array[0] = center;
		for (int i = 1; i <= numberOfPoints; i++)
		{
			array[i] = center + Quaternion.Euler(0f, 0f, UnityEngine.Random.Range(0f, 360f)) * Vector3.up * radius;
		}
		return array;
	}
	public void PickUpFairy(Fairy fairy)
	{
		// While a premium burst is running, reward and event pop-ups are suppressed.
		bool showPopUps = !MonoSingleton<EventBugManager>.Instance.IsPremiumSpawning;
		if (fairy.type == Fairy.Type.Normal || fairy.type == Fairy.Type.Premium)
		{
			// The first advanced fairy only triggers the tutorial. No bonus is rolled, and the
			// counter and previous bonus stay unchanged.
			if (this.HasAdvancedFairyBonuses && !MonoSingleton<TutorialManager>.Instance.HasFirstFairy)
			{
				MonoSingleton<TutorialManager>.Instance.TriggerFirstAdvancedFairyTutorial();
				if (this.OnFairyActivated != null)
				{
					this.OnFairyActivated(fairy);
				}
				return;
			}
			// A pending rating request uses up the fairy with no reward, even when the pop-up is
			// suppressed during a burst.
			if (MonoSingleton<RewardManager>.Instance.ShouldAskForRating)
			{
				if (showPopUps)
				{
					MonoSingleton<PopUpManager>.Instance.ShowPopUp(PopUpManager.PopUpType.RATE_APP, false);
				}
				if (this.OnFairyActivated != null)
				{
					this.OnFairyActivated(fairy);
				}
				return;
			}
			Fairy.Bonus fairyBonus;
			if (this.HasAdvancedFairyBonuses)
			{
				if (fairy.type == Fairy.Type.Premium)
				{
					Fairy.Bonus[] bonuses;
					int[] weights;
					this.settings.GetPremiumBonuses(out bonuses, out weights);
					fairyBonus = this.GetRandomFairyBonus(bonuses, weights);
					// The pity counter resets when the premium bonus is rolled, before any ad is
					// watched.
					this.normalFairyCount = 0;
				}
				else
				{
					Fairy.Bonus[] bonuses;
					int[] weights;
					this.settings.GetNormalBonuses(out bonuses, out weights);
					fairyBonus = this.GetRandomFairyBonus(bonuses, weights);
					this.normalFairyCount++;
				}
			}
			else
			{
				// Basic bonuses leave normalFairyCount unchanged.
				Fairy.Bonus[] bonuses;
				int[] weights;
				this.settings.GetBasicBonuses(out bonuses, out weights);
				fairyBonus = this.GetRandomFairyBonus(bonuses, weights);
			}
			if (fairy.type == Fairy.Type.Premium)
			{
				// During a burst a premium fairy shows nothing and grants nothing.
				if (showPopUps)
				{
					MonoSingleton<UIManager>.Instance.ShowFairyAdPopUp(fairyBonus, delegate
					{
						MonoSingleton<AdManager>.Instance.ShowVideoAds("fairy", delegate(AdManager.VideoAdResult result)
						{
							// TIMEOUT and NO_ADS still grant the bonus. NO_ADS also shows
							// the no-ads message.
							if (result == AdManager.VideoAdResult.SUCCESS || result == AdManager.VideoAdResult.TIMEOUT || result == AdManager.VideoAdResult.NO_ADS)
							{
								if (result == AdManager.VideoAdResult.NO_ADS)
								{
									MonoSingleton<UIManager>.Instance.DisplayGeneralMessagePopUp(Language.Get("ui_text_noads_title", "Game"), Language.Get("ui_text_noads_desc", "Game"), MonoSingleton<SpriteSettingManager>.Instance.internetRequiredSprite);
								}
								MonoSingleton<UIManager>.Instance.ShowFairyCollectPopUp(delegate
								{
									this.GiveFairyBonus(fairy, fairyBonus);
									MonoSingleton<PopUpManager>.Instance.HidePopUp(PopUpManager.PopUpType.FAIRY_AD, false);
								});
								GameAnalytics.NewDesignEvent("Ads:Fairy:" + this.settings.GetBonusData(fairyBonus).analyticsName + ":Watched");
							}
							else
							{
								MonoSingleton<PopUpManager>.Instance.HidePopUp(PopUpManager.PopUpType.FAIRY_AD, false);
								MonoSingleton<UIManager>.Instance.DisplayGeneralMessagePopUp(Language.Get("ui_text_genericerror_title", "Game"), Language.Get("ui_text_genericerror_desc", "Game"), MonoSingleton<SpriteSettingManager>.Instance.internetRequiredSprite);
							}
						});
					});
					GameAnalytics.NewDesignEvent("Ads:Fairy:" + this.settings.GetBonusData(fairyBonus).analyticsName + ":Shown");
				}
			}
			else
			{
				this.GiveFairyBonus(fairy, fairyBonus);
			}
			// The previous bonus is recorded even if the ad is never watched, so it still blocks a
			// repeat on the next roll.
			this.previousBonus = fairyBonus;
		}
		else if (fairy.type == Fairy.Type.Offer)
		{
			if (!MonoSingleton<EventBugManager>.Instance.IsPremiumSpawning)
			{
				Fairy.Offer[] offers;
				int[] weights;
				this.settings.GetOffers(out offers, out weights);
				Fairy.Offer randomFairyOffer = this.GetRandomFairyOffer(offers, weights);
				MonoSingleton<UIManager>.Instance.ShowFairyOfferPopUp(randomFairyOffer, this.GetFairyOfferData(randomFairyOffer).popUpType);
				GameAnalytics.NewDesignEvent("Offer:Fairy:" + this.GetFairyOfferData(randomFairyOffer).analyticsName + ":Shown");
			}
		}
		else if (fairy.type == Fairy.Type.Event && showPopUps)
		{
			MonoSingleton<PopUpManager>.Instance.ShowPopUp(PopUpManager.PopUpType.SNOWFLAKE_AD, false);
			this.lastEventFairyDate = MonoSingleton<TimeManager>.Instance.ServerUtcTime;
		}
		if (this.OnFairyActivated != null)
		{
			this.OnFairyActivated(fairy);
		}
	}
	public void GiveFairyBonus(Fairy fairy, Fairy.Bonus bonus)
	{
		string valueText = string.Empty;
		System.Func<float> getTimeFunc = null;
		FairyBonusData bonusData = this.settings.GetBonusData(bonus);
		string infoText = string.Empty;
		switch (bonus)
		{
		case Fairy.Bonus.Player_GoldSmall:
		{
			// The multiplier is a percentage of the current level's monster gold, so 250 gives
			// 2.5×. The int cast drops any fraction.
			float goldMultiplier = (int)this.settings.smallGoldMultiplier / 100f;
			BigNumber goldAmount = PlayerSystem.Instance.GetCurrentLevelMonsterGold() * goldMultiplier;
			PlayerSystem.Instance.AddGold(goldAmount);
			MonoSingleton<CoinManager>.Instance.CreateCoinExplosion(goldAmount, 10, fairy.transform.position);
			valueText = NumberUtils.ToGameDisplayString(goldAmount);
			infoText = string.Format("+{0}", valueText);
			break;
		}
		case Fairy.Bonus.Player_GoldLarge:
		{
			float goldMultiplier = (int)this.settings.largeGoldMultiplier / 100f;
			BigNumber goldAmount = PlayerSystem.Instance.GetCurrentLevelMonsterGold() * goldMultiplier;
			PlayerSystem.Instance.AddGold(goldAmount);
			MonoSingleton<CoinManager>.Instance.CreateCoinExplosion(goldAmount, 20, fairy.transform.position);
			valueText = NumberUtils.ToGameDisplayString(goldAmount);
			infoText = string.Format("+{0}", valueText);
			break;
		}
		case Fairy.Bonus.Player_GemSmall:
		{
			int gemAmount = (int)this.settings.smallGemAmount;
			// Any positive PearlDropsFromFairies doubles the amount, so 5 becomes 10. The doubling
			// does not scale with the stat.
			if (MonoSingleton<GlobalStatSystem>.Instance.PearlDropsFromFairies > 0)
			{
				gemAmount *= 2;
			}
			MonoSingleton<CoinManager>.Instance.CreateGemExplosion(gemAmount, fairy.transform.position);
			PlayerSystem.Instance.AddGems(gemAmount);
			valueText = gemAmount.ToString();
			infoText = string.Format("+{0}", valueText);
			AnalyticsManager.SendResourceEvent(AnalyticsManager.ResourceFlowType.Source, "Pearl", gemAmount, "FairyReward", "SmallGemReward");
			break;
		}
		case Fairy.Bonus.Player_GemLarge:
		{
			int gemAmount = (int)this.settings.largeGemAmount;
			if (MonoSingleton<GlobalStatSystem>.Instance.PearlDropsFromFairies > 0)
			{
				gemAmount *= 2;
			}
			MonoSingleton<CoinManager>.Instance.CreateGemExplosion(gemAmount, fairy.transform.position);
			PlayerSystem.Instance.AddGems(gemAmount);
			valueText = gemAmount.ToString();
			infoText = string.Format("+{0}", valueText);
			AnalyticsManager.SendResourceEvent(AnalyticsManager.ResourceFlowType.Source, "Pearl", gemAmount, "FairyReward", "LargeGemReward");
			break;
		}
		case Fairy.Bonus.Skill_AutoSpawn:
			MonoSingleton<PowerUpManager>.Instance.ActivatePowerUpSpecial(PowerUpManager.PowerUpType.AutoSpawn);
			valueText = MonoSingleton<PowerUpManager>.Instance.GetPowerUp(PowerUpManager.PowerUpType.AutoSpawn).GetDescriptionDynamicValueString();
			getTimeFunc = (() => MonoSingleton<PowerUpManager>.Instance.GetPowerUp(PowerUpManager.PowerUpType.AutoSpawn).DurationRemaining);
			infoText = string.Format(bonusData.InfoTextFormat, valueText);
			break;
		case Fairy.Bonus.Skill_Critical:
			MonoSingleton<PowerUpManager>.Instance.ActivatePowerUpSpecial(PowerUpManager.PowerUpType.Critical);
			valueText = MonoSingleton<PowerUpManager>.Instance.GetPowerUp(PowerUpManager.PowerUpType.Critical).GetDescriptionDynamicValueString();
			getTimeFunc = (() => MonoSingleton<PowerUpManager>.Instance.GetPowerUp(PowerUpManager.PowerUpType.Critical).DurationRemaining);
			infoText = string.Format(bonusData.InfoTextFormat, valueText);
			break;
		case Fairy.Bonus.Skill_ExtraAutoCreature:
			MonoSingleton<PowerUpManager>.Instance.ActivatePowerUpSpecial(PowerUpManager.PowerUpType.ExtraAutoCreature);
			valueText = MonoSingleton<PowerUpManager>.Instance.GetPowerUp(PowerUpManager.PowerUpType.ExtraAutoCreature).GetDescriptionDynamicValueString();
			getTimeFunc = (() => MonoSingleton<PowerUpManager>.Instance.GetPowerUp(PowerUpManager.PowerUpType.ExtraAutoCreature).DurationRemaining);
			infoText = string.Format(bonusData.InfoTextFormat, valueText);
			break;
		case Fairy.Bonus.Skill_ExtraPlayerCreature:
			MonoSingleton<PowerUpManager>.Instance.ActivatePowerUpSpecial(PowerUpManager.PowerUpType.ExtraPlayerCreature);
			valueText = MonoSingleton<PowerUpManager>.Instance.GetPowerUp(PowerUpManager.PowerUpType.ExtraPlayerCreature).GetDescriptionDynamicValueString();
			getTimeFunc = (() => MonoSingleton<PowerUpManager>.Instance.GetPowerUp(PowerUpManager.PowerUpType.ExtraPlayerCreature).DurationRemaining);
			infoText = string.Format(bonusData.InfoTextFormat, valueText);
			break;
		case Fairy.Bonus.Skill_Gold:
			MonoSingleton<PowerUpManager>.Instance.ActivatePowerUpSpecial(PowerUpManager.PowerUpType.Gold);
			valueText = NumberUtils.ToGameDisplayString(((GoldPowerUp)MonoSingleton<PowerUpManager>.Instance.GetPowerUp(PowerUpManager.PowerUpType.Gold)).GetCurrentGoldPerTap(PowerUp.State.ActiveSpecial));
			getTimeFunc = (() => MonoSingleton<PowerUpManager>.Instance.GetPowerUp(PowerUpManager.PowerUpType.Gold).DurationRemaining);
			infoText = string.Format(bonusData.InfoTextFormat, valueText);
			break;
		case Fairy.Bonus.StatBoost_Speed:
			MonoSingleton<PowerUpManager>.Instance.speedBoostPowerUp.ActivateSpecial();
			valueText = MonoSingleton<PowerUpManager>.Instance.speedBoostPowerUp.GetDescriptionDynamicValueString();
			getTimeFunc = (() => MonoSingleton<PowerUpManager>.Instance.speedBoostPowerUp.DurationRemaining);
			infoText = string.Format(bonusData.InfoTextFormat, valueText);
			break;
		case Fairy.Bonus.Modifier_GoldenMonster:
			MonoSingleton<PowerUpManager>.Instance.goldenMonsterBoostPowerUp.ActivateSpecial();
			getTimeFunc = (() => MonoSingleton<PowerUpManager>.Instance.goldenMonsterBoostPowerUp.DurationRemaining);
			// A normal monster is swapped immediately. In that case valueText stays empty, so the format
			// receives an empty string.
			if (MonsterSystem.Instance.ActiveMonster.type == Monster.Type.Normal)
			{
				MonoSingleton<GameManager>.Instance.SwapGoldenMonster();
			}
			infoText = string.Format(bonusData.InfoTextFormat, valueText);
			break;
		}
		MonoSingleton<UIManager>.Instance.ShowDisplayText(infoText, bonusData.icon, getTimeFunc);
	}
	/// <summary>
	/// Rejection sampling. The tables must always hold at least one positive-weight bonus that
	/// IsBonusValid accepts at call time, or this loop keeps drawing.
	/// </summary>
	private Fairy.Bonus GetRandomFairyBonus(Fairy.Bonus[] bonuses, int[] weights)
	{
		bool isValid = false;
		Fairy.Bonus result;
		do
		{
			result = RandomEx.WeightedChoice<Fairy.Bonus>(bonuses, weights);
			isValid = this.IsBonusValid(result);
		}
		while (!isValid);
		return result;
	}
	private bool IsBonusValid(Fairy.Bonus bonus)
	{
		// Bonuses flagged as non-consecutive cannot repeat the last rolled bonus.
		if (!this.GetFairyBonusData(bonus).canAppearConsecutively && bonus == this.previousBonus)
		{
			return false;
		}
		// A timed bonus is rejected while its power-up is running, so a fairy never stacks or
		// refreshes one.
		switch (bonus)
		{
		case Fairy.Bonus.Skill_AutoSpawn:
			if (MonoSingleton<PowerUpManager>.Instance.IsPowerUpActive(PowerUpManager.PowerUpType.AutoSpawn))
			{
				return false;
			}
			break;
		case Fairy.Bonus.Skill_Critical:
			if (MonoSingleton<PowerUpManager>.Instance.IsPowerUpActive(PowerUpManager.PowerUpType.Critical))
			{
				return false;
			}
			break;
		case Fairy.Bonus.Skill_ExtraAutoCreature:
			if (MonoSingleton<PowerUpManager>.Instance.IsPowerUpActive(PowerUpManager.PowerUpType.ExtraAutoCreature))
			{
				return false;
			}
			break;
		case Fairy.Bonus.Skill_ExtraPlayerCreature:
			if (MonoSingleton<PowerUpManager>.Instance.IsPowerUpActive(PowerUpManager.PowerUpType.ExtraPlayerCreature))
			{
				return false;
			}
			break;
		case Fairy.Bonus.Skill_Gold:
			if (MonoSingleton<PowerUpManager>.Instance.IsPowerUpActive(PowerUpManager.PowerUpType.Gold))
			{
				return false;
			}
			break;
		case Fairy.Bonus.StatBoost_Speed:
			if (MonoSingleton<PowerUpManager>.Instance.speedBoostPowerUp.IsActive)
			{
				return false;
			}
			break;
		case Fairy.Bonus.Modifier_GoldenMonster:
			if (MonoSingleton<PowerUpManager>.Instance.goldenMonsterBoostPowerUp.IsActive)
			{
				return false;
			}
			break;
		}
		return true;
	}
	public FairyBonusData GetFairyBonusData(Fairy.Bonus bonus)
	{
		return this.settings.GetBonusData(bonus);
	}
	public string GetFairyBonusText(Fairy.Bonus bonus)
	{
		string valueText = string.Empty;
		switch (bonus)
		{
		case Fairy.Bonus.Player_GoldSmall:
		{
			float goldMultiplier = (int)this.settings.smallGoldMultiplier / 100f;
			BigNumber goldAmount = PlayerSystem.Instance.GetCurrentLevelMonsterGold() * goldMultiplier;
			valueText = NumberUtils.ToGameDisplayString(goldAmount);
			break;
		}
		case Fairy.Bonus.Player_GoldLarge:
		{
			float goldMultiplier = (int)this.settings.largeGoldMultiplier / 100f;
			BigNumber goldAmount = PlayerSystem.Instance.GetCurrentLevelMonsterGold() * goldMultiplier;
			valueText = NumberUtils.ToGameDisplayString(goldAmount);
			break;
		}
		case Fairy.Bonus.Player_GemSmall:
			valueText = ((int)this.settings.smallGemAmount * ((MonoSingleton<GlobalStatSystem>.Instance.PearlDropsFromFairies > 0) ? 2 : 1)).ToString();
			break;
		case Fairy.Bonus.Player_GemLarge:
			valueText = ((int)this.settings.largeGemAmount * ((MonoSingleton<GlobalStatSystem>.Instance.PearlDropsFromFairies > 0) ? 2 : 1)).ToString();
			break;
		case Fairy.Bonus.Skill_AutoSpawn:
			valueText = MonoSingleton<PowerUpManager>.Instance.GetPowerUp(PowerUpManager.PowerUpType.AutoSpawn).GetDescriptionDynamicValueString();
			break;
		case Fairy.Bonus.Skill_Critical:
			valueText = MonoSingleton<PowerUpManager>.Instance.GetPowerUp(PowerUpManager.PowerUpType.Critical).GetDescriptionDynamicValueString();
			break;
		case Fairy.Bonus.Skill_ExtraAutoCreature:
			valueText = MonoSingleton<PowerUpManager>.Instance.GetPowerUp(PowerUpManager.PowerUpType.ExtraAutoCreature).GetDescriptionDynamicValueString();
			break;
		case Fairy.Bonus.Skill_ExtraPlayerCreature:
			valueText = MonoSingleton<PowerUpManager>.Instance.GetPowerUp(PowerUpManager.PowerUpType.ExtraPlayerCreature).GetDescriptionDynamicValueString();
			break;
		case Fairy.Bonus.Skill_Gold:
			valueText = NumberUtils.ToGameDisplayString(((GoldPowerUp)MonoSingleton<PowerUpManager>.Instance.GetPowerUp(PowerUpManager.PowerUpType.Gold)).GetCurrentGoldPerTap(PowerUp.State.ActiveSpecial));
			break;
		case Fairy.Bonus.StatBoost_Speed:
			valueText = MonoSingleton<PowerUpManager>.Instance.speedBoostPowerUp.GetDescriptionDynamicValueString();
			break;
		case Fairy.Bonus.Modifier_GoldenMonster:
			break;
		}
		return string.Format(this.settings.GetBonusData(bonus).InfoTextFormat, valueText);
	}
	public string GetFairyBonusAdTitle(Fairy.Bonus bonus)
	{
		return this.settings.GetBonusData(bonus).AdTitle;
	}
	public string GetFairyBonusAdDescription(Fairy.Bonus bonus)
	{
		string valueText = string.Empty;
		switch (bonus)
		{
		case Fairy.Bonus.Player_GoldSmall:
		{
			float goldMultiplier = (int)this.settings.smallGoldMultiplier / 100f;
			BigNumber goldAmount = PlayerSystem.Instance.GetCurrentLevelMonsterGold() * goldMultiplier;
			valueText = NumberUtils.ToGameDisplayString(goldAmount);
			break;
		}
		case Fairy.Bonus.Player_GoldLarge:
		{
			float goldMultiplier = (int)this.settings.largeGoldMultiplier / 100f;
			BigNumber goldAmount = PlayerSystem.Instance.GetCurrentLevelMonsterGold() * goldMultiplier;
			valueText = NumberUtils.ToGameDisplayString(goldAmount);
			break;
		}
		case Fairy.Bonus.Player_GemSmall:
		{
			int gemAmount = (int)this.settings.smallGemAmount;
			if (MonoSingleton<GlobalStatSystem>.Instance.PearlDropsFromFairies > 0)
			{
				gemAmount *= 2;
				// The doubled value is wrapped in highlight and white colour codes so only the
				// number is tinted.
				valueText = MonoSingleton<ColorSettingManager>.Instance.uiStatHighlightColor2.ToTk2dTextColorCode() + gemAmount + Color.white.ToTk2dTextColorCode();
			}
			else
			{
				valueText = gemAmount.ToString();
			}
			break;
		}
		case Fairy.Bonus.Player_GemLarge:
		{
			int gemAmount = (int)this.settings.largeGemAmount;
			if (MonoSingleton<GlobalStatSystem>.Instance.PearlDropsFromFairies > 0)
			{
				gemAmount *= 2;
				valueText = MonoSingleton<ColorSettingManager>.Instance.uiStatHighlightColor2.ToTk2dTextColorCode() + gemAmount + Color.white.ToTk2dTextColorCode();
			}
			else
			{
				valueText = gemAmount.ToString();
			}
			break;
		}
		case Fairy.Bonus.Skill_AutoSpawn:
			valueText = MonoSingleton<PowerUpManager>.Instance.GetPowerUp(PowerUpManager.PowerUpType.AutoSpawn).GetDescriptionDynamicValueString();
			break;
		case Fairy.Bonus.Skill_Critical:
			valueText = MonoSingleton<PowerUpManager>.Instance.GetPowerUp(PowerUpManager.PowerUpType.Critical).GetDescriptionDynamicValueString();
			break;
		case Fairy.Bonus.Skill_ExtraAutoCreature:
			valueText = MonoSingleton<PowerUpManager>.Instance.GetPowerUp(PowerUpManager.PowerUpType.ExtraAutoCreature).GetDescriptionDynamicValueString();
			break;
		case Fairy.Bonus.Skill_ExtraPlayerCreature:
			valueText = MonoSingleton<PowerUpManager>.Instance.GetPowerUp(PowerUpManager.PowerUpType.ExtraPlayerCreature).GetDescriptionDynamicValueString();
			break;
		case Fairy.Bonus.Skill_Gold:
			valueText = NumberUtils.ToGameDisplayString(((GoldPowerUp)MonoSingleton<PowerUpManager>.Instance.GetPowerUp(PowerUpManager.PowerUpType.Gold)).GetCurrentGoldPerTap(PowerUp.State.ActiveSpecial));
			break;
		case Fairy.Bonus.StatBoost_Speed:
			valueText = MonoSingleton<PowerUpManager>.Instance.speedBoostPowerUp.GetDescriptionDynamicValueString();
			break;
		case Fairy.Bonus.Modifier_GoldenMonster:
			break;
		}
		return string.Format(this.settings.GetBonusData(bonus).AdDescriptionFormat, valueText);
	}
	public void BuyFairyOffer(Fairy.Offer offer)
	{
		FairyOfferData offerData = this.GetFairyOfferData(offer);
		ShopItem shopItem = MonoSingleton<ShopManager>.Instance.FindItem(offerData.shopItemIdentifier);
		if (shopItem != null)
		{
			if (shopItem.currency == ShopItem.CurrencyType.RealMoney)
			{
				MonoSingleton<ShopManager>.Instance.RequestItemPurchase(shopItem, MonoSingleton<CloudSaveManager>.Instance.UserId, delegate(string[] receiptValidationData)
				{
					if (shopItem.isIAP)
					{
						AnalyticsManager.SendBusinessEvent(shopItem, receiptValidationData, "BlueButterfly", "Pearls");
					}
					ShopItem.ItemData[] itemData = shopItem.GetItemData();
					int num = 0;
					for (int i = 0; i < itemData.Length; i++)
					{
						if (itemData[i].itemType == ShopItem.ItemType.Gems)
						{
							num += (int)itemData[i].quantity;
						}
					}
					if (num > 0)
					{
						// Particle count scales with gems from 10 to 50, and Mathf.Lerp clamps its
						// t value. For example, 6000 gems gives 30 particles, and 12000 or more
						// gives 50.
						MonoSingleton<UIManager>.Instance.ShowGemExplosionEffect(num, Mathf.FloorToInt(Mathf.Lerp(10f, 50f, (float)num / 12000f)), null, new float?(-40f));
						MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.BUY_GEM, false, 1f);
					}
					MonoSingleton<PopUpManager>.Instance.HidePopUp(offerData.popUpType, false);
				});
			}
			else if (shopItem.currency == ShopItem.CurrencyType.Gem)
			{
				// The not-enough pop-up depends on the displayed balance. The purchase
				// additionally requires the real balance.
				if (PlayerSystem.Instance.DisplayedGems >= shopItem.Price)
				{
					if ((int)PlayerSystem.Instance.Gems >= shopItem.Price)
					{
						MonoSingleton<ShopManager>.Instance.RequestItemPurchase(shopItem, MonoSingleton<CloudSaveManager>.Instance.UserId, delegate(string[] receiptValidationData)
						{
							MonoSingleton<PopUpManager>.Instance.HidePopUp(offerData.popUpType, false);
						});
					}
				}
				else
				{
					MonoSingleton<UIManager>.Instance.ShowNotEnoughGemPopUp(System.Convert.ToInt32(shopItem.Price));
					MonoSingleton<PopUpManager>.Instance.GetPopUp(offerData.popUpType).EnableButtons();
				}
			}
			// "Accepted" is logged as soon as the shop item is found, before any purchase
			// completes.
			GameAnalytics.NewDesignEvent("Offer:Fairy:" + this.GetFairyOfferData(offer).analyticsName + ":Accepted");
		}
	}
	/// <summary>
	/// The same precondition applies as for bonuses. At least one offer must pass IsOfferValid, or
	/// this loop keeps drawing.
	/// </summary>
	private Fairy.Offer GetRandomFairyOffer(Fairy.Offer[] offerChoices, int[] weights)
	{
		bool isValid = false;
		Fairy.Offer result;
		do
		{
			result = RandomEx.WeightedChoice<Fairy.Offer>(offerChoices, weights);
			isValid = this.IsOfferValid(result);
		}
		while (!isValid);
		return result;
	}
	/// <summary>
	/// Offers whose shop item is missing, free or disabled by its delegate are never drawn.
	/// </summary>
	private bool IsOfferValid(Fairy.Offer offer)
	{
		FairyOfferData fairyOfferData = this.GetFairyOfferData(offer);
		ShopItem shopItem = MonoSingleton<ShopManager>.Instance.FindItem(fairyOfferData.shopItemIdentifier);
		if (shopItem == null)
		{
			return false;
		}
		if (shopItem.Price <= 0.0)
		{
			return false;
		}
		if (shopItem.enabledDelegate != null)
		{
			return shopItem.enabledDelegate();
		}
		return true;
	}
	public FairyOfferData GetFairyOfferData(Fairy.Offer offer)
	{
		return this.settings.GetOfferData(offer);
	}
	public string GetFairyOfferTitle(Fairy.Offer offer)
	{
		return this.settings.GetOfferData(offer).OfferTitle;
	}
	public string GetFairyOfferDescription(Fairy.Offer offer)
	{
		string arg = string.Empty;
		string result = string.Empty;
		switch (offer)
		{
		case Fairy.Offer.Gem_GoldenRay:
			arg = MonoSingleton<PowerUpManager>.Instance.massiveGoldSpecialPowerUp.GetDescriptionDynamicValueString();
			break;
		case Fairy.Offer.Gem_PrestigeNoReset:
			arg = FormulaCalculations.CalculateTotalRelicsAmount(AutoCreatureSystem.Instance.GetTotalLevels(), (int)PlayerSystem.Instance.Progress, MonoSingleton<ArtifactManager>.Instance.ArtifactsCount).ToString();
			break;
		}
		// IAP offer formats take two colour codes, {0} for highlight and {1} for white. All other
		// offers take the dynamic value as {0}.
		switch (offer)
		{
		case Fairy.Offer.IAP_GemBundle1:
		case Fairy.Offer.IAP_GemBundle2:
		case Fairy.Offer.IAP_GemBundle3:
		case Fairy.Offer.IAP_GemOffer1:
		case Fairy.Offer.IAP_GemOffer2:
			result = string.Format(this.settings.GetOfferData(offer).OfferDescriptionFormat, MonoSingleton<ColorSettingManager>.Instance.uiOfferHighlightColor.ToTk2dTextColorCode(), Color.white.ToTk2dTextColorCode());
			break;
		default:
			result = string.Format(this.settings.GetOfferData(offer).OfferDescriptionFormat, arg);
			break;
		}
		return result;
	}
	/// <summary>
	/// Only the two timers are saved. normalFairyCount and previousBonus start over on every
	/// launch.
	/// </summary>
	public string GetSaveGameData()
	{
		return JsonConvert.SerializeObject(new FairyManagerSaveData
		{
			OfferFairy = this.lastOfferFairyDate,
			EventFairy = this.lastEventFairyDate
		});
	}
	/// <summary>
	/// versionNumber is not used, and the saved dates overwrite the launch-time defaults.
	/// </summary>
	public void LoadSaveGameData(int versionNumber, string dataString)
	{
		FairyManagerSaveData fairyManagerSaveData = JsonConvert.DeserializeObject<FairyManagerSaveData>(dataString);
		this.lastOfferFairyDate = fairyManagerSaveData.OfferFairy;
		this.lastEventFairyDate = fairyManagerSaveData.EventFairy;
	}
	public enum FairyDirection
	{
		Left,
		Right
	}
}
