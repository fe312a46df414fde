using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One row per owned artifact set. Set rows sit from container position 2 onward, so the
/// container's first two layout entries come before them.
/// </summary>
public class ArtifactUpgradeList : MonoBehaviour
{
	public Camera uiCamera;

	public ArtifactUpgradeListItem listItemTemplate;

	public tk2dUIScrollableArea scrollableArea;

	public tk2dUILayoutContainerSizer layoutContainerSizer;

	public GameObject infoMessageObject;

	private bool isInit;

	private List<ArtifactUpgradeListItem> allListItems = new List<ArtifactUpgradeListItem>();

	public void Init()
	{
		if (isInit)
		{
			return;
		}
		InitListItems();
		scrollableArea.ContentLength = layoutContainerSizer.GetInnerSize().y;
		// Briefly activating runs Awake and OnEnable on components never activated before; the
		// list then starts hidden.
		base.gameObject.SetActive(true);
		base.gameObject.SetActive(false);
		MonoSingleton<ArtifactManager>.Instance.OnArtifactOwnedQuantityChanged += UpdateList;
		scrollableArea.VisibleAreaLength = layoutContainerSizer.GetMaxBounds().y - layoutContainerSizer.GetMinBounds().y;
		isInit = true;
	}

	public void Refresh()
	{
		layoutContainerSizer.Refresh();
	}

	private void InitListItems()
	{
		// More than two container entries means set rows were already added, so the list is not
		// filled a second time.
		if (scrollableArea.ContentLayoutContainer.ItemCount > 2)
		{
			return;
		}
		// Rows are appended in the manager's order, so row order matches
		// OrderedOwnedArtifactSetsList.
		for (int i = 0; i < MonoSingleton<ArtifactManager>.Instance.OrderedOwnedArtifactSetsList.Count; i++)
		{
			AddItemtoList(MonoSingleton<ArtifactManager>.Instance.OrderedOwnedArtifactSetsList[i]);
		}
		if (MonoSingleton<ArtifactManager>.Instance.OrderedOwnedArtifactSetsList.Count > 0)
		{
			infoMessageObject.SetActive(false);
		}
		else
		{
			infoMessageObject.SetActive(true);
		}
		Refresh();
	}

	/// <summary>
	/// First removes rows whose set is no longer owned, then inserts rows for newly owned sets at
	/// their position in the ordered list.
	/// </summary>
	public void UpdateList()
	{
		int i = 0;
		while (i < allListItems.Count)
		{
			if (!MonoSingleton<ArtifactManager>.Instance.OrderedOwnedArtifactSetsList.Contains(allListItems[i].AssignedArtifactSet))
			{
				RemoveItemFromList(allListItems[i]);
			}
			else
			{
				i++;
			}
		}
		for (int j = 0; j < MonoSingleton<ArtifactManager>.Instance.OrderedOwnedArtifactSetsList.Count; j++)
		{
			bool isListed = false;
			for (int k = 0; k < allListItems.Count; k++)
			{
				if (allListItems[k].AssignedArtifactSet == MonoSingleton<ArtifactManager>.Instance.OrderedOwnedArtifactSetsList[j])
				{
					isListed = true;
					break;
				}
			}
			if (!isListed)
			{
				// Passing j places the new row at container position j + 2, after the two leading
				// entries.
				AddItemtoList(MonoSingleton<ArtifactManager>.Instance.OrderedOwnedArtifactSetsList[j], j);
			}
		}
		if (MonoSingleton<ArtifactManager>.Instance.OrderedOwnedArtifactSetsList.Count > 0)
		{
			infoMessageObject.SetActive(false);
		}
		else
		{
			infoMessageObject.SetActive(true);
		}
		Refresh();
	}

	private void AddItemtoList(ArtifactSet artifactSet, int index = -1)
	{
		ArtifactUpgradeListItem artifactUpgradeListItem = UnityEngine.Object.Instantiate(listItemTemplate);
		// A negative index means append at the end.
		if (index >= 0)
		{
			scrollableArea.ContentLayoutContainer.AddLayoutAtIndex(artifactUpgradeListItem.uiLayout, tk2dUILayoutItem.FixedSizeLayoutItem(), index + 2);
		}
		else
		{
			scrollableArea.ContentLayoutContainer.AddLayout(artifactUpgradeListItem.uiLayout, tk2dUILayoutItem.FixedSizeLayoutItem());
		}
		allListItems.Add(artifactUpgradeListItem);
		artifactUpgradeListItem.transform.SetLocalPositionZ(0f);
		artifactUpgradeListItem.parentList = this;
		artifactUpgradeListItem.AssignArtifactSet(artifactSet);
		artifactUpgradeListItem.gameObject.SetActive(true);
	}

	private void RemoveItemFromList(ArtifactUpgradeListItem listItem)
	{
		// Destroy only takes effect at the end of the frame, so the row is hidden and taken out of
		// the layout first.
		listItem.gameObject.SetActive(false);
		scrollableArea.ContentLayoutContainer.RemoveLayout(listItem.uiLayout);
		allListItems.Remove(listItem);
		UnityEngine.Object.Destroy(listItem.gameObject);
	}

	/// <summary>
	/// Scrolls to the row holding the artifact's parent set and returns that artifact's item.
	/// Returns null if no row holds the set.
	/// </summary>
	public ArtifactItem ScrollToArtifact(Artifact artifact)
	{
		for (int i = 0; i < layoutContainerSizer.layoutItems.Count; i++)
		{
			if (layoutContainerSizer.layoutItems[i].gameObj.GetComponent<ArtifactUpgradeListItem>() != null && layoutContainerSizer.layoutItems[i].gameObj.GetComponent<ArtifactUpgradeListItem>().AssignedArtifactSet == artifact.parentSet)
			{
				scrollableArea.ScrollTo(layoutContainerSizer.layoutItems[i].gameObj.transform);
				ArtifactUpgradeListItem listItem = layoutContainerSizer.layoutItems[i].gameObj.GetComponent<ArtifactUpgradeListItem>();
				for (int j = 0; j < listItem.ArtifactItems.Length; j++)
				{
					if (listItem.ArtifactItems[j].AssignedArtifact == artifact)
					{
						return listItem.ArtifactItems[j];
					}
				}
			}
		}
		return null;
	}

    private void ResetList() {
        // Always removes entry 2, because each removal shifts the remaining entries down; the two leading entries stay.
        while (scrollableArea.ContentLayoutContainer.layoutItems.Count > 2) {
            tk2dUILayout item = scrollableArea.ContentLayoutContainer.layoutItems[2].layout;
            scrollableArea.ContentLayoutContainer.RemoveLayout(item);
            UnityEngine.Object.Destroy(item.gameObject);
        }
        allListItems.Clear();
    }

    public void PrestigeReset() {
        ResetList();
        InitListItems();
    }
}
