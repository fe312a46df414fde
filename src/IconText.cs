/*
 * Keeps an icon next to the left or right edge of a text mesh. The icon is moved after every
 * SetText, and again on Start and OnEnable, using the text renderer's bounds.
 */
using UnityEngine;

public class IconText : MonoBehaviour
{
    public enum IconPosition
    {
        Left,
        Right,
    }

    public Transform icon;
    public tk2dTextMesh textMesh;
    public MeshRenderer textMeshRenderer;
    public IconPosition iconPosition;
    public float spacing;

    void Start()
    {
        UpdateIconPosition();
    }

    void OnEnable()
    {
        UpdateIconPosition();
    }

    public void SetText(string text, bool setMaxChars = true, bool forceBuild = false)
    {
        textMesh.SetText(text, setMaxChars);
        // forceBuild rebuilds the mesh at once, so the bounds read below already match the new
        // text.
        if (forceBuild)
        {
            textMesh.ForceBuild();
            textMesh.DoNotUse__CommitInternal();
        }
        else
        {
            textMesh.Commit();
        }

        UpdateIconPosition();
    }

    public void UpdateIconPosition()
    {
        if (textMeshRenderer != null)
        {
            // The renderer bounds are in world space. The edge is converted into the icon parent's
            // space before the icon is moved.
            var textBounds = textMeshRenderer.bounds;

            // Zero-size bounds, such as empty or unbuilt text, leave the icon where it was.
            if (!textBounds.size.Equals(Vector3.zero))
            {
                switch (iconPosition)
                {
                    case IconPosition.Left:
                        // For example, a left edge at local x -50 with spacing 8 puts the icon at
                        // -58. Only the x position changes.
                        icon.SetLocalPositionX(icon.parent.InverseTransformPoint(textBounds.min).x - spacing);
                        break;
                    case IconPosition.Right:
                        icon.SetLocalPositionX(icon.parent.InverseTransformPoint(textBounds.max).x + spacing);
                        break;
                }
            }
        }
    }

    public void SetTextColor(Color _color)
    {
        this.textMesh.color = _color;
    }

    public void ShowIcon()
    {
        if (!icon.gameObject.activeSelf)
        {
            icon.gameObject.SetActive(true);
        }
    }

    public void HideIcon()
    {
        if (icon.gameObject.activeSelf)
        {
            icon.gameObject.SetActive(false);
        }
    }
}
