using UnityEngine;

public static class tk2dUILayoutUtility 
{
	/// <summary>
	/// Keeps the child's width and aligns its centre with the parent's. For example, a parent of
	/// 0..100 and a child width of 20 give 40..60.
	/// </summary>
	public static void CenterHorizontal(tk2dUILayout parentLayout, tk2dUILayout childLayout)
	{
		Vector3 parentMin = parentLayout.GetMinBounds();
		Vector3 parentMax = parentLayout.GetMaxBounds();
		
		float parentLeftX = parentMin.x;
		float parentWidth = (parentMax.x - parentMin.x);
		float parentCenterX = parentLeftX + (parentWidth / 2);
		
		float childWidth = childLayout.GetBoundsWidth();
		childLayout.SetBoundsLeft(parentCenterX - (childWidth / 2));
		childLayout.SetBoundsRight(parentCenterX + (childWidth / 2));
	}
	
	/// <summary>
	/// Uses the child's current height around the parent's vertical midpoint.
	/// </summary>
	public static void CenterVertical(tk2dUILayout parentLayout, tk2dUILayout childLayout)
	{
		Vector3 parentMin = parentLayout.GetMinBounds();
		Vector3 parentMax = parentLayout.GetMaxBounds();
		
		float parentBotY = parentMin.y;
		float parentHeight = (parentMax.y - parentMin.y);
		float parentCenterY = parentBotY + (parentHeight / 2);
				
		float childHeight = childLayout.GetBoundsHeight();
		childLayout.SetBoundsTop(parentCenterY + (childHeight / 2));
		childLayout.SetBoundsBottom(parentCenterY - (childHeight / 2));
	}
}
