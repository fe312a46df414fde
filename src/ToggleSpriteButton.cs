using UnityEngine;
using UnityEngine.Serialization;

public class ToggleSpriteButton : SpriteButton
{
	[FormerlySerializedAs("buttonSprite")]
	public ToggleSprite buttonToggleSprite;

	public override bool IsEnabled
	{
		get
		{
			return base.IsEnabled;
		}
		set
		{
			base.IsEnabled = value;
			// The toggle sprite is optional. When it is set, it follows the value on every set,
			// even when the base value did not change.
			if (buttonToggleSprite != null)
			{
				buttonToggleSprite.IsEnabled = value;
			}
		}
	}
}
