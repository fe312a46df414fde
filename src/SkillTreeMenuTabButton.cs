using UnityEngine;

public class SkillTreeMenuTabButton : SpriteButton
{
	/// <summary>
	/// A disabled tab sits 8 units lower at -52 while its icon rises to -40. An enabled tab puts
	/// both at -44.
	/// </summary>
	private const float ENABLED_POSITION = -44f;

	private const float DISABLED_POSITION = -52f;

	private const float ENABLED_ICON_POSITION = -44f;

	private const float DISABLED_ICON_POSITION = -40f;

	public tk2dBaseSprite backgroundSprite;

	public tk2dBaseSprite iconSprite;

	public Color enabledTint = Color.white;

	public Color disabledTint = Color.white;

	public override bool IsEnabled
	{
		get
		{
			return base.IsEnabled;
		}
		set
		{
			base.IsEnabled = value;
			if (value)
			{
				backgroundSprite.color = enabledTint;
				iconSprite.color = enabledTint;
				base.transform.SetLocalPositionY(ENABLED_POSITION);
				iconSprite.transform.SetLocalPositionY(ENABLED_ICON_POSITION);
			}
			else
			{
				backgroundSprite.color = disabledTint;
				iconSprite.color = disabledTint;
				base.transform.SetLocalPositionY(DISABLED_POSITION);
				iconSprite.transform.SetLocalPositionY(DISABLED_ICON_POSITION);
			}
		}
	}
}
