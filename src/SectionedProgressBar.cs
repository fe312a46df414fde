/*
 * Progress bar split into sections, each drawn by its own sliced sprite. sections holds end points
 * in 0..1 that must rise, with the last equal to 1. Sprite i spans from the previous end point to
 * sections[i], and Value fills the sprites left to right in units of maxWidth.
 */
using UnityEngine;
using DG.Tweening;

public class SectionedProgressBar : MonoBehaviour {

    public tk2dSlicedSprite[] barSprites;
    [Range(0, 1)]
    public float[] sections;
    public Transform[] separators;

    public float maxWidth;

    private float percent;

    public float Value {
        get { return percent; }
        set {
            percent = Mathf.Clamp(value, 0, 1);
            UpdateSprites();
        }
    }

    /// <summary>
    /// Turns n dividers into n+1 section ends by appending 1, so {0.3, 0.7} becomes {0.3, 0.7, 1}.
    /// Unlike SetSections, it does not move separators or sprites, and it does not redraw.
    /// </summary>
    public void SetDividers(float[] dividers) {
        sections = new float[dividers.Length + 1];
        for (int i = 0; i < dividers.Length; ++i) {
            sections[i] = dividers[i];
        }
        sections[sections.Length - 1] = 1f;
    }

    public void SetSections(float[] sections) {
        this.sections = sections;
        for (int i = 0; i < separators.Length; ++i) {
            // A separator is placed at each section end except the last, and extra separators are
            // hidden.
            if (i < sections.Length - 1) {
                separators[i].SetLocalPositionX(sections[i] * maxWidth);
                separators[i].gameObject.SetActiveWithCheck(true);
            } else {
                separators[i].gameObject.SetActiveWithCheck(false);
            }
        }
        for (int i = 0; i < barSprites.Length; ++i) {
            if (sections.HasIndex(i)) {
                if (i == 0) {
                    barSprites[i].transform.SetLocalPositionX(0);
                }
                else {
                    // Sprite i starts at the previous end point times maxWidth. Sprites beyond the
                    // sections are given zero width.
                    barSprites[i].transform.SetLocalPositionX(sections[i - 1] * maxWidth);
                }
            }
            else {
                barSprites[i].SetDimensionX(0);
            }
        }

        // The bar is left full after the sections change.
        percent = 1;
        UpdateSprites();
    }

    private void UpdateSprites() {
        for (int i = 0; i < sections.Length; ++i) {
            if (barSprites.HasIndex(i)) {
                float endSection = sections[i];
                float beginSection = (i == 0) ? 0 : sections[i - 1];
                // With sections {0.3, 0.7, 1}, maxWidth 100 and a value of 0.5, the sprite widths
                // are 30, 20 and 0.
                if (percent >= endSection) {
                    barSprites[i].SetDimensionX((endSection - beginSection) * maxWidth);
                }
                else if (percent <= beginSection) {
                    barSprites[i].SetDimensionX(0);
                }
                else {
                    barSprites[i].SetDimensionX((percent - beginSection) * maxWidth);
                }
            }
        }
    }
}
