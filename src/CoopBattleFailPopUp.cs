/*
 * Defeat screen for co-op mode that offers a paid revive in two taps. Each showing resets the
 * revive and confirm buttons, then plays a delayed grow-in of the main frame. The first tap on
 * revive only swaps in the confirm button. The confirm tap spends 100 gems and triggers the
 * revive. Cancelling hides the screen and leaves co-op mode.
 */
using DG.Tweening;
using UnityEngine;

public class CoopBattleFailPopUp : PopUp
{
    public SpriteButton cancelButton;
    public BuyButton reviveButton;
    public BuyButton confirmButton;

    public Transform mainFrameTransform;

    public override bool Init()
    {
        if (base.Init())
        {
            this.cancelButton.OnClick += new System.Action(this.CancelButtonClickHandler);
            this.reviveButton.OnClick += new System.Action(this.ReviveButtonClickHandler);
            this.confirmButton.OnClick += new System.Action(this.ConfirmButtonClickHandler);

            return true;
        }
        return false;
    }

    /// <summary>
    /// Both the displayed and the actual gem counts must reach 100, and both are reduced, so the
    /// on-screen counter stays in step with the balance. With too few gems the screen stays open
    /// and the not-enough-gem pop-up asks for 100.
    /// </summary>
    private void ConfirmButtonClickHandler()
    {
        // Check if we have enough pearls first
        if (PlayerSystem.Instance.DisplayedGems >= 100 && PlayerSystem.Instance.Gems >= 100)
        {
            PlayerSystem.Instance.AddGems(-100);
            PlayerSystem.Instance.AddDisplayedGems(-100);
            MonoSingleton<CoopGameManager>.Instance.TriggerRevive();

            AnalyticsManager.SendResourceEvent(AnalyticsManager.ResourceFlowType.Sink, "Pearl", 100, "CoopMode", "CoopRevive");

            if (EventsManager.Instance.CheckIsEventActive("EASTER2018_COOP", true))
                AnalyticsManager.SendUniqueDesignEvent("EASTER2018_COOP_PAY", string.Format("Events:{0}:PayingUser", "EASTER2018_COOP"));
            else if (EventsManager.Instance.CheckIsEventActive("CNY2018_COOP2", true))
                AnalyticsManager.SendUniqueDesignEvent("CNY2018_COOP2_PAY", string.Format("Events:{0}:PayingUser", "CNY2018_COOP2"));

            HidePopUp();
        }
        else
        {
            UIManager.Instance.ShowNotEnoughGemPopUp(100);
        }
    }

    /// <summary>
    /// First step of the confirmation: swapping the buttons means a single tap never spends gems.
    /// </summary>
    private void ReviveButtonClickHandler()
    {
        this.reviveButton.gameObject.SetActiveWithCheck(false);
        this.confirmButton.gameObject.SetActiveWithCheck(true);
    }

    private void CancelButtonClickHandler()
    {
        this.HidePopUp();
        MonoSingleton<CoopGameManager>.Instance.LeaveCoopMode();
    }

    protected override void PrepareBeforeShowPopUp()
    {
        base.PrepareBeforeShowPopUp();
        // Display revive cost
        this.reviveButton.UpdateCostText(100);
        this.confirmButton.UpdateCostText(100);
        // Every showing starts at the revive step, even if the confirm button was left visible
        // last time.
        this.reviveButton.gameObject.SetActiveWithCheck(true);
        this.confirmButton.gameObject.SetActiveWithCheck(false);
    }

    public override void ShowPopUp(bool isSilent = false)
    {
        base.ShowPopUp(isSilent);
        // The frame starts almost invisible and grows to full size over half a second, after a one
        // second delay.
        this.mainFrameTransform.localScale = Vector3.one * 0.00001f;
        this.mainFrameTransform.gameObject.SetActiveWithCheck(true);
        this.mainFrameTransform.DOScale(Vector3.one, 0.5f).SetEase (Ease.InOutCubic).SetDelay (1);
    }
}
