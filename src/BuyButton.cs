using UnityEngine;
using DG.Tweening;

/// <summary>
/// Buy button.
/// </summary>
public class BuyButton : ToggleSpriteButton
{
	public ToggleSprite costBackgroundToggleSprite;
	public IconText costIconText;
	public tk2dTextMesh buttonText1;
	public tk2dTextMesh buttonText2;
	public tk2dTextMesh zeroCostText;

	#region properties
	/// <summary>
	/// Gets or sets a value indicating whether the BuyButton is enabled or not. This will change the state of a child ToggleSprite named "costBackgroundToggleSprite", if it exists.
	/// </summary>
	/// <value><c>true</c> if is enabled; otherwise, <c>false</c>.</value>
	public override bool IsEnabled
	{
		get
		{
			return base.IsEnabled;
		}
		// Keeps the optional cost background in the same enabled state as the button.
		set
		{
			base.IsEnabled = value;

			if (costBackgroundToggleSprite != null)
			{
				costBackgroundToggleSprite.IsEnabled = value;
			}
		}
	}
	#endregion

	#region methods
	/// <summary>
	/// Converts to BigNumber so int costs get the same zero check as large costs.
	/// </summary>
	public void UpdateCostText(int cost)
	{
		UpdateCostText((BigNumber)cost);
	}

	public void UpdateCostText(BigNumber cost)
	{
		// A cost of zero or less shows the zero-cost text in place of the cost icon, but only when
		// a zero-cost text is assigned. Without one, zero takes the normal path and is shown as a
		// number on the icon.
		if (cost <= BigNumber.ZERO && zeroCostText != null)
		{
			zeroCostText.gameObject.SetActiveWithCheck(true);
			costIconText.gameObject.SetActiveWithCheck(false);
		}
		else
		{
			if (zeroCostText != null)
			{
				zeroCostText.gameObject.SetActiveWithCheck(false);
			}

			costIconText.gameObject.SetActiveWithCheck(true);

			UpdateCostText(cost.ToGameDisplayString());
		}
	}

	/// <summary>
	/// Always shows the icon text and hides the zero-cost text, whatever the string holds. Nothing
	/// happens when no cost icon text is assigned.
	/// </summary>
	public void UpdateCostText(string costText)
	{
		if (costIconText != null)
		{
			if (zeroCostText != null)
			{
				zeroCostText.gameObject.SetActiveWithCheck(false);
			}

			costIconText.gameObject.SetActiveWithCheck(true);

			costIconText.SetText(costText);
		}
	}

	/// <summary>
	/// With no zero-cost text assigned, the string is shown on the cost icon instead, so the label
	/// still appears.
	/// </summary>
	public void UpdateZeroCostText(string cost)
	{
		if (zeroCostText != null)
		{
			zeroCostText.gameObject.SetActiveWithCheck(true);
			zeroCostText.SetText(cost);
			
			costIconText.gameObject.SetActiveWithCheck(false);
		}
		else
		{
			UpdateCostText(cost);
		}
	}

	public void UpdateButtonText1(string text)
	{
		if (buttonText1 != null)
		{
			buttonText1.SetText(text);
		}
	}

	public void UpdateButtonText2(string text)
	{
		if (buttonText2 != null)
		{
			buttonText2.SetText(text);
		}
	}

	public void HideButtonText1()
	{
		buttonText1.gameObject.SetActiveWithCheck(false);
	}

	public void ShowButtonText1()
	{
		buttonText1.gameObject.SetActiveWithCheck(true);
	}

	public void HideButtonText2()
	{
		buttonText2.gameObject.SetActiveWithCheck(false);
	}

	public void ShowButtonText2()
	{
		buttonText2.gameObject.SetActiveWithCheck(true);
	}

	public void SetCostTextColor(Color _color)
	{
		costIconText.SetTextColor(_color);
	}

	public void SetButtonText2Color(Color _color)
	{
		if(buttonText2 != null)
		{
			buttonText2.color = _color;

		}
	}

	public void setAllTextColor(Color _color)
	{
		if (null != buttonText1)
		{
			buttonText1.color = _color;
		}

		if(null != buttonText2)
		{
			buttonText2.color = _color;
		}
	}
	#endregion
}
