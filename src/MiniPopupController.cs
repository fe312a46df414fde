using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows at most one mini-popup at a time, kept inside the bounds. Tapping the same button twice in
/// a row closes it.
/// </summary>
public class MiniPopupController : MonoBehaviour
{
    [Tooltip("The overlay item to closepopup")]
    public tk2dUIItem     blackOverlayUiItem;

    [Header("Boundary")]
    [Tooltip("Set the boundaries for mini popup to appear in")]
    public Transform      topLeftBoundTrans;
    [Tooltip("Set the boundaries for mini popup to appear in")]
    public Transform      bottomRightBoundTrans;

    [Space(5)]
    public Transform popupContainer;
    [Space(5)]
    public bool overrideWithCameraAnchors = true;
    public List<MiniPopup> activePopupList;
    public MiniPopupConfig config;

    public Action OnAnyMinipopupButtonClick; // normal minipopup will not capture the action, which mean minipopup interfere the menu action
    public Action OnMiniPopupTriggered; // this action will capture any minipopup change regardless of its.type

    Dictionary<int, MiniPopupButton> popupDict = new Dictionary<int, MiniPopupButton>();
    float                   minX, maxX, minY, maxY;
    bool                    isInit;
    int?                    lastClickObjectId;
    bool                    hasCustomConfig;
    ObjectPool              _miniPopupPool;

    // properties
    public bool IsMiniPopupAllowed { get; set; }
    /// <summary>
    /// The pool is looked up on first use, not in Awake.
    /// </summary>
    ObjectPool MiniPopupPool {
        get
        {
            if (_miniPopupPool == null)
            {
                _miniPopupPool = MonoSingleton<ObjectPoolManager>.Instance.GetPool("AncientMiniPopup");
            }
            return _miniPopupPool;
        }
    }


    /// <summary>
    /// Init calls this when overrideWithCameraAnchors is set, so the left and right anchors replace
    /// the x bounds taken from the bound transforms. The y bounds still come from those transforms.
    /// </summary>
    void ReadjustBoundsBasedOnAnchor()
    {
        minX = MonoSingleton<UIManager>.Instance.leftCameraAnchor.transform.position.x;
        maxX = MonoSingleton<UIManager>.Instance.rightCameraAnchor.transform.position.x;
    }

    public virtual void Init()
    {
        if (!isInit)
        {
            // The top-left transform gives minX and maxY, and the bottom-right one gives maxX and
            // minY.
            Vector3 topLeft = topLeftBoundTrans.position;
            Vector3 bottomRight = bottomRightBoundTrans.position;

            minX = topLeft.x;
            maxX = bottomRight.x;
            minY = bottomRight.y;
            maxY = topLeft.y;

            if (blackOverlayUiItem != null)
            {
                blackOverlayUiItem.OnClick += OverlayClickHandler;
            }

            MiniPopupPool.poolContainer = popupContainer;

            if (overrideWithCameraAnchors) { ReadjustBoundsBasedOnAnchor(); }
            // Whether a config exists is checked only once. A config assigned after Init is
            // ignored.
            hasCustomConfig = config != null;
            isInit = true;
        }
    }

    protected virtual void OverlayClickHandler()
    {
        ClosePopups();
        lastClickObjectId = null;
    }

    public void CloseAllPopup()
    {
        ClosePopups();
        lastClickObjectId = null;
    }

    void ClosePopups()
    {
        if (activePopupList.Count > 0)
        {
            foreach (MiniPopup popup in activePopupList)
            {
                popup.IsEnabled = false;
            }
            activePopupList.Clear();
        }
    }

    void OnClickPopupButtonHandler(tk2dUIItem uIItem)
    {

        // This fires before the allowed and init checks, so listeners hear every click even when
        // no popup opens.
        if (OnAnyMinipopupButtonClick != null)
        {
            OnAnyMinipopupButtonClick();
        }

        if (!IsMiniPopupAllowed || !isInit) { return;  }

        MiniPopupButton pairButton = uIItem.GetComponent<MiniPopupButton>();
	    ShowMiniPopup(pairButton);
	}

