using UnityEngine;

public static class Tk2dExtensions
{
    /// <summary>
    /// Sets the text value.
    /// </summary>
    /// <param name="textMesh">Text mesh.</param>
    /// <param name="text">Text.</param>
    /// <param name="setMaxChars">If set to <c>true</c> set max chars to text length automatically if maxChars is smaller than the length of text.</param>
    public static void SetText(this tk2dTextMesh textMesh, string text, bool setMaxChars = true)
    {
        // maxChars only grows to fit the text and never shrinks. text must not be null when
        // setMaxChars is true.
        if (setMaxChars && textMesh.maxChars < text.Length)
        {
            textMesh.maxChars = text.Length;
        }
        textMesh.text = text;
    }

    public static float GetBoundsWidth(this tk2dUILayout layout)
    {
        return layout.bMax.x - layout.bMin.x;
    }

    public static float GetBoundsHeight(this tk2dUILayout layout)
    {
        return layout.bMax.y - layout.bMin.y;
    }

    public static float GetBoundsTop(this tk2dUILayout layout)
    {
        return layout.GetMaxBounds().y;
    }

    public static float GetBoundsBottom(this tk2dUILayout layout)
    {
        return layout.GetMinBounds().y;
    }

    public static float GetBoundsLeft(this tk2dUILayout layout)
    {
        return layout.GetMinBounds().x;
    }

    public static float GetBoundsRight(this tk2dUILayout layout)
    {
        return layout.GetMaxBounds().x;
    }

    public static Vector3 GetBoundsCenter(this tk2dUILayout layout)
    {
        // Midpoint of both corners, z included.
        return (layout.GetMaxBounds() + layout.GetMinBounds()) / 2;
    }

    /// <summary>
    /// Moves only the top edge; the bottom stays put, so the height changes. The other edge setters
    /// work the same way.
    /// </summary>
    public static void SetBoundsTop(this tk2dUILayout layout, float top)
    {
        Vector3 max = layout.GetMaxBounds();
        max.y = top;
        layout.SetBounds(layout.GetMinBounds(), max);
    }

    public static void SetBoundsBottom(this tk2dUILayout layout, float bottom)
    {
        Vector3 min = layout.GetMinBounds();
        min.y = bottom;
        layout.SetBounds(min, layout.GetMaxBounds());
    }

    public static void SetBoundsLeft(this tk2dUILayout layout, float left)
    {
        Vector3 min = layout.GetMinBounds();
        min.x = left;
        layout.SetBounds(min, layout.GetMaxBounds());
    }

    public static void SetBoundsRight(this tk2dUILayout layout, float right)
    {
        Vector3 max = layout.GetMaxBounds();
        max.x = right;
        layout.SetBounds(layout.GetMinBounds(), max);
    }

    /// <summary>
    /// Keeps the top edge fixed and moves the bottom: top 5 with height 3 gives bottom 2.
    /// </summary>
    public static void SetBoundsHeight(this tk2dUILayout layout, float height)
    {
        Vector3 min = layout.GetMinBounds();
        Vector3 max = layout.GetMaxBounds();
        min.y = max.y - height;
        layout.SetBounds(min, max);
    }

    /// <summary>
    /// Keeps the left edge fixed and moves the right edge.
    /// </summary>
    public static void SetBoundsWidth(this tk2dUILayout layout, float width)
    {
        Vector3 min = layout.GetMinBounds();
        Vector3 max = layout.GetMaxBounds();
        max.x = min.x + width;
        layout.SetBounds(min, max);
    }

    /// <summary>
    /// A separate type from RendererExtensions.CameraFitMode; a value of one can't be passed where
    /// the other is expected.
    /// </summary>
    public enum CameraFitMode
    {
        None,
        StretchHorizontal,
        StretchVertical,
        StretchBoth
    }

