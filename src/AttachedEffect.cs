using UnityEngine;

public class AttachedEffect : MonoBehaviour
{
	private Transform originalParent;

	public void AttachTo(Transform parent, bool followRotation = false)
	{
		// The previous parent is remembered for Remove. A second AttachTo overwrites it.
		originalParent = base.transform.parent;
		base.transform.SetParent(parent);
		base.transform.localPosition = Vector3.zero;
		if (followRotation)
		{
			// Without followRotation the effect keeps its own local rotation.
			base.transform.localEulerAngles = Vector3.zero;
		}
	}

	public void Remove()
	{
		base.transform.SetParent(originalParent);
		base.gameObject.SetActive(false);
	}
}
