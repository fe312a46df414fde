/*
 * Builds the scrollable shop list from ShopManager's items, with the same one-time Init and scroll
 * sizing as the power-up list. Each row is cloned from a template, inserted into the scroll area's
 * layout container and bound to its shop item.
 */
using DG.Tweening;
using UnityEngine;

public class ShopMenuList : MonoBehaviour {
    
    public ShopMenuListItem listItemTemplate;

    public tk2dUIScrollableArea scrollableArea;

    public tk2dUILayoutContainerSizer layoutContainerSizer;

    bool isInit;

    public void Init() {
        if (isInit) {
            return;
        }
        InitListItems();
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
        // Keeps the container's first two layout items and destroys everything after them,
        // clearing any rows from an earlier build.
        while (scrollableArea.ContentLayoutContainer.layoutItems.Count > 2) {
            var child = scrollableArea.ContentLayoutContainer.layoutItems[2].layout;
            scrollableArea.ContentLayoutContainer.RemoveLayout(child);
            Destroy(child.gameObject);
        }

        for (int i = 0; i < ShopManager.Instance.Items.Count; ++i) {
            var newListItem = Instantiate(listItemTemplate);
            // Inserting at i + 1 places the rows in order after the first kept entry. This pushes
            // the second kept entry to after the last shop item.
            scrollableArea.ContentLayoutContainer.AddLayoutAtIndex(newListItem.uiLayout, tk2dUILayoutItem.FixedSizeLayoutItem(), i + 1);
            newListItem.transform.SetLocalPositionZ(0f);
            newListItem.parentList = this;
            newListItem.AssignShopItem(ShopManager.Instance.Items[i]);
            newListItem.gameObject.SetActive(true);
        }
    }
}
