using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Builds one row per achievement, in the manager's order, only once.
/// </summary>
public class AchievementList : MonoBehaviour
{
    public AchievementListItem listItemTemplate;
    public tk2dUIScrollableArea scrollableArea;
    public tk2dUILayoutContainerSizer layoutContainerSizer;

    public List<AchievementListItem> ItemList { get; set; }

    private bool isInit = false;

    void Start()
    {
        this.Init();
    }

    /// <summary>
    /// The isInit guard lets UpdateAllItemsProgress run before Start without building the rows
    /// twice.
    /// </summary>
    public void Init()
    {
        if (this.isInit)
        {
            return;
        }

        this.InitListItems();

        this.isInit = true;
    }

    void InitListItems()
    {
        this.ItemList = new List<AchievementListItem>();

        for (int i = 0; i < MonoSingleton<AchievementsManager>.Instance.AchievementList.Count; i++)
        {
            AchievementListItem newListItem = GameObject.Instantiate(this.listItemTemplate) as AchievementListItem;
            // Inserting at ItemCount appends the row, which keeps the rows in the same order as
            // the manager's list.
            this.scrollableArea.ContentLayoutContainer.AddLayoutAtIndex(newListItem.uiLayout, tk2dUILayoutItem.FixedSizeLayoutItem(), this.scrollableArea.ContentLayoutContainer.ItemCount);
            newListItem.transform.SetLocalPositionZ(0);
            newListItem.AssignAchievement(MonoSingleton<AchievementsManager>.Instance.AchievementList[i]);
            // The row is activated explicitly, so rows show even when the template is kept
            // inactive.
            newListItem.gameObject.SetActive(true);
            this.ItemList.Add(newListItem);
        }
    }

    public void UpdateAllItemsProgress()
    {
        this.Init();

        for (int i = 0; i < this.ItemList.Count; i++)
        {
            this.ItemList[i].UpdateProgress();
        }
    }

    public void Refresh()
    {
        this.layoutContainerSizer.Refresh();
    }
}
