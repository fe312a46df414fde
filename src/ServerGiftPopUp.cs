using UnityEngine;

/// <summary>
/// Shows a server gift of up to three item types. Only nonzero amounts are shown, laid out in a
/// centred row.
/// </summary>
public class ServerGiftPopUp : PopUp
{
	public tk2dTextMesh titleText;

	public UnityEngine.UI.Text messageText;

    public IconText gemText;

    public IconText crystalText;

    public IconText skillPointText;

	public SpriteButton claimButton;

    private int claimGemAmount;
    private int claimCrystalAmount;
    private int claimSkillPointAmount;

    private int itemTypeCount;

	/// <summary>
	/// Depends on SetGift running first, because the amounts and itemTypeCount come from it.
	/// </summary>
	protected override void PrepareBeforeShowPopUp()
	{
		base.PrepareBeforeShowPopUp ();

        int arrayCounter = 0;

        float additionalNameOffset = 20f;
        float spaceBetweenItems = 250f;

        if (claimGemAmount > 0)
        {
            gemText.SetText(claimGemAmount.ToString(), false, false);

            // x = index*250 - (count-1)*250/2 + 20. Two items land at -105 and 145; three land at
            // -230, 20 and 270. The row is centred on 20.
            gemText.transform.SetLocalPositionX(arrayCounter * spaceBetweenItems - (itemTypeCount - 1) * spaceBetweenItems / 2 + additionalNameOffset);
            arrayCounter++;

            gemText.gameObject.SetActiveWithCheck(true);
        }
        else
        {
            gemText.gameObject.SetActiveWithCheck(false);
        }

        if (claimCrystalAmount > 0)
        {
            crystalText.SetText(claimCrystalAmount.ToString(), false, false);

            crystalText.transform.SetLocalPositionX(arrayCounter * spaceBetweenItems - (itemTypeCount - 1) * spaceBetweenItems / 2 + additionalNameOffset);
            arrayCounter++;

            crystalText.gameObject.SetActiveWithCheck(true);
        }
        else
        {
            crystalText.gameObject.SetActiveWithCheck(false);
        }

        if (claimSkillPointAmount > 0)
        {
            skillPointText.SetText(claimSkillPointAmount.ToString(), false, false);

            skillPointText.transform.SetLocalPositionX(arrayCounter * spaceBetweenItems - (itemTypeCount - 1) * spaceBetweenItems / 2 + additionalNameOffset);
            arrayCounter++;

            skillPointText.gameObject.SetActiveWithCheck(true);
        }
        else
        {
            skillPointText.gameObject.SetActiveWithCheck(false);
        }
    }

    protected override void CloseButtonClickHandler()
    {
        base.CloseButtonClickHandler();

        // The gems were given with the gift; they fly to the gem count, which takes them in as
        // they arrive.
        if (claimGemAmount > 0)
        {
            MonoSingleton<UIManager>.Instance.ShowGemExplosionEffect(claimGemAmount, Mathf.FloorToInt(Mathf.Lerp(10, 50, claimGemAmount / 12000.0f)), null, -40);
        }
    }

    public void SetGift(int gemAmount, int crystalAmount, int skillPointAmount, string message)
    {
        claimGemAmount = gemAmount;
        claimCrystalAmount = crystalAmount;
        claimSkillPointAmount = skillPointAmount;

        // The message is set right away, but the amounts are only laid out when the pop-up is
        // shown.
        messageText.text = message;

        // Counts only positive amounts. Zero or negative amounts are hidden and take no slot.
        itemTypeCount = 0;

        if (claimGemAmount > 0)
        {
            itemTypeCount++;
        }

        if (claimCrystalAmount > 0)
        {
            itemTypeCount++;
        }

        if (claimSkillPointAmount > 0)
        {
            itemTypeCount++;
        }
    }
}
