using UnityEngine;

public class SkillTreeLine : MonoBehaviour
{
	public tk2dSlicedSprite slicedSprite;
	public SkillTreeNodeItem startNode;
	public SkillTreeNodeItem endNode;

	public void UpdateLine()
	{
		if (startNode == null || endNode == null || slicedSprite == null) {
			return;
		}

		Vector3 start = startNode.transform.position;
		Vector3 end = endNode.transform.position;
		Vector3 diff = end - start;

		transform.position = start;
		// The line is placed at startNode with its local up axis turned toward endNode. Its Y
		// dimension becomes the distance between the nodes.
		transform.rotation = Quaternion.FromToRotation (Vector3.up, diff);

		slicedSprite.SetDimensionY (diff.magnitude);
	}

	public void UpdateLineColor()
	{
		// Both ends learned draws white; exactly one learned end uses the can-learn colour.
		if (startNode.IsLearned && endNode.IsLearned) {
			slicedSprite.color = Color.white;
		} else if(startNode.IsLearned || endNode.IsLearned) {
			slicedSprite.color = MonoSingleton<ColorSettingManager>.Instance.uiSkillTreeCanLearnColor;
		} else {
			slicedSprite.color = MonoSingleton<ColorSettingManager>.Instance.uiSkillTreeCannotLearnColor;
		}
	}
	
	/// <summary>
	/// Matches the pair in either order.
	/// </summary>
	public bool CheckNodesEqual (SkillTreeNodeItem node1, SkillTreeNodeItem node2)
	{
		if (node1 == startNode && node2 == endNode) {
			return true;
		} else if(node2 == startNode && node1 == endNode) {
			return true;
		}

		return false;
	}

	public void ResetLine ()
	{
		slicedSprite.color = MonoSingleton<ColorSettingManager>.Instance.uiSkillTreeCannotLearnColor;
	}
}
