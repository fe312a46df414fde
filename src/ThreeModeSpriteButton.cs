using UnityEngine;

public class ThreeModeSpriteButton : SpriteButton
{
	public ThreeModeSprite buttonThreeModeSprite;

	protected ThreeModeSprite.Mode buttonMode;

	public virtual ThreeModeSprite.Mode ButtonMode
	{
		get
		{
			return buttonMode;
		}
		set
		{
			if (buttonMode == value)
			{
				return;
			}
			// This calls SpriteButton's IsEnabled setter, not this class's override. That keeps
			// AlternateEnabled from being reset to Enabled.
			ChangeButtonMode(value);
			switch (value)
			{
			case ThreeModeSprite.Mode.Enabled:
			case ThreeModeSprite.Mode.AlternateEnabled:
				base.IsEnabled = true;
				break;
			case ThreeModeSprite.Mode.Disabled:
				base.IsEnabled = false;
				break;
			}
		}
	}

	public override bool IsEnabled
	{
		get
		{
			return base.IsEnabled;
		}
		set
		{
			// Setting IsEnabled directly always maps to Enabled or Disabled, so any
			// AlternateEnabled look is replaced.
			base.IsEnabled = value;
			if (value)
			{
				ChangeButtonMode(ThreeModeSprite.Mode.Enabled);
			}
			else
			{
				ChangeButtonMode(ThreeModeSprite.Mode.Disabled);
			}
		}
	}

	protected virtual void ChangeButtonMode(ThreeModeSprite.Mode mode)
	{
		if (buttonMode != mode)
		{
			buttonMode = mode;
			buttonThreeModeSprite.SpriteMode = mode;
		}
	}
}
