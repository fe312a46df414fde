using UnityEngine;

public class tk2dUILayoutJustifiedContainer : tk2dUILayoutContainer 
{
	public bool horizontal = false;
	public Vector2 margin = Vector2.zero;
	
	protected override void DoChildLayout()
	{
		int n = layoutItems.Count;
		if (n == 0) return;
		
		// With a width of 100 and a margin of 10, the inner width is 80. Two children of 20 and 30
		// then leave a single gap of 30.
		float innerWidth = bMax.x - bMin.x - 2 * margin.x;
		float innerHeight = bMax.y - bMin.y - 2 * margin.y;
		
		float totalDimension = (horizontal)? innerWidth : innerHeight;
		float eachItemDimension = totalDimension;
		
		// Calculate dimension for each child.
		float[] dimensions = new float[n];
		for (int i = 0; i < n; i++)
		{
			tk2dUILayoutItem item = layoutItems[i];
			dimensions[i] = (horizontal)? 
				item.layout.bMax.x - item.layout.bMin.x : 
					item.layout.bMax.y - item.layout.bMin.y;
			// Ends as the free space left after all children. It goes negative when the children
			// overflow, which makes the spans negative.
			eachItemDimension -= dimensions[i];
		}
		
		// Divide each element equally.
		float span = n > 1 ? eachItemDimension / (n - 1) : 0;
		
		// Temporary fields to store calculated bmin and bmax of updating child layout.
		Vector3 itemMin = Vector3.zero;
		Vector3 itemMax = Vector3.zero;
		
		// Store Width or Height of expended Layout
		float toBeExpendedDimension = 0;
		
		// Matrix to transform the resulting bMin and bMax back to the local space of this (parent) layout.
		Matrix4x4 worldToLocal = transform.localToWorldMatrix;
		
		// Resize the inner size to be fit with its children layouts
		if (horizontal)
		{
			// Holds only margins and gaps here. Each child's size is added in the loop below.
			this.innerSize = new Vector2(2 * margin.x + span * (n - 1), bMax.y - bMin.y);
		}
		else
		{
			this.innerSize = new Vector2(bMax.x - bMin.x, 2 * margin.y + span * (n - 1));
		}
		
		// Lay out each child layout.
		for (int i = 0; i < n; i++)
		{
			tk2dUILayoutItem item = layoutItems[i];

			// Transform this layout into the same space as the child and ask 
			// the child how it would like to fit into this space.
			Matrix4x4 parentToChild = this.transform.worldToLocalMatrix * item.gameObj.transform.localToWorldMatrix;

			// Justify
			if (horizontal)
			{
				itemMin.y = parentToChild.MultiplyPoint(item.layout.bMin).y;
				itemMax.y = parentToChild.MultiplyPoint(item.layout.bMax).y;
				// Horizontal layouts run left to right from bMin.x.
				itemMin.x = this.bMin.x + margin.x + toBeExpendedDimension;
				itemMax.x = itemMin.x + dimensions[i];
			}
			else
			{
				itemMin.x = parentToChild.MultiplyPoint(item.layout.bMin).x;
				itemMax.x = parentToChild.MultiplyPoint(item.layout.bMax).x;
				// Vertical layouts run top down from bMax.y.
				itemMax.y = this.bMax.y - margin.y - toBeExpendedDimension;
				itemMin.y = itemMax.y - dimensions[i];
			}
			
			// Convert the resulting bounds into the local space of this layout and set the item.
			item.layout.SetBounds(worldToLocal.MultiplyPoint(itemMin), worldToLocal.MultiplyPoint(itemMax));
			
			// Update Next Expanded dimension
			toBeExpendedDimension += dimensions[i] + span;
			
			// Store innersize
			if (horizontal)
			{
				this.innerSize.x += dimensions[i];
			}
			else
			{
				this.innerSize.y += dimensions[i];
			}
		}
	}
}
