using UnityEngine;

public class VoltronProgressBar : MonoBehaviour
{
	public tk2dClippedSprite clippedSpriteBar;
	public GameObject fullBarObject;
	public float height = 312f;
	public float bottomMargin = 16f;
	public float sectionHeight = 50f;

	public void SetVoltronCharges(int charges)
	{
		// From 5 charges on, the full object replaces the clipped bar.
		if(charges >= 5)
		{
			fullBarObject.SetActiveWithCheck(true);
		}
		else
		{
			fullBarObject.SetActiveWithCheck(false);
			clippedSpriteBar.clipTopRight = new Vector2(1f, CalculateClipValue(charges));
		}
	}
	
	private float CalculateClipValue(int charges)
	{
		// Fraction of height: 2 charges gives (16 + 2*50)/312 ≈ 0.37, and 0 charges gives 16/312 ≈
		// 0.05.
		return (bottomMargin + Mathf.Clamp(charges, 0, 5) * sectionHeight)/this.height;
	}
}
