/*
 * Offers one promotional gem set, chosen by productId, and opens a chest reward screen after
 * purchase. The shop item is looked up at Init, and the lookup is tried again on click or refresh
 * if it was not found. A successful purchase plays a sound, sends analytics for real-money items,
 * shows the newly acquired crystals, completes the promotion, saves and refreshes the display.
 * UpdateItem marks the offer available only while its promotion exists and is active.
 */
using UnityEngine;

public class GemSetPromoIAPItem : MonoBehaviour
{
    public string productId;

    public tk2dTextMesh nameText;
    public IAPSpriteButton buyButton;

    public GameObject availableObject;
    public GameObject unavailableObject;

    ShopItem assignedShopItem;

    public void Init()
    {
        InitShopItem();

        buyButton.OnClick += BuyButtonClickHandler;
    }

    void InitShopItem()
    {
        // The lookup also binds the buy button, so its price text follows this item.
        assignedShopItem = ShopManager.Instance.FindItem(productId);
        buyButton.AssignShopItem(assignedShopItem);
    }

    void BuyButtonClickHandler()
    {
        if (assignedShopItem == null)
        {
            InitShopItem();
            if (assignedShopItem == null)
            {
                return;
            }
        }

        ShopManager.Instance.RequestItemPurchase(assignedShopItem, CloudSaveManager.Instance.UserId, (receiptValidationData) =>
        {
            AudioManager.Instance.PlaySoundEffect(Audio.BUY_GEM);

            if (assignedShopItem.isIAP)
            {
                AnalyticsManager.SendBusinessEvent(assignedShopItem, receiptValidationData, "GemSetPromoPopUp", assignedShopItem.analyticsItemType);
            }

            // Open chest UI
            var chestAcquiredList = CrystalManager.Instance.GetNewAcquiredCrystals();
            CrystalManager.Instance.ResetNewAcquiredCrystals();
            UIManager.Instance.ShowReceiveTournamentRewardEffect(0, 0, chestAcquiredList, 0);

            var promotion = PromotionManager.Instance.GetPromotionByProductId(productId);
            if (promotion != null)
            {
                PromotionManager.Instance.CompletePromotion(promotion);
            }

            GameManager.Instance.SaveGame(true);

            // The display is refreshed after the promotion is completed, so availability reflects
            // the promotion's new state.
            UpdateItem();
        });
    }

    public void UpdateItem()
    {
        if (assignedShopItem == null)
        {
            InitShopItem();
            if (assignedShopItem == null)
            {
                nameText.SetText(string.Empty);
                availableObject.SetActiveWithCheck(false);
                unavailableObject.SetActiveWithCheck(true);
                return;
            }
        }
        nameText.SetText(assignedShopItem.Name);

        var promotion = PromotionManager.Instance.GetPromotionByProductId(productId);
        // If the promotion is missing or inactive, the item shows as unavailable even when the
        // shop item exists.
        if (promotion != null && PromotionManager.Instance.IsPromotionActive(promotion.id))
        {
            availableObject.SetActiveWithCheck(true);
            unavailableObject.SetActiveWithCheck(false);
        }
        else
        {
            availableObject.SetActiveWithCheck(false);
            unavailableObject.SetActiveWithCheck(true);
        }
    }
}
