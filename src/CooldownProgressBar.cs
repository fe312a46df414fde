using System;
using DG.Tweening;
using UnityEngine;

public class CooldownProgressBar : ClippedProgressBar
{
    public float topMarginClip = 0.03f;
    public float bottomMarginClip = 0.07f;

    private float actualClipHeightRatio;

    private void Awake()
    {
        // Only the band between the two margins is filled; with 0.03 and 0.07 that band is 0.9 of
        // the height. The bar starts full.
        this.actualClipHeightRatio = 1f - this.topMarginClip - this.bottomMarginClip;
        this.SetBarValueHeight(1f - this.topMarginClip);
    }

    public void UpdateProgressBar(float ratio)
    {
		ratio = (float) Math.Round(ratio, 2);

        float clipHeight = this.actualClipHeightRatio * ratio;

        // Example: ratio 0.5 gives 0.07 + 0.9 × 0.5 = 0.52.
        this.SetBarValueHeight(this.bottomMarginClip + clipHeight);
    }

    public Tween ResetCooldownTween(float ratio, float duration)
    {
		ratio = (float) Math.Round(ratio, 2);

        float clipHeight = this.actualClipHeightRatio * ratio;

        return DOTweenUtils.DOClipHeight(this.clippedSpriteBar, clipHeight + this.bottomMarginClip, duration);
    }
    
}
