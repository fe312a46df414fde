using UnityEngine;

public class CustomCreaturePartUI : MonoBehaviour
{
    public tk2dUIItem uiItem;
    public tk2dBaseSprite partSprite;
    public ToggleSprite frameToggleSprite;
    public tk2dBaseSprite raritySprite;

    public AlertIcon newAlertIcon;

    private CustomCreaturePartData assignedCustomCreaturePartData;
    public System.Action<CustomCreaturePartUI> OnClick;

    public CustomCreaturePartData AssignedCustomCreaturePartData
    {
        get { return this.assignedCustomCreaturePartData; }
    }

    private void Awake()
    {
        // Subscribed in Awake, so clicks are forwarded even before Start runs.
        this.uiItem.OnClick += UiItemClickHandler;
    }

    private void UiItemClickHandler()
    {
        if (this.OnClick != null)
        {
            this.OnClick(this);
        }
    }

    /// <summary>
    /// Null is accepted and shows the generic locked state.
    /// </summary>
    public void AssignPartData(CustomCreaturePartData partData)
    {
        this.assignedCustomCreaturePartData = partData;
        this.UpdatePartUI();
    }

    /// <summary>
    /// Three states. Unlocked shows the icon, rarity and new flag, and it is the only state that
    /// takes clicks. Locked shows the slot's locked sprite. No data shows the generic locked
    /// sprite.
    /// </summary>
    public void UpdatePartUI()
    {
        if (this.assignedCustomCreaturePartData != null)
        {
            if (this.assignedCustomCreaturePartData.IsUnlocked)
            {
                this.frameToggleSprite.IsEnabled = true;
                this.partSprite.SetSprite(this.assignedCustomCreaturePartData.PartSettings.uiIconSprite);
                this.raritySprite.SetSprite(SpriteSettingManager.Instance.GetCustomCreaturePartRaritySprite(assignedCustomCreaturePartData.PartSettings.rarity));
                this.raritySprite.gameObject.SetActiveWithCheck(true);
                this.newAlertIcon.SetActive(this.assignedCustomCreaturePartData.IsNew);
                this.uiItem.enabled = true;
            }
            else
            {
                this.frameToggleSprite.IsEnabled = false;
                this.partSprite.SetSprite(SpriteSettingManager.Instance.GetLockedCustomCreatureBodyPartSprite(assignedCustomCreaturePartData.PartSettings.slot));
                this.raritySprite.gameObject.SetActiveWithCheck(false);
                this.newAlertIcon.SetActive(false);
                this.uiItem.enabled = false;
            }
        }
        else
        {
            this.frameToggleSprite.IsEnabled = false;
            this.partSprite.SetSprite(SpriteSettingManager.Instance.lockedCustomCreatureBodyPartSprite);
            this.raritySprite.gameObject.SetActiveWithCheck(false);
            this.newAlertIcon.SetActive(false);
            this.uiItem.enabled = false;
        }
    }
}
