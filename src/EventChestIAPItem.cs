/*
 * Shows one pack of an event chest promotion and buys it. Every instance uses the same hard-coded
 * product id and promotion, so instances differ only by promoIndex and skillPointBonus. Init binds
 * the buy button to that shop item and shows the bonus. The purchase callback grants the skill
 * points, records them in the statistics, completes one step of the promotion, raises the
 * chest-purchased trigger, sends analytics for real-money items and saves. UpdateDisplayInfo
 * compares the promotion's status and completedCount with promoIndex to show the pack as locked,
 * buyable or already bought.
 */
using DG.Tweening;
using UnityEngine;

public class EventChestIAPItem : ChestIAPItem
{
    public ToggleSprite backgroundToggleSprite;
    public ToggleSprite thumbnailToggleSprite;
    public tk2dTextMesh buttonText;
    public GameObject skillPointObject;
    public IconText skillPointText;
    public ToggleSprite skillPointToggleSprite;
    public ToggleSprite arrowToggleSprite;
    public GameObject purchasedObject;
    public GameObject buyButtonObject;

    /// <summary>
    /// Zero-based step of the promotion that this pack stands for. The label shows promoIndex + 1,
    /// so promoIndex 1 reads as pack 2. It is buyable when completedCount is 1 and shown as bought
    /// once completedCount is 2 or more.
    /// </summary>
    public int promoIndex;
    public int skillPointBonus;

    public override void Init()
    {
        base.Init();
        
        currentShopItem = ShopManager.Instance.FindItem("com.evmevan.crabwar.eventchest");
        buyButton.AssignShopItem(currentShopItem);

        // For example, a bonus of 5 shows as "x 5".
        skillPointText.SetText(string.Format("x {0}", skillPointBonus));
    }

    protected override void BuyButtonClickHandler()
    {
        ShopManager.Instance.RequestItemPurchase(currentShopItem, CloudSaveManager.Instance.UserId, (receiptValidationData) =>
        {
            // The points are granted at once. Only the reward effect below waits 2 seconds, and it
            // is skipped entirely when the bonus is zero.
            SkillManager.Instance.AddSkillPoints(skillPointBonus);
            StatisticsManager.Instance.UpdateStatistic(StatisticsManager.AllTimeStatisticsType.AccumulatedSkillPointsCollected, skillPointBonus);
            if (skillPointBonus > 0)
            {
                DOVirtual.DelayedCall(2f, () =>
                {
                    UIManager.Instance.ShowReceiveTournamentRewardEffect(0, 0, null, skillPointBonus);
                });
            }

            // The promotion is looked up again here instead of being cached. UpdateDisplayInfo
            // reads this same promotion's status and completedCount to decide which pack can be
            // bought next.
            var promotion = PromotionManager.Instance.GetPromotionByProductId("com.evmevan.crabwar.eventchest");
            if (promotion != null)
            {
                PromotionManager.Instance.CompletePromotion(promotion);
            }

            TriggerChestPurchased();

            AudioManager.Instance.PlaySoundEffect(Audio.BUY_GEM);
            if (currentShopItem.isIAP)
            {
                AnalyticsManager.SendBusinessEvent(currentShopItem, receiptValidationData, "EventChestPopUp", currentShopItem.analyticsItemType);
            }

            // The save comes last, after the points, the statistic and the promotion step have all
            // been applied.
            GameManager.Instance.SaveGame(true);
        });
    }

    public override void UpdateDisplayInfo()
    {
        if (currentShopItem != null)
        {
            nameText.SetLanguageFormatText("ui_textformat_chest", "Game", 2);
            buttonText.SetLanguageFormatText("ui_textformat_pack", "Game", promoIndex + 1);

            var promoComplete = PromotionManager.Instance.GetPromotionByProductId("com.evmevan.crabwar.eventchest");
            // Once the whole promotion is Completed, every pack shows as bought, whatever its
            // promoIndex.
            if (promoComplete != null && promoComplete.status == PromotionManager.Promotion.Status.Completed)
            {
                backgroundToggleSprite.IsEnabled = true;
                thumbnailToggleSprite.IsEnabled = true;
                buyButton.IsEnabled = true;
                skillPointToggleSprite.IsEnabled = true;

                if (arrowToggleSprite != null)
                {
                    arrowToggleSprite.IsEnabled = true;
                }

                purchasedObject.SetActiveWithCheck(true);
                buyButtonObject.SetActiveWithCheck(false);
            }
            else if (promoComplete != null && promoComplete.status == PromotionManager.Promotion.Status.Active && promoComplete.completedCount >= promoIndex)
            {
                // Reached only while the promotion is incomplete and completedCount is at least
                // promoIndex, so this pack and all packs before it are unlocked.
                backgroundToggleSprite.IsEnabled = true;
                thumbnailToggleSprite.IsEnabled = true;
                buyButton.IsEnabled = true;
                skillPointToggleSprite.IsEnabled = true;

                if (arrowToggleSprite != null)
                {
                    arrowToggleSprite.IsEnabled = true;
                }

                // For example, with completedCount 2, the packs with promoIndex 0 and 1 show as
                // bought and the pack with promoIndex 2 shows its buy button.
                if (promoComplete.completedCount > promoIndex)
                {
                    purchasedObject.SetActiveWithCheck(true);
                    buyButtonObject.SetActiveWithCheck(false);
                }
                else
                {
                    purchasedObject.SetActiveWithCheck(false);
                    buyButtonObject.SetActiveWithCheck(true);
                }
            }
            else
            {
                // Covers a missing promotion or a pack later than the next step. The visuals and
                // the button are disabled, but the buy button object stays visible, greyed out.
                backgroundToggleSprite.IsEnabled = false;
                thumbnailToggleSprite.IsEnabled = false;
                buyButton.IsEnabled = false;
                skillPointToggleSprite.IsEnabled = false;

                if (arrowToggleSprite != null)
                {
                    arrowToggleSprite.IsEnabled = false;
                }

                purchasedObject.SetActiveWithCheck(false);
                buyButtonObject.SetActiveWithCheck(true);
            }
        }
    }
}
