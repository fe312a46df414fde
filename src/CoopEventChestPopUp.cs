using System;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Event variant: counts and deducts event chests, draws parts with weights 1, 0, 0, and adds a
/// claimable mission, a countdown and a lock.
/// </summary>
public class CoopEventChestPopUp : CoopChestPopUp
{
	public tk2dTextMesh missionProgressText;

	public GameObject missionProgressObject;

	public GameObject claimMissionRewardButtonObject;

	public SpriteButton claimMissionRewardButton;

	public tk2dTextMesh timeLeftText;

	public EventChestIAPItem[] eventChestIAPItems;

	public GameObject missionCompleteObject;

    public GameObject lockedObject;

    public tk2dTextMesh lockedText;

	private double timeRemaining;

	private bool isUpdating = true;

	protected override int GetUnopenedChestCount()
	{
		return MonoSingleton<CoopManager>.Instance.UnopenedEventChests;
	}

	protected override void GiveChestParts()
	{
		for (int i = 0; i < 3; i++)
		{
			// Weights follow the base order legendary, rare, common. Unlike the base, this does
			// not refill the drop set when it is empty.
			CustomCreaturePartSettings randomCustomCreaturePartSettings = MonoSingleton<CustomCreatureManager>.Instance.GetRandomCustomCreaturePartSettings(1, 0, 0);
			MonoSingleton<CustomCreatureManager>.Instance.AcquireNewPart(randomCustomCreaturePartSettings, parseSave: false);
			chestCustomCreatureParts[i].UpdateItem(randomCustomCreaturePartSettings);
		}
	}

	protected override void DeductChest()
	{
		MonoSingleton<CoopManager>.Instance.AddEventChest(-1);
	}

	protected override void InitChestIAPItems()
	{
		for (int i = 0; i < eventChestIAPItems.Length; i++)
		{
			eventChestIAPItems[i].Init();
			eventChestIAPItems[i].OnChestPurchased += ChestPurchasedHandler;
		}
	}

	public override bool Init()
	{
		if (base.Init())
		{
			claimMissionRewardButton.OnClick += ClaimMissionRewardButtonClickHandler;

			if(setCompleteText != null)
				setCompleteText.gameObject.SetActiveWithCheck(false);
            
			return true;
		}
		return false;
	}

	private void ClaimMissionRewardButtonClickHandler()
	{
		MissionManager.Mission coopEventMission = MonoSingleton<MissionManager>.Instance.CoopEventMission;
		// Rewards are given only once the target is reached. If several rewards are event chests,
		// the last amount alone sets the particle count.
		if (coopEventMission.IsTargetComplete)
		{
			int eventChestCount = 0;
			for (int i = 0; i < coopEventMission.Rewards.Length; i++)
			{
				RewardData rewardData = MonoSingleton<RewardManager>.Instance.GiveReward(coopEventMission.Rewards[i]);
				switch (rewardData.type)
				{
				case RewardItemData.RewardType.EventChest:
					eventChestCount = rewardData.amount;
					break;
				}
			}
			PlayEventChestParticleEffect(eventChestCount, claimMissionRewardButton.transform.position);
			coopEventMission.Complete();
			EventsManager.Event eventByEventCode = MonoSingleton<EventsManager>.Instance.GetEventByEventCode("EASTER2018_COOP");
			if (eventByEventCode != null)
			{
				// D2 pads the round number, e.g. 3 becomes "03", matching the "00" sent when the
				// popup shows.
				AnalyticsManager.SendDesignEvent(string.Format("Events:{0}:Collected:{1}", eventByEventCode.eventCode, coopEventMission.CompletedRounds.ToString("D2")));
			}
			// chestCount has not risen yet; it grows only as the particles land.
			UpdateMission();
			UpdateChestButton();
			UpdateDescriptionText();
			UpdateChestAlert();
			MonoSingleton<GameManager>.Instance.SaveGame(saveToServerIfPossible: true);
		}
	}

	private void Update()
	{
		if (isUpdating)
		{
			// The text is refreshed before the check, so the last frame shows 0:00:00 and updates
			// then stop until the next show. Without the event, timeRemaining keeps its earlier
			// value.
			UpdateTimeLeft();
			if (timeRemaining <= 0.0)
			{
				isUpdating = false;
			}
			timeRemaining -= Time.deltaTime;
		}
	}

	protected override void PrepareBeforeShowPopUp()
	{
		base.PrepareBeforeShowPopUp();
		UpdateMission();
		for (int i = 0; i < eventChestIAPItems.Length; i++)
		{
			eventChestIAPItems[i].UpdateDisplayInfo();
		}
		EventsManager.Event eventByEventCode = MonoSingleton<EventsManager>.Instance.GetEventByEventCode("EASTER2018_COOP");
		if (eventByEventCode != null)
		{
			// Seconds left by server time; set only when the event exists.
			timeRemaining = eventByEventCode.endDate.Subtract(MonoSingleton<TimeManager>.Instance.ServerUtcTime).TotalSeconds;
			AnalyticsManager.SendUniqueDesignEvent(eventByEventCode.eventCode, string.Format("Events:{0}:Collected:00", eventByEventCode.eventCode));
		}

        // The lock shows when event data did not come from the server. lockedText is touched only
        // when lockedObject exists.
        if(MonoSingleton<EventsManager>.Instance.IsEventLoadedFromServer)
        {
            if (lockedObject != null)
                lockedObject.SetActiveWithCheck(false);
        }
        else
        {
            if(lockedObject != null)
            {
                lockedObject.SetActiveWithCheck(true);
                lockedText.SetLanguageText("ui_text_error_serverconnection", "Game");
            }
        }

        if (setCompleteText != null)
            setCompleteText.gameObject.SetActiveWithCheck(false);

		UpdateTimeLeft();
		isUpdating = true;
	}

