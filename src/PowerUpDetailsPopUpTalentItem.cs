/*
 * Displays one talent row. The setters fill the icon, name and description, while SetActive and
 * SetSelected show the state chosen by UpdateSelectedTalentsDisplay.
 */
using UnityEngine;

public class PowerUpDetailsPopUpTalentItem : MonoBehaviour
{
    public tk2dBaseSprite iconSprite;
    public tk2dTextMesh nameText;
    public tk2dTextMesh descriptionText;
    public tk2dBaseSprite selectTalentOnSprite;
    public tk2dBaseSprite selectTalentOffSprite;
    public tk2dBaseSprite shadowOverlaySprite;

    public void UpdateIconSprite(tk2dSpriteData spriteData)
    {
        iconSprite.SetSprite(spriteData);
    }

    public void UpdateNameText(string name)
    {
        nameText.SetText(name);
    }

    public void UpdateDescriptionText(string description)
    {
        descriptionText.SetText(description);
    }

    /// <summary>
    /// An inactive row halves the text alpha, raises the shadow overlay to full and hides both
    /// selection sprites with zero alpha. SetSelected only toggles the on sprite's object, so the
    /// mark is seen only when the row is also active.
    /// </summary>
    public void SetActive(bool active)
    {
        if (active)
        {
            nameText.SetAlpha(1f);
            descriptionText.SetAlpha(1f);
            shadowOverlaySprite.SetAlpha(0f);
            selectTalentOnSprite.SetAlpha(1f);
            selectTalentOffSprite.SetAlpha(1f);
        }
        else
        {
            nameText.SetAlpha(0.5f);
            descriptionText.SetAlpha(0.5f);
            shadowOverlaySprite.SetAlpha(1f);
            selectTalentOnSprite.SetAlpha(0f);
            selectTalentOffSprite.SetAlpha(0f);
        }
    }

    public void SetSelected(bool selected)
    {
        selectTalentOnSprite.gameObject.SetActive(selected);
    }
}
