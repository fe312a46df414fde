using UnityEngine;

public class ToggleIconSprite : MonoBehaviour
{
	public ToggleSprite toggleSprite;

	public tk2dSprite iconSprite;

	public Color disabledTint = Color.magenta;

	protected bool isEnabled = true;

	public virtual bool IsEnabled
	{
		get
		{
			return isEnabled;
		}
		set
		{
			// Only a change recolours the icon. Since the starting value is true, the authored
			// colour stays until the first switch to false.
			if (isEnabled != value)
			{
				isEnabled = value;
				UpdateUI();
			}
		}
	}

	private void UpdateUI()
	{
		if (!isEnabled)
		{
			iconSprite.color = disabledTint;
		}
		else
		{
			iconSprite.color = Color.white;
		}
	}
}
