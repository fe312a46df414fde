using UnityEngine;
using DG.Tweening;
using DG.Tweening.Core;

/// <summary>
/// Set of extension methods that add DOTween tweens to tk2d and Unity components.
/// </summary>
public static class DOTweenUtils
{
    /// <summary>
    /// Each tween uses its target as its id, so DOTween.Kill(target) stops every tween started on
    /// that object here.
    /// </summary>
    public static Tweener DOToAlpha( this tk2dTextMesh textMesh, float endValue, float duration )
    {
        // ToAlpha changes only the alpha channel and keeps the RGB values.
        return(DOTween.ToAlpha(
            () => textMesh.color,
            x =>
            {
                textMesh.color = x;
            },
            endValue,
            duration)).SetId(textMesh);
    }

    public static Tweener DOToScale( this tk2dTextMesh textMesh, Vector3 endValue, float duration )
    {
        return(DOTween.To(
            () => textMesh.scale, 
            x =>
            {
                textMesh.scale = x;
            },
            endValue, 
            duration)).SetId(textMesh);
    }

    public static Tweener DOToAlpha( this tk2dBaseSprite sprite, float endValue, float duration ) 
    {
        return (DOTween.ToAlpha(
            () => sprite.color,
            x =>
            {
                sprite.color = x;
            },
            endValue,
            duration)).SetId(sprite);
    }

    public static Tweener DOToColor( this tk2dBaseSprite sprite, Color endColor, float duration ) 
    {
        return (DOTween.To(
            () => sprite.color,
            x =>
            {
                sprite.color = x;
            },
            endColor,
            duration)).SetId(sprite);
    }

    public static Tweener DOToScale(this tk2dBaseSprite sprite, Vector3 endValue, float duration)
    {
        return (DOTween.To(
            () => sprite.scale, 
            x =>
            {
                sprite.scale = x;
            },
            endValue, 
            duration)).SetId(sprite);
    }

    public static Tweener DOText( this tk2dTextMesh textMesh, string endValue, float duration, bool clearText = true )
    {
        // maxChars is raised first so tk2d does not cut off the final text.
        if(textMesh.maxChars < endValue.Length)
        {
            textMesh.maxChars = endValue.Length;
        }

        // Clearing makes the tween reveal the text from empty instead of from the current text.
        if(clearText)
        {
            textMesh.text = string.Empty;
        }

        return (DOTween.To(
            () => textMesh.text,
            x =>
            {
                textMesh.text = x;
            },
            endValue,
            duration)).SetId(textMesh);
    }
  
    public static Tweener DODimensionsX( this tk2dSlicedSprite slicedSprite, float endValue, float duration ) 
    {
        return (DOTween.To(
            () => slicedSprite.dimensions.x,
            x =>
            {
                // Reads the current y on every step so that a DODimensionsY tween running at the
                // same time is not overwritten.
                slicedSprite.dimensions = new Vector2(x, slicedSprite.dimensions.y);
            },
            endValue,
            duration)).SetId(slicedSprite);
    }

    public static Tweener DODimensionsY( this tk2dSlicedSprite slicedSprite, float endValue, float duration ) 
    {
        return (DOTween.To(
            () => slicedSprite.dimensions.y,
            y =>
            {
                slicedSprite.dimensions = new Vector2(slicedSprite.dimensions.x, y);
            },
            endValue,
            duration)).SetId(slicedSprite);
    }

    public static Tweener DOBorderTop( this tk2dSlicedSprite slicedSprite, float endValue, float duration ) 
    {
        return (DOTween.To(
        () => slicedSprite.borderTop,
        x =>
        {
            // SetBorder takes left, bottom, right, top, so x goes in the last slot.
            slicedSprite.SetBorder(slicedSprite.borderLeft, slicedSprite.borderBottom, slicedSprite.borderRight, x);
        },
        endValue,
        duration)).SetId(slicedSprite);
    }

    public static Tweener DOBorderBottom( this tk2dSlicedSprite slicedSprite, float endValue, float duration ) 
    {
        return (DOTween.To(
        () => slicedSprite.borderBottom,
        x =>
        {
            // x goes in the bottom slot of the left, bottom, right, top order.
            slicedSprite.SetBorder(slicedSprite.borderLeft, x, slicedSprite.borderRight, slicedSprite.borderTop);
        },
        endValue,
        duration)).SetId(slicedSprite);
    }

    public static Tweener DOClipHeight( this tk2dClippedSprite clippedSprite, float endValue, float duration ) 
    {
        return (DOTween.To(
            () => clippedSprite.clipTopRight.y,
            y =>
            {
                // Only the top edge of the clip moves, and x keeps its current value.
                clippedSprite.clipTopRight = new Vector2(clippedSprite.clipTopRight.x, y);
            },
            endValue,
            duration)).SetId(clippedSprite);
    }

    public static Tweener DOClip( this tk2dClippedSprite clippedSprite, Vector2 endValue, float duration ) 
    {
        return (DOTween.To(
            () => clippedSprite.clipTopRight,
            x =>
            {
                clippedSprite.clipTopRight = x;
            },
            endValue,
            duration)).SetId(clippedSprite);
    }

    public static Tweener DOToAlpha( this SpriteRenderer renderer, float endValue, float duration ) 
    {
        return (DOTween.ToAlpha(
            () => renderer.color,
            x =>
            {
                renderer.color = x;
            },
            endValue,
            duration)).SetId(renderer);
    }

	public static Tweener DOZoomFactor( this tk2dCamera camera, float endValue, float duration )
	{
		return (DOTween.To(
			() => camera.ZoomFactor,
			x =>
			{
				camera.ZoomFactor = x;
			},
			endValue,
			duration)).SetId(camera);
	}

    public static Tweener DOClipFps( this tk2dSpriteAnimator animator, float endValue, float duration )
	{
		return (DOTween.To(
			() => animator.ClipFps,
			x =>
			{
				animator.ClipFps = x;
			},
			endValue,
			duration)).SetId(animator);
	}

   
}
