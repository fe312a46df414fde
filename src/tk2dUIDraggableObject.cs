using UnityEngine; 

public class tk2dUIDraggableObject : MonoBehaviour
{
	public tk2dUIItem uiItem;
	
	public bool IsEnabled
	{
		get
		{
			return uiItem.enabled;
		}
		set
		{
			uiItem.enabled = value;
		}
	}
	
	/// <summary>
	/// The bounds by which the user can drag -- the component can t be dragged outside of the
	/// bounds defined in this property.
	/// </summary>
	public Bounds dragBounds;
	
	private Transform thisTransform;
	
	void Awake()
	{
		thisTransform = transform;
		
		// uiItem must be assigned before Awake, since both handlers are attached here once.
		uiItem.OnDown += UIItemDownHandler;
		uiItem.OnRelease += UiItemReleaseHandler;
	}
	
	void OnDestroy()
	{
		if (isButtonHeldDown)
		{
			isButtonHeldDown = false;
			if (tk2dUIManager.Instance != null)
			{
				tk2dUIManager.Instance.OnInputUpdate -= MoveObject;
			}
		}
	}
	
	void UiItemReleaseHandler ()
	{
		// The flag keeps the OnInputUpdate subscription paired with the one added on down.
		if (isButtonHeldDown)
		{
			isButtonHeldDown = false;
			tk2dUIManager.Instance.OnInputUpdate -= MoveObject;
		}
	}
	
	void UIItemDownHandler ()
	{
		if (IsEnabled && !isButtonHeldDown)
		{
			isButtonHeldDown = true;
			tk2dUIManager.Instance.OnInputUpdate += MoveObject;
			Vector3 inputWorldPos = CalculateClickWorldPos(uiItem);
			// The offset keeps the grab point under the finger instead of snapping the pivot to
			// it. Zeroing z keeps the depth fixed during a drag.
			dragPositionOffset = thisTransform.position - inputWorldPos;
			dragPositionOffset.z = 0;
		}
	}
	
	private bool isButtonHeldDown;
	private Vector3 dragPositionOffset;
	private void MoveObject()
	{			
		ScrollToPosition(CalculateClickWorldPos(uiItem) + dragPositionOffset);
	}
	
	void ScrollToPosition(Vector3 worldPos)
	{
		var localPos = thisTransform.parent.InverseTransformPoint(worldPos);		
		// dragBounds is in the parent's local space. Points outside it are clamped to the nearest
		// point on the box.
		var closestInBounds = dragBounds.ClosestPoint(localPos);
		thisTransform.localPosition = closestInBounds;
	}
	
	Vector3 CalculateClickWorldPos(tk2dUIItem objectUiItem)
	{			
		var currentCamera = tk2dUIManager.Instance.GetUICameraForControl(gameObject);
		var screenPos = objectUiItem.Touch.position;
		// The screen point is projected at the object's depth from the camera, so it lands on the
		// object's plane.
		var screenPointInWorld = currentCamera.ScreenToWorldPoint(new Vector3(screenPos.x, screenPos.y, thisTransform.position.z - currentCamera.transform.position.z));
		screenPointInWorld.z = thisTransform.position.z;  
		return screenPointInWorld;
	}
}
