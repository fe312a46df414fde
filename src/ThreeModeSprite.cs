using UnityEngine;

[RequireComponent(typeof(tk2dBaseSprite))]
public class ThreeModeSprite : MonoBehaviour
{
	/// <summary>
	/// The enum order matters, because the default field value 0 is Enabled.
	/// </summary>
	public enum Mode : int
	{
		Enabled = 0,
		Disabled = 1,
		AlternateEnabled = 2,
	}

	public tk2dSpriteData enabledSprite;

	public tk2dSpriteData disabledSprite;

	public tk2dSpriteData alternateEnabledSprite;

	protected tk2dBaseSprite buttonGraphicSprite;

	protected Mode spriteMode;

	protected tk2dBaseSprite ButtonGraphicSprite
	{
		get
		{
			// RequireComponent guarantees the sprite exists. It is looked up once and then cached.
			if (buttonGraphicSprite == null)
			{
				buttonGraphicSprite = GetComponent<tk2dBaseSprite>();
			}
			return buttonGraphicSprite;
		}
	}

	public Mode SpriteMode
	{
		get
		{
			return spriteMode;
		}
		set
		{
			// Redraws only on change. Because the field starts as Enabled, setting Enabled first
			// leaves the sprite as authored until UpdateButtonGraphicSprite is called.
			if (spriteMode != value)
			{
				spriteMode = value;
				UpdateButtonGraphicSprite();
			}
		}
	}

	public virtual void UpdateButtonGraphicSprite()
	{
		switch (spriteMode)
		{
		case Mode.Enabled:
			ButtonGraphicSprite.SetSprite(enabledSprite);
			break;
		case Mode.Disabled:
			ButtonGraphicSprite.SetSprite(disabledSprite);
			break;
		case Mode.AlternateEnabled:
			ButtonGraphicSprite.SetSprite(alternateEnabledSprite);
			break;
		}
	}
}
