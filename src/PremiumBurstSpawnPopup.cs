/*
 * Two-step purchase pop-up for a premium burst spawn at a fixed price of 100 gems. Each showing
 * resets to the Yes button; pressing Yes swaps it for the confirm button, or buys at once when no
 * confirm button is assigned. Confirming charges gems, logs the spend, closes the scarab pop-up
 * and any open menu, triggers the burst spawn and hides the pop-up. Spawn begin and end events
 * from EventBugManager disable and re-enable the buttons, and the gem counter follows
 * displayed-gem updates only while the pop-up is shown.
 */
using UnityEngine;

public class PremiumBurstSpawnPopup : OptionPopUp
{
    public tk2dTextMesh titleText;
    public tk2dTextMesh descriptionText;

    public tk2dBaseSprite iconSprite;
    public tk2dTextMesh costText;
    public tk2dTextMesh extraText;

    public IconText currentGemsText;

    public SpriteButton confirmButton;
    public tk2dTextMesh confirmButtonCostText;

    /// <summary>
    /// Mirrors the spawn events so that EnableButtons keeps Yes disabled while a spawn is running.
    /// </summary>
    bool isPremiumSpawning;

    int price = 100;

    public override bool Init()
    {
        if (base.Init())
        {
            if (confirmButton != null)
            {
                confirmButton.OnClick += ConfirmButtonClickHandler;
            }

            // These subscriptions run once through the Init guard, so spawn events reach the
            // pop-up even while it is hidden.
            MonoSingleton<EventBugManager>.Instance.OnPremiumSpawnBegin += OnSpawnBegin;
            MonoSingleton<EventBugManager>.Instance.OnPremiumSpawnEnded += OnSpawnEnd;

            return true;
        }

        return false;
    }

    void OnSpawnBegin()
    {
        isPremiumSpawning = true;
        yesButton.IsEnabled = false;
        if (confirmButton != null) confirmButton.IsEnabled = false;
    }

    void OnSpawnEnd()
    {
        isPremiumSpawning = false;
        yesButton.IsEnabled = true;
        if (confirmButton != null) confirmButton.IsEnabled = true;
    }

    void ConfirmButtonClickHandler()
    {
        // Does nothing while a premium spawn is already running.
        if (!MonoSingleton<EventBugManager>.Instance.IsPremiumSpawning)
        {
            // The displayed count decides between buying and the not-enough-gems pop-up; the
            // purchase also needs the real count to cover the price.
            if (PlayerSystem.Instance.DisplayedGems >= price)
            {
                if (PlayerSystem.Instance.Gems >= price)
                {
                    // Both counts drop by the price; for example, 250 becomes 150.
                    PlayerSystem.Instance.AddGems(-price);
                    PlayerSystem.Instance.AddDisplayedGems(-price);
                    AnalyticsManager.SendResourceEvent(AnalyticsManager.ResourceFlowType.Sink, "Pearl", price, "Event", "BurstSpawn");
                    MonoSingleton<PopUpManager>.Instance.HidePopUp(PopUpManager.PopUpType.ANCIENT_SCARAB_POPUP);
                    if (MonoSingleton<UIManager>.Instance.CheckIsMenuOpen())
                    {
                        MonoSingleton<UIManager>.Instance.HideMenu();
                    }
                    MonoSingleton<EventBugManager>.Instance.BurstSpawnBug();
                    HidePopUp();
                }
            }
            else
            {
                MonoSingleton<UIManager>.Instance.ShowNotEnoughGemPopUp(price);
            }
        }
    }

    protected override void YesButtonClickHandler()
    {
        base.YesButtonClickHandler();

        if (confirmButton != null)
        {
            confirmButton.gameObject.SetActive(true);
            yesButton.gameObject.SetActive(false);
        }
        else
        {
            ConfirmButtonClickHandler();
        }
    }


    protected override void PrepareBeforeShowPopUp()
    {
        base.PrepareBeforeShowPopUp();

        titleText.SetText(Language.Get("ui_text_burstspawn_premium_title", "Game"));
        descriptionText.SetText(Language.Get("ui_text_burstspawn_premium_desc", "Game"));

        if (confirmButton != null)
        {
            confirmButton.gameObject.SetActive(false);
        }
        yesButton.gameObject.SetActive(true);

        costText.SetText(price.ToString());

        UpdateCurrentGems();
    }

    public override void ShowPopUp(bool isSilent = false)
    {
        base.ShowPopUp(isSilent);

        if (currentGemsText != null)
        {
            // Subscribed on show and removed in HidePopUp, so the counter updates only while the
            // pop-up is open.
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

    void UpdateCurrentGems()
    {
        if (currentGemsText != null)
        {
            currentGemsText.SetText(PlayerSystem.Instance.DisplayedGems.ToString());
        }
    }

    public override void BringToFront()
    {
        base.BringToFront();
    }

    public override void SendToBack()
    {
        base.SendToBack();
    }

    /// <summary>
    /// Runs after the delay set in ShowPopUp; Yes is re-enabled only when no premium spawn is
    /// running, while No is always re-enabled.
    /// </summary>
    public override void EnableButtons()
    {
        base.EnableButtons();

        if (!isPremiumSpawning)
        {
            yesButton.IsEnabled = true;
        }
        else
        {
            yesButton.IsEnabled = false;
        }
        noButton.IsEnabled = true;
    }

    public override void DisableButtons()
    {
        base.DisableButtons();

        yesButton.IsEnabled = false;
        noButton.IsEnabled = false;
    }
}