    public static void FitToCamera(this tk2dUILayout layout, Camera camera, CameraFitMode fitMode = CameraFitMode.StretchBoth)
    {
        // Viewport (0,0) and (1,1) are the view's bottom-left and top-right corners. With z = 0
        // the points lie at the camera's own depth, so these extents are meaningful only for an
        // orthographic camera.
        Vector3 screenMin = camera.ViewportToWorldPoint(new Vector3(0, 0, 0));
        Vector3 screenMax = camera.ViewportToWorldPoint(new Vector3(1, 1, 0));

        switch (fitMode)
        {
            case CameraFitMode.StretchHorizontal:
                // Each stretch mode replaces only its own axis and keeps the layout's current
                // bounds on the other. The z of both corners is set to 0, and None changes
                // nothing.
                layout.SetBounds(new Vector3(screenMin.x, layout.GetMinBounds().y, 0),
                                 new Vector3(screenMax.x, layout.GetMaxBounds().y, 0));
                break;
            case CameraFitMode.StretchVertical:
                layout.SetBounds(new Vector3(layout.GetMinBounds().x, screenMin.y, 0),
                                 new Vector3(layout.GetMaxBounds().x, screenMax.y, 0));
                break;
            case CameraFitMode.StretchBoth:
                layout.SetBounds(new Vector3(screenMin.x, screenMin.y, 0),
                                 new Vector3(screenMax.x, screenMax.y, 0));
                break;
            default:
                break;
        }
    }

    public static void FitToCamera(this tk2dUILayout layout, tk2dCamera camera, CameraFitMode fitMode = CameraFitMode.StretchBoth)
    {
        // Uses the tk2dCamera's ScreenExtents rect in place of viewport corners. The modes act as
        // in the Camera overload.
        Rect screenRect = camera.ScreenExtents;
        
        switch (fitMode)
        {
            case CameraFitMode.StretchHorizontal:
                layout.SetBounds(new Vector3(screenRect.xMin, layout.GetMinBounds().y, 0),
                                 new Vector3(screenRect.xMax, layout.GetMaxBounds().y, 0));
                break;
            case CameraFitMode.StretchVertical:
                layout.SetBounds(new Vector3(layout.GetMinBounds().x, screenRect.yMin, 0),
                                 new Vector3(layout.GetMaxBounds().x, screenRect.yMax, 0));
                break;
            case CameraFitMode.StretchBoth:
                layout.SetBounds(new Vector3(screenRect.xMin, screenRect.yMin, 0),
                                 new Vector3(screenRect.xMax, screenRect.yMax, 0));
                break;
            default:
                break;
        }
    }

    // Pass scroll target and try to fit it into the view area
    public static void ScrollTo(this tk2dUIScrollableArea scrollableArea, Transform target)
    {
        // Only a tk2dUILayoutContainerSizer is handled; any other content container leaves the
        // scroll value unchanged.
        var layoutContainer = scrollableArea.ContentLayoutContainer as tk2dUILayoutContainerSizer;
        if (layoutContainer != null)
        {
            // Scroll range in content units. Example: content 1000 and visible 400 give max 600,
            // and a target 300 in gives Value 0.5.
            var max = scrollableArea.ContentLength - scrollableArea.VisibleAreaLength;
            var pos = layoutContainer.transform.InverseTransformPoint(target.position);
            float relativePos;
            if (layoutContainer.horizontal)
            {
                relativePos = pos.x;
            }
            else
            {
                // Negating y turns a position below the container origin into a positive scroll
                // distance.
                relativePos = -pos.y;
            }
            // InverseLerp clamps to 0..1, so a target outside the range pins to one end.
            scrollableArea.Value = Mathf.InverseLerp(0, max, relativePos);
        }
    }
    
    public static void SetDimensionX(this tk2dSlicedSprite slicedSprite, float x)
    {
        slicedSprite.dimensions = new Vector2(x, slicedSprite.dimensions.y);
    }

    public static void SetDimensionY(this tk2dSlicedSprite slicedSprite, float y)
    {
        slicedSprite.dimensions = new Vector2(slicedSprite.dimensions.x, y);
    }

