using UnityEngine;

/// <summary>
/// A lightning bolt drawn from a start point to a target: the bolt is stretched and turned between
/// the two, with an optional glow and a spot at either end.
/// </summary>
public class LightningController : MonoBehaviour
{
	public Transform boltTransform;
	public GameObject glowObject;
	public GameObject startSpotObject;
	public GameObject endSpotObject;
	public float boltLength = 100f;

	private Vector3 startPosition;
	private Vector3 targetPosition;

	public void SetIsGlowVisible(bool isVisible)
	{
		glowObject.SetActive(isVisible);
	}

	public void SetIsSpotVisible(bool isStartVisible, bool isEndVisible)
	{
		startSpotObject.SetActive(isStartVisible);
		endSpotObject.SetActive(isEndVisible);
	}

	public void SetStartPosition(Vector3 position)
	{
		startPosition = position;
	}

	public void SetTarget(Vector3 position)
	{
		targetPosition = position;
	}

	/// <summary>
	/// With a duration the bolt hides itself once it has passed.
	/// </summary>
	public void ShowLightning(float duration = 0f)
	{
		Vector3 direction = targetPosition - startPosition;
		boltTransform.position = (startPosition + targetPosition) / 2f;
		boltTransform.rotation = Quaternion.FromToRotation(Vector3.up, direction);
		boltTransform.localScale = new Vector3(1f, direction.magnitude / boltLength, 1f);
		startSpotObject.transform.position = startPosition;
		endSpotObject.transform.position = targetPosition;
		boltTransform.gameObject.SetActive(true);
		CancelInvoke("HideLightning");
		if (duration > 0f)
		{
			Invoke("HideLightning", duration);
		}
	}

	public void HideLightning()
	{
		boltTransform.gameObject.SetActive(false);
		glowObject.SetActive(false);
		startSpotObject.SetActive(false);
		endSpotObject.SetActive(false);
	}
}