	protected void UpdateMission()
	{
		MissionManager.Mission coopEventMission = MonoSingleton<MissionManager>.Instance.CoopEventMission;
		missionProgressText.SetText($"{coopEventMission.CurrentProgress}/{coopEventMission.Target}");
		// Three states: mission finished shows the complete badge, target not reached shows
		// progress, and target reached but unclaimed shows the claim button.
		if (coopEventMission.IsMissionComplete)
		{
			claimMissionRewardButtonObject.SetActiveWithCheck(false);
			missionProgressObject.SetActiveWithCheck(false);
			missionCompleteObject.SetActiveWithCheck(true);
		}
		else if (!coopEventMission.IsTargetComplete)
		{
			claimMissionRewardButtonObject.SetActiveWithCheck(false);
			missionProgressObject.SetActiveWithCheck(true);
			missionCompleteObject.SetActiveWithCheck(false);
		}
		else
		{
			claimMissionRewardButtonObject.SetActiveWithCheck(true);
			missionProgressObject.SetActiveWithCheck(false);
			missionCompleteObject.SetActiveWithCheck(false);
		}
	}

	protected virtual void UpdateTimeLeft()
	{
		string text = string.Empty;
		// The placeholder for unsynced server time takes precedence over the countdown.
		if (!MonoSingleton<TimeManager>.Instance.IsServerTimeSync)
		{
			text = "--:--:--";
		}
		else if (timeRemaining > 0.0)
		{
			text = DateTimeEx.SecondsToHourMinutesString(timeRemaining);
		}
		else
		{
			text = "0:00:00";
		}
		// The time is wrapped in the highlight colour, then reset to white.
		timeLeftText.SetText($"{Language.Get("ui_text_timeleft", "Game")} {MonoSingleton<ColorSettingManager>.Instance.uiStatHighlightColor.ToTk2dTextColorCode()}{text}{Color.white.ToTk2dTextColorCode()}");
	}

	protected override void UpdateDescriptionText()
	{
		if (chestCount > 0)
		{
			descriptionText.SetLanguageText("ui_popup_coopchest_text_open", "Game");
		}
		else if (MonoSingleton<MissionManager>.Instance.CoopEventMission.IsMissionComplete)
		{
			descriptionText.SetText(string.Empty);
		}
		else
		{
			descriptionText.SetLanguageText("ui_popup_coopeventchest_info", "Events");
		}
	}

	protected override void ChestPurchasedHandler(ChestIAPItem chestIAPItem, ShopItem chestShopItem)
	{
		ShopItem.ItemData[] array = chestShopItem.GetItemData();
		int num = 0;
		for (int i = 0; i < array.Length; i++)
		{
			if (array[i].itemType == ShopItem.ItemType.EventChest)
			{
				num += (int)array[i].quantity;
			}
		}
		PlayEventChestParticleEffect(num, chestIAPItem.thumbnailSprite.transform.position);
		// Refreshed so the items reflect the purchase.
		for (int j = 0; j < eventChestIAPItems.Length; j++)
		{
			eventChestIAPItems[j].UpdateDisplayInfo();
		}
	}

	private void PlayEventChestParticleEffect(int particleCount, Vector3 startPosition)
	{
		ObjectPool pool = MonoSingleton<ObjectPoolManager>.Instance.GetPool("EventChestParticle");
		// A zero count spawns nothing. Launch matches the base purchase particles but uses the
		// event pool and the given start position.
		for (int i = 0; i < particleCount; i++)
		{
			GameObject particleObject = pool.RequestObject();
			ExplosionParticle particle = particleObject.GetComponent<ExplosionParticle>();
			particle.transform.position = startPosition;
			particle.SetTarget(chestAlertObject.transform);
			Quaternion rotation = Quaternion.AngleAxis(UnityEngine.Random.Range(startAngle, endAngle), Vector3.forward);
			Vector3 up = rotation * Vector3.up;
			particle.SetExplosion(up, explosionForce + UnityEngine.Random.Range(0f - explosionForceVariance, explosionForceVariance));
			particle.OnTargetReached += Particle_OnTargetReached;
			float turns = UnityEngine.Random.Range(1f, 3f);
			float duration = turns * UnityEngine.Random.Range(0.5f, 1f);
			particle.transform.DOLocalRotate(new Vector3(0f, 0f, 360f * turns * RandomEx.Sign()), duration, RotateMode.LocalAxisAdd).SetEase(Ease.OutCubic);
			particleObject.SetActive(true);
		}
	}
}
