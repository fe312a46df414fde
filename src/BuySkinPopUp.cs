using UnityEngine;

/// <summary>
/// Pop-up for buying a creature skin with gems. Skins marked not-for-sale can still become buyable
/// through event rules.
/// </summary>
public class BuySkinPopUp : OptionPopUp
{
	public tk2dTextMesh titleText;

	public tk2dTextMesh descriptionText;

	public tk2dBaseSprite iconSprite;

	public IconText costText;

	public IconText currentGemsText;

	public GameObject buyButtonObject;

	public GameObject notAvailableButtonObject;

	public ToggleSprite[] premiumToggleSpriteList;

	private SpecialCreatureSlot currentSpecialCreatureSlot;

	private CreatureSkinData currentSkinData;

	private const string SHEET_NAME = "SpecialCreatures";

	/// <summary>
	/// Must be called before the pop-up is shown. The Yes handler uses both values without null
	/// checks.
	/// </summary>
	public void SetSkin(SpecialCreatureSlot specialCreatureSlot, CreatureSkinData skinData)
	{
		currentSpecialCreatureSlot = specialCreatureSlot;
		currentSkinData = skinData;
	}

	protected override void PrepareBeforeShowPopUp()
	{
		base.PrepareBeforeShowPopUp();
		// If either value is missing, the previous contents stay on screen and only the gem count
		// is refreshed.
		if (currentSpecialCreatureSlot != null && currentSkinData != null)
		{
			int i;
			for (i = 0; i < premiumToggleSpriteList.Length; i++)
			{
				premiumToggleSpriteList[i].IsEnabled = currentSpecialCreatureSlot.IsPremium;
			}
			iconSprite.SetSprite(currentSkinData.upgradeThumbnail);
			titleText.SetText(Language.Get(currentSkinData.nameKey, "SpecialCreatures"));
			descriptionText.SetText(Language.Get(currentSkinData.descriptionKey, "SpecialCreatures"));
			costText.SetText(currentSkinData.cost.ToString());
			if (currentSkinData.isNotForSale)
			{
				// Online, a not-for-sale skin is buyable only if it has an event code, is not
				// reserved, and its event is neither running nor upcoming.
				if (NetworkUtils.IsConnectionReachable() && !string.IsNullOrEmpty(currentSkinData.eventCode) && !currentSkinData.isReserved && !MonoSingleton<EventsManager>.Instance.CheckIsEventActive(currentSkinData.eventCode) && !MonoSingleton<EventsManager>.Instance.CheckIsEventFromTheFuture(currentSkinData.eventCode))
				{
					notAvailableButtonObject.SetActiveWithCheck(false);
					buyButtonObject.SetActiveWithCheck(true);
					DebugEx.EditorLogFormat("Added Skin cache : {0}", currentSkinData.eventCode);
				}
				else if (!NetworkUtils.IsConnectionReachable() && MonoSingleton<CustomCreatureManager>.Instance.SkinCacheDict != null)
				{
					string eventCode = currentSkinData.eventCode;
					if (MonoSingleton<CustomCreatureManager>.Instance.SkinCacheDict.ContainsKey(eventCode) && !MonoSingleton<CustomCreatureManager>.Instance.SkinCacheDict[eventCode].isNotForSale)
					{
						DebugEx.EditorLogFormat("Has Skin cache : {0}", MonoSingleton<CustomCreatureManager>.Instance.SkinCacheDict[eventCode].eventCode);
						notAvailableButtonObject.SetActiveWithCheck(false);
						buyButtonObject.SetActiveWithCheck(true);
					}
					else
					{
						notAvailableButtonObject.SetActiveWithCheck(true);
						buyButtonObject.SetActiveWithCheck(false);
					}
				}
				else
				{
					notAvailableButtonObject.SetActiveWithCheck(true);
					buyButtonObject.SetActiveWithCheck(false);
				}
			}
			else
			{
				notAvailableButtonObject.SetActiveWithCheck(false);
				buyButtonObject.SetActiveWithCheck(true);
			}
		}
		UpdateCurrentGems();
	}

	protected override void YesButtonClickHandler()
	{
		base.YesButtonClickHandler();
		int cost = currentSkinData.cost;
		// Clicking for a skin that is already unlocked does nothing, and the pop-up stays open.
		if (!currentSpecialCreatureSlot.UnlockedSkins.Contains(currentSkinData.name))
		{
			// The displayed balance decides the not-enough pop-up and the real balance guards the
			// deduction. If only the real check fails, nothing happens.
			if (PlayerSystem.Instance.DisplayedGems >= cost)
			{
				if (PlayerSystem.Instance.Gems >= cost)
				{
					PlayerSystem.Instance.AddGems(-cost);
					PlayerSystem.Instance.AddDisplayedGems(-cost);
					AnalyticsManager.SendResourceEvent(AnalyticsManager.ResourceFlowType.Sink, "Pearl", cost, "BuySkin", currentSkinData.name);
					SpecialCreatureSystem.Instance.UnlockSpecialSkins(currentSkinData.name);
					// The effect keeps its scene x/y but takes this pop-up's z, so it plays at the
					// pop-up's depth.
					Vector3 position = MonoSingleton<EffectsManager>.Instance.GetSceneEffect(EffectsManager.Effects.BuyEvmevanCrab).transform.position;
					position.z = base.transform.position.z;
					MonoSingleton<EffectsManager>.Instance.PlayEffect(EffectsManager.Effects.BuyEvmevanCrab, position);
					(MonoSingleton<PopUpManager>.Instance.GetPopUp(PopUpManager.PopUpType.SPECIAL_CREATURE_DETAILS) as SpecialCreatureDetailsPopUp).UpdateSkinSelectionButtons();
					HidePopUp();
				}
			}
			else
			{
				MonoSingleton<UIManager>.Instance.ShowNotEnoughGemPopUp(cost);
			}
		}
	}

	public override void ShowPopUp(bool isSilent = false)
	{
		base.ShowPopUp(isSilent);
		if (currentGemsText != null)
		{
			PlayerSystem.Instance.OnDisplayedGemsUpdated += UpdateCurrentGems;
		}
	}

	public override void HidePopUp(bool isSilent = false)
	{
		base.HidePopUp(isSilent);
		if (currentGemsText != null)
		{
			PlayerSystem.Instance.OnDisplayedGemsUpdated -= UpdateCurrentGems;
		}
	}

	private void UpdateCurrentGems()
	{
		if (currentGemsText != null)
		{
			currentGemsText.SetText(PlayerSystem.Instance.DisplayedGems.ToString());
		}
	}
}
