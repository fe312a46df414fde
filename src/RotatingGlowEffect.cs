using DG.Tweening;
using UnityEngine;

/// <summary>
/// Glow sprites that turn endlessly, one turn per rotationDuration. Their shared alpha is read and
/// written as a pair so a tween can fade them; ResetEffects hides them.
/// </summary>
public class RotatingGlowEffect : MonoBehaviour
{
	public tk2dBaseSprite[] glowSprites;

	public float rotationDuration = 4f;

	private float glowAlpha;

	private void Start()
	{
		foreach (tk2dBaseSprite glowSprite in glowSprites)
		{
			glowSprite.transform.DOLocalRotate(new Vector3(0, 0, -360), rotationDuration, RotateMode.FastBeyond360).SetRelative().SetEase(Ease.Linear).SetLoops(-1, LoopType.Incremental);
		}
	}

	private void OnDestroy()
	{
		foreach (tk2dBaseSprite glowSprite in glowSprites)
		{
			glowSprite.transform.DOKill();
		}
	}

	public float GetGlowSpritesAlpha()
	{
		return glowAlpha;
	}

	public void SetGlowSpritesAlpha(float alpha)
	{
		glowAlpha = alpha;
		foreach (tk2dBaseSprite glowSprite in glowSprites)
		{
			glowSprite.SetAlpha(alpha);
		}
	}

	public void SetGlowSprites(tk2dSpriteData spriteData)
	{
		foreach (tk2dBaseSprite glowSprite in glowSprites)
		{
			glowSprite.SetSprite(spriteData);
		}
	}

	public void ResetEffects()
	{
		SetGlowSpritesAlpha(0f);
	}
}
