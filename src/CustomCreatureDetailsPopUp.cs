/*
 * Two-tab pop-up that switches between avatar and collection panels, with a lock overlay shown
 * while the player has no custom creature data. currentTab survives hides, so reopening returns to
 * the last tab. UpdateTab shows that tab's container and resets the other tab's button to its
 * shrunk, unselected state. The switch methods do the reverse for the chosen button and disable
 * it, so the open tab's button ignores clicks.
 */
using UnityEngine;

public class CustomCreatureDetailsPopUp : PopUp
{
    public enum TabTypes
    {
        AVATAR,
        COLLECTION,
    }

    public AvatarTabUI avatarTabUI;
    public GameObject avatarCointainer;
    public ShrinkableButton avatarButton;

    public CollectionTabUI collectionTabUI;
    public GameObject collectionCointainer;
    public ShrinkableButton collectionButton;

    public GameObject lockedOverlay;

    /// <summary>
    /// Starts at AVATAR, the enum's default value, so Init opens the avatar tab.
    /// </summary>
    private TabTypes currentTab;
    
    public override bool Init()
    {
        if (base.Init())
        {
            // Rechecked on every show as well, since the data may exist only after Init.
            if (MonoSingleton<CustomCreatureManager>.Instance.PlayerCustomCreatureData != null)
            {
                lockedOverlay.SetActiveWithCheck(false);
            }
            else
            {
                lockedOverlay.SetActiveWithCheck(true);
            }

            avatarButton.OnClick += SwitchToAvatar;
            collectionButton.OnClick += SwitchToCollection;

            avatarTabUI.Init();
            collectionTabUI.Init();

            avatarTabUI.HasTabOpen = true;
            UpdateTab();

            return true;
        }

        return false;
    }

    protected override void PrepareBeforeShowPopUp()
    {
        base.PrepareBeforeShowPopUp();
        if (MonoSingleton<CustomCreatureManager>.Instance.PlayerCustomCreatureData != null)
        {
            lockedOverlay.SetActiveWithCheck(false);
        }
        else
        {
            lockedOverlay.SetActiveWithCheck(true);
        }

        // Both tabs are prepared even though only one is visible.
        avatarTabUI.PrepareBeforeShowPopUp();
        collectionTabUI.PrepareBeforeShowPopUp();
        
        UpdateTab();

        // Marks the current tab open again after the refresh.
        if (currentTab == TabTypes.AVATAR)
        {
            avatarTabUI.HasTabOpen = true;
        }
        else if (currentTab == TabTypes.COLLECTION)
        {
            collectionTabUI.HasTabOpen = true;
        }
    }

    public override void HidePopUp(bool isSilent = false)
    {
        base.HidePopUp(isSilent);

        // Both tab UIs are hidden, whichever one is open.
        avatarTabUI.HidePopUp();
        collectionTabUI.HidePopUp();
    }

    public void SwitchToAvatar()
    {
        currentTab = TabTypes.AVATAR;

        avatarButton.GrowBack();
        avatarButton.SetLabelColor(avatarButton.selectedColor);
        avatarTabUI.HasTabOpen = true;

        avatarButton.enabled = false; ;
        UpdateTab();
    }

    public void SwitchToCollection()
    {
        currentTab = TabTypes.COLLECTION;

        collectionButton.GrowBack();
        collectionButton.SetLabelColor(collectionButton.selectedColor);
        collectionTabUI.HasTabOpen = true;

        collectionButton.enabled = false; ;
        UpdateTab();
    }

    private void UpdateTab()
    {
        switch (currentTab)
        {
            case TabTypes.AVATAR:
                ToggleAvatarUI(true);
                ToggleCollectionUI(false);

                collectionButton.enabled = true;
                collectionButton.Shrink();
                collectionButton.SetLabelColor(collectionButton.unselectedColor);

                break;

            case TabTypes.COLLECTION:
                ToggleAvatarUI(false);
                ToggleCollectionUI(true);


                avatarButton.enabled = true;
                avatarButton.Shrink();
                avatarButton.SetLabelColor(avatarButton.unselectedColor);

                break;
        }
    }

    private void ToggleAvatarUI(bool value)
    {
        avatarCointainer.SetActiveWithCheck(value);
    }

    private void ToggleCollectionUI(bool value)
    {
        collectionCointainer.SetActiveWithCheck(value);
    }
}
