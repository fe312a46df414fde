/*
 * One crystal slot with a toggle icon, an amount label and an alert icon.
 */
using UnityEngine;

public class CrystalsPopUpItem : MonoBehaviour
{
    public tk2dBaseSprite iconSprite;
    public ToggleSprite iconToggleSprite;
    public tk2dTextMesh amountText;
    public Color disabledSolidColor;
    public AlertIcon alertIcon;

    /// <summary>
    /// Parents this alert icon under the menu pop-up's crystal button alert icon; the MENU pop-up
    /// must already exist as a MenuPopUp.
    /// </summary>
    public void Init()
    {
        MenuPopUp menuPopUp = (MenuPopUp)MonoSingleton<PopUpManager>.Instance.GetPopUp(PopUpManager.PopUpType.MENU);
        menuPopUp.crystalButtonAlertIcon.AddChild(alertIcon);
    }
    public void SetActive(bool active)
    {
        iconToggleSprite.IsEnabled = active;
    }

    public void SetAmount(int amount)
    {
        amountText.SetText(amount.ToString(), true);
    }

    public void SetAlertIconActive(bool active)
    {
        alertIcon.SetActive(active);
    }
}
