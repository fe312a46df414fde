using UnityEngine;

[RequireComponent(typeof(tk2dBaseSprite))]
public class ToggleSprite : MonoBehaviour
{
	/// <summary>
	/// Can be assigned in the inspector. If left empty, it is fetched from this object on first
	/// use.
	/// </summary>
	[SerializeField]
	protected tk2dBaseSprite buttonGraphicSprite;

	public tk2dSpriteData enabledSprite;

	public tk2dSpriteData disabledSprite;

	public Color enabledTint = Color.white;

	public Color disabledTint = Color.white;

	/// <summary>
	/// Despite its name, this fires on every change, both enabling and disabling, after the sprite
	/// is updated.
	/// </summary>
	public System.Action OnButtonDisable;

	protected bool isEnabled = true;

	protected tk2dBaseSprite ButtonGraphicSprite
	{
		get
		{
			if (buttonGraphicSprite == null)
			{
				buttonGraphicSprite = GetComponent<tk2dBaseSprite>();
			}
			return buttonGraphicSprite;
		}
	}

	public virtual bool IsEnabled
	{
		get
		{
			return isEnabled;
		}
		set
		{
			if (isEnabled != value)
			{
				isEnabled = value;
				UpdateButtonGraphicSprite();
				if (this.OnButtonDisable != null)
				{
					this.OnButtonDisable();
				}
			}
		}
	}

	public virtual void UpdateButtonGraphicSprite()
	{
		if (isEnabled)
		{
			ButtonGraphicSprite.SetSprite(enabledSprite);
			ButtonGraphicSprite.color = enabledTint;
		}
		else
		{
			ButtonGraphicSprite.SetSprite(disabledSprite);
			ButtonGraphicSprite.color = disabledTint;
		}
	}

	protected virtual void Start()
	{
		// Applies the initial look, because the setter redraws only on a change.
		UpdateButtonGraphicSprite();
	}
}
