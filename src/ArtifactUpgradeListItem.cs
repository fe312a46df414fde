using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One row of the artifact list. It shows a set's artifacts, its completion indicator and its set
/// bonus.
/// </summary>
public class ArtifactUpgradeListItem : MonoBehaviour
{
	public tk2dUILayout uiLayout;

	public ArtifactUpgradeList parentList;

	public tk2dBaseSprite backgroundSprite;

	public tk2dBaseSprite backgroundRightSprite;

	public tk2dBaseSprite setIndicatorOffSprite;

	public tk2dBaseSprite setIndicatorOnSprite;

	public tk2dBaseSprite bonusStatOverlayShadow;

	public tk2dTextMesh nameText;

	public tk2dTextMesh bonusStatText;

	public ArtifactItem artifactItemPrefab;

	public Transform artifactItemContainer;

	public tk2dUILayoutContainerSizer artifactItemLayoutContainer;

	private ArtifactSet assignedArtifactSet;

	private ArtifactItem[] artifactItems;

	private Dictionary<ArtifactItem, tk2dUILayoutItem> artifactLayoutItem = new Dictionary<ArtifactItem, tk2dUILayoutItem>();

	public ArtifactItem[] ArtifactItems
	{
		get
		{
			return artifactItems;
		}
	}

	public ArtifactSet AssignedArtifactSet
	{
		get
		{
			return assignedArtifactSet;
		}
	}

	/// <summary>
	/// Must be called before the row is destroyed, because OnDestroy unsubscribes from the assigned
	/// set. Items are first built in the set's array order and then reordered.
	/// </summary>
	public void AssignArtifactSet(ArtifactSet artifactSet)
	{
		assignedArtifactSet = artifactSet;
		artifactItemContainer.ClearChildren();
		artifactItems = new ArtifactItem[artifactSet.artifacts.Length];
		for (int i = 0; i < artifactItems.Length; i++)
		{
			ArtifactItem artifactItem = Object.Instantiate(artifactItemPrefab);
			tk2dUILayoutItem value = tk2dUILayoutItem.FixedSizeLayoutItem();
			artifactItemLayoutContainer.AddLayout(artifactItem.uiLayout, value);
			artifactLayoutItem.Add(artifactItem, value);
			artifactItem.transform.SetLocalPositionZ(0f);
			artifactItem.AssignArtifact(artifactSet.artifacts[i]);
			artifactItem.gameObject.SetActive(true);
			artifactItems[i] = artifactItem;
		}
		// Display and stat info come before reordering, because both resize the row and refresh
		// the parent list.
		UpdateDisplayInfo();
		UpdateStatInfo();
		UpdateArtifactOrder();
		artifactSet.OnUpdated += ArtifactUpdatedHandler;
		artifactSet.OnOrderUpdated += ArtifactSetOrderUpdatedHandler;
	}

	private void OnDestroy()
	{
		assignedArtifactSet.OnUpdated -= ArtifactUpdatedHandler;
		assignedArtifactSet.OnOrderUpdated -= ArtifactSetOrderUpdatedHandler;
	}

	private void ArtifactUpdatedHandler()
	{
		UpdateStatInfo();
	}

	private void ArtifactSetOrderUpdatedHandler()
	{
		UpdateArtifactOrder();
	}

	public void UpdateDisplayInfo()
	{
		if (assignedArtifactSet != null)
		{
			UpdateNameText(assignedArtifactSet.Name);
			backgroundSprite.SetSprite(MonoSingleton<SpriteSettingManager>.Instance.GetArtifactSetBackgroundSprite(assignedArtifactSet.data.family));
			backgroundRightSprite.SetSprite(MonoSingleton<SpriteSettingManager>.Instance.GetArtifactSetRightBackgroundSprite(assignedArtifactSet.data.family));
			setIndicatorOffSprite.SetSprite(MonoSingleton<SpriteSettingManager>.Instance.GetArtifactSetIndicatorOffSprite(assignedArtifactSet.data.family));
		}
		ResizeLayout();
	}

	public void UpdateStatInfo()
	{
		for (int i = 0; i < artifactItems.Length; i++)
		{
			artifactItems[i].UpdateDisplay();
		}
		// A complete set shows the on-indicator and full-opacity bonus text. An incomplete set
		// shows the shadow overlay and bonus text at half alpha.
		if (assignedArtifactSet.IsSetComplete)
		{
			setIndicatorOnSprite.gameObject.SetActiveWithCheck(true);
			bonusStatOverlayShadow.gameObject.SetActiveWithCheck(false);
			bonusStatText.SetAlpha(1f);
		}
		else
		{
			setIndicatorOnSprite.gameObject.SetActiveWithCheck(false);
			bonusStatOverlayShadow.gameObject.SetActiveWithCheck(true);
			bonusStatText.SetAlpha(0.5f);
		}
		UpdateBonusStatText(assignedArtifactSet.SetStatBonus);
		ResizeLayout();
	}

	/// <summary>
	/// Moves the item of artifact orderedArtifactIndexList[i] to position i. For example, [2,0,1]
	/// shows artifact 2 first, then 0, then 1. Every value must be a valid index into
	/// artifactItems.
	/// </summary>
	public void UpdateArtifactOrder()
	{
		for (int i = 0; i < assignedArtifactSet.orderedArtifactIndexList.Count; i++)
		{
			tk2dUILayout layout = artifactItems[assignedArtifactSet.orderedArtifactIndexList[i]].uiLayout;
			// The layout is removed before it is re-added, so it never appears twice in the
			// container.
			artifactItemLayoutContainer.RemoveLayout(layout);
			artifactItemLayoutContainer.AddLayoutAtIndex(layout, tk2dUILayoutItem.FixedSizeLayoutItem(), i);
		}
	}

	public void UpdateNameText(string name)
	{
		nameText.SetText(name);
	}

	public void UpdateBonusStatText(Stat stat)
	{
		bonusStatText.SetText(stat.GetShortDescription(true));
	}

	/// <summary>
	/// The row's bottom is set to the item container's top minus its content height, so the row
	/// grows with the item count. The parent list then reflows.
	/// </summary>
	public void ResizeLayout()
	{
		artifactItemLayoutContainer.Refresh();
		uiLayout.SetBoundsBottom(artifactItemLayoutContainer.GetBoundsTop() - artifactItemLayoutContainer.GetInnerSize().y);
		parentList.Refresh();
	}
}
