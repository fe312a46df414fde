/*
 * Displays one reward row of an event mission: the reward icon and amount, the target amount, and
 * one of three display states. A click on the claim button is passed on as OnClaimButtonClicked
 * with the item itself. Listeners can then read RewardIndex to tell which row was clicked and pick
 * the state to set.
 */
using System;
using UnityEngine;

public class EventMissionItem : MonoBehaviour
{
    const string AMOUNT_FORMAT = "x{0}";

    [Header("Mission Reward")]
    public tk2dBaseSprite rewardSprite;
    public tk2dTextMesh rewardAmountText;
    public GameObject highlightObject;
    public GameObject rewardClaimedObject;

    [Header("Side Panel")]
    public SpriteButton claimButton;
    public GameObject claimButtonObject;
    public GameObject claimedPanel;
    public GameObject targetPanel;
    public tk2dTextMesh targetAmountText;

    /// <summary>
    /// Kept so that a listener receiving this item from OnClaimButtonClicked knows which reward it
    /// stands for.
    /// </summary>
    int rewardIndex;
    public int RewardIndex
    {
        get
        {
            return rewardIndex;
        }
    }

    public event Action<EventMissionItem> OnClaimButtonClicked;

    public void Init(RewardItemData rewardItemData, int targetAmount, int rewardIndex)
    {
        this.rewardIndex = rewardIndex;

        // Init reward display info
        rewardSprite.SetSprite(rewardItemData.iconSpriteData);
        // For example, an amount of 10 shows as "x10". The text is still set for Dynamic rewards,
        // but it is hidden below.
        rewardAmountText.SetText(string.Format(AMOUNT_FORMAT, rewardItemData.GetRewardAmount()), true);
        targetAmountText.SetText(targetAmount.ToString(), true);

        // Dynamic progression needs no amount text display
        if (rewardItemData.type == RewardItemData.RewardType.Dynamic)
        {
            ((Component)rewardAmountText).gameObject.SetActiveWithCheck(false);
        }
        else
        {
            ((Component)rewardAmountText).gameObject.SetActiveWithCheck(true);
        }

        // Each call to Init adds another subscription, so the handler runs once for every Init
        // made on this item.
        claimButton.OnClick += ClaimButtonClickHandler;
    }

    void ClaimButtonClickHandler()
    {
        if (OnClaimButtonClicked != null)
        {
            OnClaimButtonClicked(this);
        }
    }

    /// <summary>
    /// The three SetState methods switch the same five objects. The target panel shows only here,
    /// the claim button only in the Available state, and the claimed marks only in the Claimed
    /// state.
    /// </summary>
    public void SetStateNotAvailable()
    {
        highlightObject.SetActiveWithCheck(false);
        rewardClaimedObject.SetActiveWithCheck(false);
        claimButtonObject.SetActiveWithCheck(false);
        claimedPanel.SetActiveWithCheck(false);
        targetPanel.SetActiveWithCheck(true);
    }

    public void SetStateAvailable()
    {
        highlightObject.SetActiveWithCheck(true);
        rewardClaimedObject.SetActiveWithCheck(false);
        claimButtonObject.SetActiveWithCheck(true);
        claimedPanel.SetActiveWithCheck(false);
        targetPanel.SetActiveWithCheck(false);
    }

    public void SetStateClaimed()
    {
        highlightObject.SetActiveWithCheck(true);
        rewardClaimedObject.SetActiveWithCheck(true);
        claimButtonObject.SetActiveWithCheck(false);
        claimedPanel.SetActiveWithCheck(true);
        targetPanel.SetActiveWithCheck(false);
    }
}