    public void RegisterPopupButton(MiniPopupButton button)
    {
        if (!popupDict.ContainsKey(button.GetInstanceID()))
        {
            popupDict.Add(button.GetInstanceID(), button);
            button.OnClickUIItem += OnClickPopupButtonHandler;
        }
    }

    public void RemovePopupButton(MiniPopupButton button)
    {
        if (popupDict.ContainsKey(button.GetInstanceID()))
        {
            popupDict.Remove(button.GetInstanceID());
            button.OnClickUIItem -= OnClickPopupButtonHandler;
        }
    }

    public void ShowMiniPopup(MiniPopupButton button)
    {
        ClosePopups();
        // The popup was just closed above, so a second tap on the same button leaves it closed.
        // Clearing the id lets a third tap open it again.
        if (lastClickObjectId != null && button.gameObject.GetInstanceID() == (int)lastClickObjectId)
        {
            lastClickObjectId = null;
            return;
        }

        OpenPopupPos(button);

        // The id is recorded even when OpenPopupPos returned early because the button's popup is
        // disabled.
        lastClickObjectId = button.gameObject.GetInstanceID();
        if (OnMiniPopupTriggered != null)
        {
            OnMiniPopupTriggered();
        }
    }

    void OpenPopupPos(MiniPopupButton button)
    {
        if (!button.IsMyPopupEnabled)
        {
            return;
        }
        Vector3 pos = button.transform.position;

        MiniPopup popup = MiniPopupPool.RequestObject().GetComponent<MiniPopup>();
        popup.transform.SetParent(popupContainer);
        // The pool can hand back an instance that is already listed, so this avoids a duplicate
        // entry.
        if (!activePopupList.Contains(popup))
        {
            activePopupList.Add(popup);
        }

        Vector3 finalPos;
        // RelocatePopup lifts the popup from its target by the pointer distance and the button's
        // offset, so the bounds are checked where it lands and the lift is taken off again.
        Vector3 lift = Vector3.up * ((button.miniPopupType == MiniPopup.PopupTypes.INVERTED ? -popup.PointerDis : popup.PointerDis) + button.offsetY);
        // Packed as x = left edge, y = right edge, z = bottom edge, w = top edge.
        Vector4 borders = popup.GetPreCalculatedBorders(pos + lift);

        if (!CheckInBoundary(borders))
        {
            finalPos = ReadjustPopupPos(borders, pos + lift) - lift;
        }
        else
        {
            finalPos = button.transform.position;
        }

        popup.RelocatePopup(finalPos, button.transform.position,
                            button.offsetY, button.miniPopupType);
        popup.SetTitle(button.popupTitle);
        popup.SetDesc(button.popupDesc);

        // this will be applied if only got configed
        if (hasCustomConfig)
        {
            popup.SetColorBasedOnConfig(button.isBingoActive ? config.activeConfig : config.inactiveConfig);
        }

        popup.IsEnabled = true;

    }

    bool CheckInBoundary(Vector4 borders)
    {
        float minX = borders.x;
        float maxX = borders.y;
        float minY = borders.z;
        float maxY = borders.w;

        if (minX < this.minX) { return false; }
        if (maxX > this.maxX) { return false; }
        if (maxY > this.maxY) { return false; }
        if (minY < this.minY) { return false; }
        return true;
    }

    Vector3 ReadjustPopupPos(Vector4 borders, Vector3 pos)
    {
        float minX = borders.x;
        float maxX = borders.y;
        float minY = borders.z;
        float maxY = borders.w;

        float popupWidth = maxX - minX;
        float popupHeight = maxY - minY;

        Vector3 returnOffset = pos;
        // The popup is recentred so its edge sits on the bound. With minX -500 and width 200, x
        // becomes -400. A popup wider than the bounds gets only the left clamp.
        if (minX < this.minX)
        {
            returnOffset.x = this.minX + (popupWidth / 2);
        }
        else if (maxX > this.maxX)
        {
            returnOffset.x = this.maxX - (popupWidth / 2);
        }

        if (maxY > this.maxY)
        {
            returnOffset.y = this.maxY - (popupHeight / 2);
        }
        else if (minY < this.minY)
        {
            returnOffset.y = this.minY + (popupHeight / 2);
        }
        return returnOffset;
    }

    private void Awake()
    {
    }
}
