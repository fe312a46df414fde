using System;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// A button activated by dragging it along one axis. It clicks when the drag reaches
/// clickTriggerPercentage of slideMaxDistance and springs back to its start on release.
/// </summary>
public class SlideButton : SpriteButton
{
	public enum SlideDirection
	{
		Up = 0,
		Down = 1,
		Left = 2,
		Right = 3
	}

	public enum ClickTrigger
	{
		OnRelease = 0,
		OnMove = 1
	}

	private const float MAX_BOUNCEBACK_DURATION = 0.5f;

	public Transform buttonTransform;

	public SlideDirection slideDirection;

	public float slideMaxDistance;

	[Range(0f, 1f)]
	[Tooltip("The distance (in percentage) to trigger click event")]
	public float clickTriggerPercentage = 1f;

	public ClickTrigger triggerClick;

	protected bool isButtonHeldDown;

	protected Vector3 dragPositionOffset;

	protected Vector3 buttonStartPosition;

	protected float slideValue;

	public virtual float SlideValue
	{
		get
		{
			return slideValue;
		}
		protected set
		{
			// Clamped to 0..1, where 0 is the start position and 1 is slideMaxDistance along
			// slideDirection.
			slideValue = Mathf.Clamp01(value);
			Vector3 localPosition = buttonTransform.localPosition;
			switch (slideDirection)
			{
			case SlideDirection.Up:
				localPosition.y = Mathf.Lerp(buttonStartPosition.y, buttonStartPosition.y + slideMaxDistance, slideValue);
				break;
			case SlideDirection.Down:
				localPosition.y = Mathf.Lerp(buttonStartPosition.y, buttonStartPosition.y - slideMaxDistance, slideValue);
				break;
			case SlideDirection.Left:
				localPosition.x = Mathf.Lerp(buttonStartPosition.x, buttonStartPosition.x - slideMaxDistance, slideValue);
				break;
			case SlideDirection.Right:
				localPosition.x = Mathf.Lerp(buttonStartPosition.x, buttonStartPosition.x + slideMaxDistance, slideValue);
				break;
			}
			buttonTransform.localPosition = localPosition;
		}
	}

	protected override void Awake()
	{
		base.Awake();
		GetUIItem().OnDown += UIItemDownHandler;
		GetUIItem().OnRelease += UiItemReleaseHandler;
		// The start position is captured once. Moving the button in the layout later shifts the
		// whole slide range.
		buttonStartPosition = buttonTransform.localPosition;
	}

	/// <summary>
	/// Left empty so a plain tap never clicks. Only the slide triggers it.
	/// </summary>
	protected override void UIItemClickHandler(tk2dUIItem uiItem)
	{
	}

	protected virtual void UiItemReleaseHandler()
	{
		if (isButtonHeldDown)
		{
			isButtonHeldDown = false;
			tk2dUIManager.Instance.OnInputUpdate -= UIItemDragHandler;
			// With the default threshold of 1, the button must be dragged the full distance.
			if (triggerClick == ClickTrigger.OnRelease && SlideValue >= clickTriggerPercentage)
			{
				TriggerClick();
				PlayClickAudio();
			}
			if (SlideValue > 0f)
			{
				// The spring-back takes 0.5 s times the slide value, so a full slide takes 0.5 s
				// and a half slide 0.25 s. SetId lets DOKill on the next press stop it.
				DOTween.To(() => SlideValue, delegate(float x)
				{
					SlideValue = x;
				}, 0f, MAX_BOUNCEBACK_DURATION * SlideValue).SetEase(Ease.OutCubic).SetId(this);
			}
		}
	}

	protected virtual void UIItemDownHandler()
	{
		if (IsEnabled)
		{
			if (!isButtonHeldDown)
			{
				isButtonHeldDown = true;
				tk2dUIManager.Instance.OnInputUpdate += UIItemDragHandler;
				// Stops any spring-back still running so the drag starts from the current
				// position.
				this.DOKill();
				Vector3 position = CalculateClickWorldPos(GetUIItem());
				// Keeps the grab point under the finger so the button does not jump. Z is zeroed
				// to keep the offset in the button's plane.
				dragPositionOffset = buttonTransform.position - position;
				dragPositionOffset.z = 0f;
			}
		}
		else
		{
			PlayDisabledAudio();
		}
	}

	protected virtual void UIItemDragHandler()
	{
		ScrollToPosition(CalculateClickWorldPos(GetUIItem()) + dragPositionOffset);
	}

	private void ScrollToPosition(Vector3 worldPos)
	{
		// Converted into parent space, the same space as the start position used by SlideValue.
		Vector3 localPos = buttonTransform.parent.InverseTransformPoint(worldPos);
		float newSlideValue = 0f;
		switch (slideDirection)
		{
		case SlideDirection.Up:
			// InverseLerp clamps to 0..1. With a start x of 0 and a distance of 100, a Right slide
			// at x 40 or a Left slide at x -40 both give 0.4. A slideMaxDistance of 0 always gives
			// 0.
			newSlideValue = Mathf.InverseLerp(buttonStartPosition.y, buttonStartPosition.y + slideMaxDistance, localPos.y);
			break;
		case SlideDirection.Down:
			newSlideValue = Mathf.InverseLerp(buttonStartPosition.y, buttonStartPosition.y - slideMaxDistance, localPos.y);
			break;
		case SlideDirection.Left:
			newSlideValue = Mathf.InverseLerp(buttonStartPosition.x, buttonStartPosition.x - slideMaxDistance, localPos.x);
			break;
		case SlideDirection.Right:
			newSlideValue = Mathf.InverseLerp(buttonStartPosition.x, buttonStartPosition.x + slideMaxDistance, localPos.x);
			break;
		}
		SlideValue = newSlideValue;
		// In OnMove mode the click fires on every input update while the value stays at or above
		// the threshold.
		if (triggerClick == ClickTrigger.OnMove && SlideValue >= clickTriggerPercentage)
		{
			TriggerClick();
			PlayClickAudio();
		}
	}

	private Vector3 CalculateClickWorldPos(tk2dUIItem objectUiItem)
	{
		Camera uiCamera = tk2dUIManager.Instance.GetUICameraForControl(objectUiItem.gameObject);
		Vector2 position = objectUiItem.Touch.position;
		// The depth is the camera-to-button distance, so the screen point lands on the button's
		// plane.
		Vector3 result = uiCamera.ScreenToWorldPoint(new Vector3(position.x, position.y, buttonTransform.position.z - uiCamera.transform.position.z));
		result.z = buttonTransform.position.z;
		return result;
	}
}