    public static tk2dSpriteData GetCurrentSpriteData(this tk2dBaseSprite sprite)
    {
        return new tk2dSpriteData
        {
            Collection = sprite.Collection,
            Index = sprite.spriteId
        };
    }

    public static string ToTk2dTextColorCode(this Color color)
    {
        // Produces "^C" plus eight hex digits, RRGGBBAA. Opaque red gives "^CFF0000FF".
        return "^C" + color.ToRGBAHex();
    }

    public static void MoveLayout(this tk2dUILayoutContainer layoutContainer, int originalIndex, int newIndex)
    {
        // Refresh so the container lays items out in their new order. Index rules are those of
        // ListExtensions.Move.
        layoutContainer.layoutItems.Move(originalIndex, newIndex);
        layoutContainer.Refresh();
    }
    
    public static void MoveLayout(this tk2dUILayoutContainer layoutContainer, tk2dUILayout layout, int newIndex)
    {
        // Matches the first item whose layout is this one. If none matches, nothing moves.
        int originalIndex = -1;
        for (int i = 0; i < layoutContainer.layoutItems.Count; i++)
        {
            if (layoutContainer.layoutItems[i].layout == layout)
            {
                originalIndex = i;
                break;
            }
        }
        if (originalIndex >= 0)
        {
            MoveLayout(layoutContainer, originalIndex, newIndex);
        }
    }

    #region Language

    public static void SetLanguageText(this tk2dTextMesh textMesh, string key, string sheetTitle = "Game")
    {
        textMesh.SetText(Language.Get(key, sheetTitle));
    }

    public static void SetLanguageFormatText(this tk2dTextMesh textMesh, string key, string sheetTitle, params object[] args)
    {
        // The looked-up text is used as a format string. Its placeholders must fit args, or
        // string.Format throws FormatException.
        textMesh.SetText(string.Format(Language.Get(key, sheetTitle), args));
    }

    public static void SetLanguageFormatText(this tk2dTextMesh textMesh, string key, string sheetTitle, object arg0, Color color1, Color color2)
    {
        // arg0 fills {0}, and the two colour codes fill {1} and {2}.
        textMesh.SetText(string.Format(Language.Get(key, sheetTitle), arg0, color1.ToTk2dTextColorCode(), color2.ToTk2dTextColorCode()));
    }

    public static void SetLanguageFormatText(this tk2dTextMesh textMesh, bool setMaxChars, string key, string sheetTitle, params object[] args)
    {
        textMesh.SetText(string.Format(Language.Get(key, sheetTitle), args), setMaxChars);
    }

    public static void SetLanguageFormatText(this tk2dTextMesh textMesh, bool setMaxChars, string key, string sheetTitle, object arg0, Color color1, Color color2)
    {
        textMesh.SetText(string.Format(Language.Get(key, sheetTitle), arg0, color1.ToTk2dTextColorCode(), color2.ToTk2dTextColorCode()), setMaxChars);
    }

    #endregion

    public static string WrapWithTk2dColorCode(this object obj, Color startColor, Color endColor)
    {
        // Puts obj between the two codes: 5 with red and white gives "^CFF0000FF5^CFFFFFFFF".
        return string.Format("{1}{0}{2}", obj, startColor.ToTk2dTextColorCode(), endColor.ToTk2dTextColorCode());
    }

    public static string WrapWithTk2dColorCode(this object obj, Color startColor)
    {
        // The closing code defaults to opaque white.
        return obj.WrapWithTk2dColorCode(startColor, Color.white);
    }

    public static void SetAlpha(this tk2dTextMesh textMesh, float alpha)
    {
        // Color is a struct, so it is changed on a copy and written back. Only the write-back
        // applies the change.
        Color color = textMesh.color;
        color.a = alpha;
        textMesh.color = color;
    }

    public static void SetAlpha(this tk2dBaseSprite sprite, float alpha)
    {
        Color color = sprite.color;
        color.a = alpha;
        sprite.color = color;
    }
}
