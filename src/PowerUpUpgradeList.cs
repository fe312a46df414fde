/*
 * Builds the scrollable power-up upgrade list with one row per entry in PowerUpManager's powerUps
 * array. Each row is cloned from a template, appended to the scroll area's layout container and
 * bound to its power-up. Init runs only once and sizes the scroll area from the container sizer.
 * PrestigeReset destroys every row and rebuilds the rows from the current array.
 */
using DG.Tweening;
using UnityEngine;

public class PowerUpUpgradeList : MonoBehaviour {
    public Camera uiCamera;

    public PowerUpUpgradeListItem listItemTemplate;

    public tk2dUIScrollableArea scrollableArea;

    public tk2dUILayoutContainerSizer layoutContainerSizer;

    bool isInit;

    public void Init() {
        if (isInit) {
            return;
        }
        InitListItems();
        // The content length is the sizer's inner height, and the visible length is the height of
        // the sizer's bounds. Init always leaves the list GameObject inactive, so showing it is up
        // to the caller.
        scrollableArea.ContentLength = layoutContainerSizer.GetInnerSize().y;
        gameObject.SetActive(true);
        gameObject.SetActive(false);
        scrollableArea.VisibleAreaLength = layoutContainerSizer.GetMaxBounds().y - layoutContainerSizer.GetMinBounds().y;
        isInit = true;
    }

    public void Refresh() {
        layoutContainerSizer.Refresh();
    }

    void InitListItems() {
        for (int i = 0; i < PowerUpManager.Instance.powerUps.Length; ++i) {
            var newListItem = Instantiate(listItemTemplate);
            // Inserting at the current ItemCount appends each row, which keeps the rows in array
            // order.
            scrollableArea.ContentLayoutContainer.AddLayoutAtIndex(newListItem.uiLayout, tk2dUILayoutItem.FixedSizeLayoutItem(), scrollableArea.ContentLayoutContainer.ItemCount);
            newListItem.transform.SetLocalPositionZ(0f);
            newListItem.parentList = this;
            newListItem.AssignPowerUp(PowerUpManager.Instance.powerUps[i]);
            newListItem.gameObject.SetActive(true);
        }
    }

    void ResetList() {
        // Always takes index 0 until the container is empty. The layout is removed before Destroy
        // so the container never keeps a destroyed layout.
        while (scrollableArea.ContentLayoutContainer.layoutItems.Count > 0) {
            var child = scrollableArea.ContentLayoutContainer.layoutItems[0].layout;
            scrollableArea.ContentLayoutContainer.RemoveLayout(child);
            Destroy(child.gameObject);
        }
    }

    public void PrestigeReset() {
        ResetList();
        InitListItems();
    }
}
