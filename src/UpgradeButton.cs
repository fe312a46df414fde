using UnityEngine;
using UnityEngine.Serialization;

public class UpgradeButton : ToggleSpriteButton
{
	public ToggleSprite costBackgroundSprite;

	public tk2dTextMesh goldText;

	/// <summary>
	/// Keeps references saved under the old field name when scenes and prefabs load.
	/// </summary>
	[FormerlySerializedAs("damageText")]
	public tk2dTextMesh buttonText2;

	public IconText goldIconText;

	public tk2dTextMesh upgradeText;

	public tk2dTextMesh unlockText;

	public int upgradeLevels;

	public override bool IsEnabled
	{
		get
		{
			return base.IsEnabled;
		}
		set
		{
			// The cost background follows the button's enabled state, in addition to the button
			// sprite handled by the base.
			base.IsEnabled = value;
			if (costBackgroundSprite != null)
			{
				costBackgroundSprite.IsEnabled = value;
			}
		}
	}

	public void UpdateGoldText(BigNumber gold)
	{
		if (goldIconText != null)
		{
			// The amount is written to the icon text. goldText is only shown or hidden.
			goldIconText.SetText(NumberUtils.ToGameDisplayString(gold), false, false);
		}
	}

	public void UpdateButtonText2(string text)
	{
		if (buttonText2 != null)
		{
			buttonText2.SetText(text, true);
		}
	}

	public void ShowUpgradeText()
	{
		// Upgrade and unlock labels are mutually exclusive.
		upgradeText.gameObject.SetActive(true);
		unlockText.gameObject.SetActive(false);
	}

	public void ShowUnlockText()
	{
		upgradeText.gameObject.SetActive(false);
		unlockText.gameObject.SetActive(true);
	}

	public void HideButtonText2()
	{
		// Unlike UpdateButtonText2, the show and hide methods require buttonText2 to be assigned.
		buttonText2.gameObject.SetActive(false);
	}

	public void ShowButtonText2()
	{
		buttonText2.gameObject.SetActive(true);
	}

	public void HideCostText()
	{
		goldText.gameObject.SetActive(false);
	}

	public void ShowCostText()
	{
		goldText.gameObject.SetActive(true);
	}
}
