using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lets the player pick one of several reward choices and claim it; the caller is notified with the
/// rewardIndex it passed in.
/// </summary>
public class DynamicRewardPopUp : PopUp
{
	public DynamicRewardPopUpItem[] rewardPopUpItems;

	public SpriteButton claimButton;

	public GameObject selectionHighlightObject;

	private SelectableRewardItemData rewardItemData;

	private Action<int> completedCallback;

	private int rewardIndex;
	private int currentSelectedIndex = -1;

	public override bool Init()
	{
		if (base.Init())
		{
			for (int i = 0; i < rewardPopUpItems.Length; i++)
			{
				// Item i reports index i when clicked, and that index selects rewardChoices[i].
				// The item order must therefore match the choice order.
				rewardPopUpItems[i].Setup(i);
				rewardPopUpItems[i].OnItemClick += RewardPopUpItemClick;
			}
			claimButton.OnClick += ClaimButtonClickHandler;
			return true;
		}
		return false;
	}

	/// <summary>
	/// Must be called before the pop-up is shown. rewardIndex is only handed back through
	/// completedCallback.
	/// </summary>
	public void Setup(SelectableRewardItemData rewardItemData, Action<int> completedCallback, int rewardIndex)
	{
		this.rewardItemData = rewardItemData;
		this.completedCallback = completedCallback;
		this.rewardIndex = rewardIndex;
	}

	protected override void PrepareBeforeShowPopUp()
	{
		base.PrepareBeforeShowPopUp();
		// The selection is cleared on every showing, which keeps the claim button disabled until
		// an item is picked.
		currentSelectedIndex = -1;
		UpdateSelectionHighlight();
	}

	private void ClaimButtonClickHandler()
	{
		// currentSelectedIndex is at least 0 here, because UpdateSelectionHighlight enables the
		// claim button only then.
		RewardData rewardData = MonoSingleton<RewardManager>.Instance.GiveReward(rewardItemData.rewardChoices[currentSelectedIndex]);
		if (rewardData != null)
		{
			switch (rewardData.type)
			{
			case RewardItemData.RewardType.Gem:
				MonoSingleton<UIManager>.Instance.ShowReceiveRewardGravityEffect(rewardData.amount, 50);
				break;
			case RewardItemData.RewardType.SkillPoint:
				MonoSingleton<UIManager>.Instance.ShowReceiveRewardGravityEffect(0, 0, null, rewardData.amount);
				break;
			case RewardItemData.RewardType.Chest:
				MonoSingleton<UIManager>.Instance.ShowReceiveRewardGravityEffect(0, 0, null, 0, 0, rewardData.amount);
				break;
			case RewardItemData.RewardType.Crystal:
			case RewardItemData.RewardType.AmethystCrystalSet:
			case RewardItemData.RewardType.EmeraldCrystalSet:
			case RewardItemData.RewardType.GarnetCrystalSet:
				// Newly acquired crystals are read for the effect and then reset, so they are not
				// shown again by a later reward.
				List<CrystalData> newAcquiredCrystals = MonoSingleton<CrystalManager>.Instance.GetNewAcquiredCrystals();
				MonoSingleton<CrystalManager>.Instance.ResetNewAcquiredCrystals();
				MonoSingleton<UIManager>.Instance.ShowReceiveRewardGravityEffect(0, 0, newAcquiredCrystals);
				break;
			}
		}
		if (completedCallback != null)
		{
			completedCallback(rewardIndex);
		}
		HidePopUp(true);
	}

	private void RewardPopUpItemClick(DynamicRewardPopUpItem popUpItem)
	{
		currentSelectedIndex = popUpItem.DynamicRewardIndex;
		UpdateSelectionHighlight();
	}

	private void UpdateSelectionHighlight()
	{
		if (currentSelectedIndex < 0)
		{
			selectionHighlightObject.SetActiveWithCheck(false);
			claimButton.IsEnabled = false;
		}
		else
		{
			selectionHighlightObject.SetActiveWithCheck(true);
			selectionHighlightObject.transform.SetPositionXY(rewardPopUpItems[currentSelectedIndex].transform.localPosition);
			claimButton.IsEnabled = true;
		}
	}
}
