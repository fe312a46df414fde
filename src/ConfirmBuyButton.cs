using System;
using UnityEngine;
using DG.Tweening;

/// <summary>
/// Confirm buy button.
/// This ConfirmBuyButton only works with ConfirmBuyPopUp.
/// </summary>
public class ConfirmBuyButton : ThreeModeSpriteButton
{
	public ThreeModeSprite costBackgroundThreeModeSprite;
	public IconText costIconText;
	public tk2dTextMesh buttonText1;
	public tk2dTextMesh buttonText2;

	public event Action<ThreeModeSprite.Mode> OnButtonModeChanged;

	/// <summary>
	/// This is a two-step confirm. A click in Enabled only switches to AlternateEnabled and plays
	/// the click sound. A click in AlternateEnabled runs the base click handling, then returns to
	/// Enabled. Clicks in any other mode are ignored.
	/// </summary>
	protected override void UIItemClickHandler (tk2dUIItem uiItem)
	{
		if(buttonMode == ThreeModeSprite.Mode.Enabled)
		{
			ChangeButtonMode(ThreeModeSprite.Mode.AlternateEnabled);

			PlayClickAudio();
		}
		else if (buttonMode == ThreeModeSprite.Mode.AlternateEnabled)
		{
			base.UIItemClickHandler(uiItem);

			ChangeButtonMode(ThreeModeSprite.Mode.Enabled);
		}
	}

	/* overriden */
	protected override void ChangeButtonMode(ThreeModeSprite.Mode mode)
	{
		// Setting the mode the button already has does nothing. In that case it does not change
		// the sprites or raise OnButtonModeChanged.
		if(buttonMode == mode)
		{
			return;
		}

		base.ChangeButtonMode(mode);

		if(costBackgroundThreeModeSprite != null)
		{
			costBackgroundThreeModeSprite.SpriteMode = mode;
		}

		// Listeners are told only after the base mode and the cost background have both changed.
		if(OnButtonModeChanged != null)
			OnButtonModeChanged(mode);
	}
	
	/// <summary>
	/// A double goes through the game display formatting. An int is shown as plain digits, so 1500
	/// shows as "1500".
	/// </summary>
	public void UpdateCostText(double cost)
	{
		if(costIconText != null)
			costIconText.SetText(NumberUtils.ToGameDisplayString(cost));
	}

	public void UpdateCostText(int cost)
	{
		if(costIconText != null)
			costIconText.SetText(cost.ToString());
	}

	public void UpdateCostText(string cost)
	{
		if(costIconText != null)
			costIconText.SetText(cost);
	}

	public void UpdateButtonText1(string text)
	{
		if(buttonText1 != null)
		{
			buttonText1.SetText(text);
		}
	}

	public void UpdateButtonText2(string text)
	{
		if(buttonText2 != null)
		{
			buttonText2.SetText(text);
		}
	}

	public void HideButtonText1()
	{
		buttonText1.gameObject.SetActive(false);
	}

	public void ShowButtonText1()
	{
		buttonText1.gameObject.SetActive(true);
	}

	public void HideButtonText2()
	{
		buttonText2.gameObject.SetActive(false);
	}

	public void ShowButtonText2()
	{
		buttonText2.gameObject.SetActive(true);
	}
}
