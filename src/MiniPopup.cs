/*
 * Small popup with a title, a description, a sliced background and a pointer arrow, placed above
 * or below a target. Awake measures the background and the arrow once and derives the pointer
 * distance and the arrow's resting height. RelocatePopup moves the popup to the target, shifts it
 * by that distance up (normal) or down (inverted), recomputes the border edges and then places and
 * flips the arrow. The border getters let callers test a position against the popup's bounds.
 */
using UnityEngine;

public class MiniPopup : MonoBehaviour
{
    public enum PopupTypes
    {
        NORMAL,
        INVERTED,
    }

    /// <summary>
    /// Background size captured in Init. Later changes to the background's dimensions are not
    /// picked up.
    /// </summary>
    public Vector2 Dimensions { get; private set; }
    public float Left { get; private set; }
    public float Right { get; private set; }
    /// <summary>
    /// Left and Right are world x edges, and Top and Bottom are world y edges, all computed by
    /// CalculateBorders as centre minus or plus half the size.
    /// </summary>
    public float Top { get; private set; }
    public float Bottom { get; private set; }
    public Vector3 InitialArrowLocalPos { get; private set; }
    /// <summary>
    /// Vertical world offset from the target to the popup's centre: half the background height plus
    /// the arrow height plus bgInvisibleOffset.
    /// </summary>
    public float PointerDis { get; private set; }

    public tk2dSlicedSprite background;
    public tk2dSprite arrow;

    public tk2dTextMesh popupTitle;
    public tk2dTextMesh popupDesc;
    public tk2dLocalizedFont descLocalizedFont;

    public float defaultOffsetY = 0;
    /// <summary>
    /// Added to both the pointer distance and the arrow's resting y, to account for transparent
    /// margin in the background.
    /// </summary>
    public float bgInvisibleOffset = 9f;

    public bool IsEnabled
    {
        get
        {
            return _isEnabled;
        }

        set
        {
            // Changes the object's active state as well as the flag, so a disabled popup no longer
            // runs Update-style callbacks.
            gameObject.SetActiveWithCheck(value);
            _isEnabled = value;
        }
    }

    bool _isEnabled;

    public void SetTitle (string text)
    {
        popupTitle.SetText(text, true);
    }

    public void SetDesc (string text)
    {
        popupDesc.SetText(text, true);
    }

    /// <summary>
    /// The arrow's x is set in world space to the given position. The y is mirrored only when the
    /// mode changes, using InitialArrowLocalPos.y for normal and its negative for inverted, so
    /// repeated calls in the same mode leave y untouched.
    /// </summary>
    public void SetArrowPos(Vector3 pos, PopupTypes popupType = PopupTypes.NORMAL)
    {
        switch (popupType)
        {
            case PopupTypes.NORMAL:
                arrow.transform.SetPositionX(pos.x);
                if(arrow.FlipY == true)
                {
                    arrow.FlipY = false;
                    arrow.transform.SetLocalPositionY(InitialArrowLocalPos.y);
                }
                break;
            case PopupTypes.INVERTED:
                arrow.transform.SetPositionX(pos.x);
                if (arrow.FlipY == false)
                {
                    arrow.FlipY = true;
                    arrow.transform.SetLocalPositionY(-InitialArrowLocalPos.y);
                }
                break;
            default:
                DebugEx.EditorLogWarningFormat("{0} is not implemented in {1}", popupType, "SetArrowPos of " + name);
                break;
        }
    }

    public void SetPosX(float x)
    {
        transform.SetPositionX(x);
    }

    public void SetPosY(float y)
    {
        transform.SetPositionY(y);
    }

    public void SePosXY(float x, float y)
    {
        transform.SetPositionXY(new Vector2(x, y));
    }

    public void SetColorBasedOnConfig(MiniPopupConfig.ColorConfig config)
    {
        popupTitle.color = config.titleColor;
        popupDesc.color = config.descColor;
        background.color = config.backgroundColor;
        arrow.color = config.backgroundColor;
    }

