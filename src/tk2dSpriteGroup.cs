/*
 * Treats an array of tk2d sprites as one unit by passing alpha, colour and alpha tweens on to
 * every member. The array must be assigned and its entries non-null, because each loop
 * dereferences them without checks.
 */
using System;
using UnityEngine;
using DG.Tweening;

[Serializable]
public class tk2dSpriteGroup
{
    public tk2dBaseSprite[] sprites;

    public void SetAlpha(float alpha)
    {
        for (int i = 0; i < this.sprites.Length; i++)
        {
            this.sprites[i].SetAlpha(alpha);
        }
    }

    public Tween DOToAlpha(float endValue, float duration)
    {
        Sequence tweem = DOTween.Sequence();
        for (int i = 0; i < this.sprites.Length; i++)
        {
            // Join starts every fade at the sequence's start, so all sprites fade together over
            // the same duration.
            tweem.Join(DOTweenUtils.DOToAlpha(sprites[i], endValue, duration));
        }

        // Using this group as the id lets callers find or kill the whole fade through the group
        // instance.
        tweem.SetId(this);

        return tweem;
    }

    public void SetColor(UnityEngine.Color color)
    {
        for (int i = 0; i < this.sprites.Length; i++)
        {
            this.sprites[i].color = color;
        }
    }
}
