using UnityEngine;
using DG.Tweening;

public class CinematicText : MonoBehaviour
{
	public float margin = 30f;

	public Camera uiCamera;

	public tk2dSlicedSprite background;
	public tk2dTextMesh textmesh;

	private Transform thisTransform;

	/// <summary>
	/// uiCamera, background and textmesh must be assigned before Awake runs.
	/// </summary>
	private void Awake()
	{
		thisTransform = transform;

		// Setting background's width and textmesh's max width automatically base on margin calculation
		Vector2 viewportSize = uiCamera.GetViewportSize();

		// The background is wider than the viewport by one margin on each side, and the text wraps
		// one margin inside each edge. For example, width 1080 with margin 30 gives a background
		// of 1140 and a wrap width of 1020.
		background.SetDimensionX(viewportSize.x + 2*margin);
		textmesh.wordWrapWidth = Mathf.CeilToInt(viewportSize.x - 2*margin);
		textmesh.Commit();
	}

	public Transform GetTransform()
	{
		return thisTransform;
	}

	public void SetText(string text)
	{
		// Setting background's height from text's line height times number of line calculation
		Vector3 estimateTextSize = textmesh.GetEstimatedMeshBoundsForString(text).size;

		// The height is measured from the new string before it is set, plus one margin above and
		// below.
		background.SetDimensionY(estimateTextSize.y + 2*margin);

		textmesh.SetText(text);
	}

	public void SetTextAlpha(float alpha)
	{
		textmesh.SetAlpha(alpha);
	}

	public void SetBackgroundAlpha(float alpha)
	{
		background.SetAlpha(alpha);
	}

	public Tweener GetTextAlphaTween(float endValue, float duration)
	{
		return textmesh.DOToAlpha(endValue, duration);
	}

	public Tweener GetBackgroundAlphaTween(float endValue, float duration)
	{
		return background.DOToAlpha(endValue, duration);
	}
}