    public void RelocatePopup(Vector3 target, Vector3 arrowPos, float offset, PopupTypes popupType)
    {
        InternalRelocatePopup(target, arrowPos, offset, popupType);
    }

    /// <summary>
    /// Example: with a background height of 100, an arrow height of 20 and bgInvisibleOffset 9,
    /// PointerDis is 50 + 20 + 9 = 79. A normal popup with offset 0 lands 79 above the target, and
    /// an inverted one lands 79 below it. The offset is added in both modes, so a positive offset
    /// raises both.
    /// </summary>
    void InternalRelocatePopup(Vector3 target, Vector3 arrowPos, float offset = 0, PopupTypes popupType = PopupTypes.NORMAL)
    {
        transform.position = target;

        float popupItemPointerDis;

        if (popupType == PopupTypes.INVERTED)
        {
            popupItemPointerDis = -PointerDis + offset;
        }
        else
        {
            popupItemPointerDis = PointerDis + offset;
        }

        transform.SetPositionY(transform.position.y + popupItemPointerDis);
        // Local z of -0.15 keeps the popup in front of the items it points at.
        transform.SetLocalPositionZ(-0.15f);

        // Borders are recomputed after the move because they depend on the final world position.
        CalculateBorders();
        SetArrowPos(arrowPos, popupType);
    }

    void Init()
    {
        float width = background.dimensions.x;
        float height = background.dimensions.y;
        Dimensions = new Vector2(width, height);
        CalculateBorders();
        Vector3 pos = arrow.transform.localPosition;
        // Uses the arrow's current sprite bounds, so swapping the arrow sprite after Awake leaves
        // PointerDis stale.
        PointerDis = (height / 2) + arrow.CurrentSprite.GetBounds().size.y + bgInvisibleOffset;
        // With the numbers above, the arrow rests at -(100 / 2) - 20 / 2 + 9 = -51, overlapping
        // the bottom edge of the background.
        InitialArrowLocalPos = new Vector3(pos.x, -(height / 2f) - arrow.CurrentSprite.GetBounds().size.y/2 + bgInvisibleOffset, pos.z);
        arrow.transform.SetLocalPositionY(InitialArrowLocalPos.y);
    }

    /// <summary>
    /// Only the MiddleCenter anchor is handled. Any other anchor logs a warning and keeps the
    /// previous edge values.
    /// </summary>
    public void CalculateBorders()
    {
        Vector3 worldPos = transform.position;
        switch (background.anchor)
        {
            case tk2dBaseSprite.Anchor.MiddleCenter:
                Left = worldPos.x - Dimensions.x / 2;
                Right = worldPos.x + Dimensions.x / 2;
                Top = worldPos.y - Dimensions.y / 2;
                Bottom = worldPos.y + Dimensions.y / 2;
                break;
            default:
                DebugEx.EditorLogWarningFormat("{0} is not implemented in {1}", background.anchor, "CalculateBorders of " + name);
                break;
        }
    }

    /// <summary>
    /// Same edges as CalculateBorders, computed for a given position without moving the popup, and
    /// packed as x = left, y = right, z = y minus half the height, w = y plus half the height.
    /// Unhandled anchors return all zeros.
    /// </summary>
    public Vector4 GetPreCalculatedBorders(Vector3 pos)
    {
        Vector4 result = Vector4.zero;
        switch (background.anchor)
        {
            case tk2dBaseSprite.Anchor.MiddleCenter:
                result.x = pos.x - Dimensions.x / 2;
                result.y = pos.x + Dimensions.x / 2;
                result.z = pos.y - Dimensions.y / 2;
                result.w = pos.y + Dimensions.y / 2;
                break;
            default:
                DebugEx.EditorLogWarningFormat("{0} is not implemented in {1}", background.anchor, "CalculateBorders of " + name);
                break;
        }
        return result;
    }

    #region Monobehaviours

    void Awake()
    {
        Init();
    }

    #endregion
}
