/*
 * AssignArtifact moves the thumbnail's OnUpdated subscription from any previous artifact to the
 * new one, so later level changes redraw it through UpdateDisplay; OnDestroy drops the last
 * subscription. The background and frame sprites are picked by the family of the artifact's set.
 */
using UnityEngine;

/// <summary>
/// Thumbnail of one artifact inside an artifact-set row. An owned artifact shows its icon and
/// level; an unowned one shows a half-transparent icon and no level. A tap opens its details.
/// </summary>
public class ArtifactItem : MonoBehaviour
{
	public tk2dUILayout uiLayout;

	public tk2dUIItem uiItem;

	public tk2dSprite thumbnailIcon;

	public tk2dSprite backgroundSprite;

	public tk2dSprite frameSprite;

	public tk2dTextMesh levelText;

	private Artifact assignedArtifact;

	public Artifact AssignedArtifact
	{
		get
		{
			return assignedArtifact;
		}
	}

	private void Awake()
	{
		// Wired once in Awake, independently of which artifact is assigned later.
		uiItem.OnClick += UIItemClickHandler;
	}

	private void OnDestroy()
	{
		if (assignedArtifact != null)
		{
			assignedArtifact.OnUpdated -= UpdateDisplay;
		}
	}

	public void AssignArtifact(Artifact artifact)
	{
		// Unsubscribing the previous artifact first keeps a reused thumbnail from redrawing for
		// two artifacts.
		if (assignedArtifact != null)
		{
			assignedArtifact.OnUpdated -= UpdateDisplay;
		}
		assignedArtifact = artifact;
		assignedArtifact.OnUpdated += UpdateDisplay;
		thumbnailIcon.SetSprite(artifact.Icon);
		backgroundSprite.SetSprite(MonoSingleton<SpriteSettingManager>.Instance.GetArtifactItemBackgroundSprite(artifact.parentSet.data.family));
		frameSprite.SetSprite(MonoSingleton<SpriteSettingManager>.Instance.GetArtifactItemFrameSprite(artifact.parentSet.data.family));
		UpdateDisplay();
	}

	public void UpdateDisplay()
	{
		// Level 0 counts as not owned; any higher level counts as owned.
		bool isOwned = assignedArtifact.Level > 0;
		thumbnailIcon.SetAlpha(isOwned ? 1f : 0.5f);
		levelText.gameObject.SetActiveWithCheck(isOwned);
		if (isOwned)
		{
			levelText.SetText(string.Format(Language.Get("ui_textformat_level_colored"), (int)assignedArtifact.Level, MonoSingleton<ColorSettingManager>.Instance.uiStatHighlightColor.ToTk2dTextColorCode(), Color.white.ToTk2dTextColorCode()), true);
		}
	}

	private void UIItemClickHandler()
	{
		// Taps on an unowned artifact do nothing.
		if (assignedArtifact.Level > 0)
		{
			MonoSingleton<UIManager>.Instance.DisplayArtifact(assignedArtifact);
		}
	}
}
