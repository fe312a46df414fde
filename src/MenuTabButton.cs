/*
 * Tab button that changes depth with its enabled state. Disabling it moves it to frontPositionZ
 * and hides the dim overlay, and enabling it restores its original z and shows the overlay.
 */
using UnityEngine;

public class MenuTabButton : SpriteButton
{
	public GameObject dimOverlay;
	public float frontPositionZ = -0.1f;

	private Transform thisTransform;
	float originalZ;

	public override bool IsEnabled
	{
		set
		{
			base.IsEnabled = value;

			// IsEnabled can be set before Unity calls Awake. Running Awake here caches the
			// transform and the original z first.
			if (thisTransform == null)
			{
				Awake();
			}

			if (value)
			{
				SendToBack();
				dimOverlay.SetActive(true);
			}
			else
			{
				BringToFront();
                dimOverlay.SetActive(false);
			}

		}

		get
		{
			return base.IsEnabled;
		}
	}

	protected override void Awake ()
	{
		base.Awake ();

		// The guard stops a second Awake from overwriting originalZ with a z the tab was moved to.
		if (thisTransform == null)
		{
			thisTransform = transform;
			originalZ = thisTransform.localPosition.z;
		}
	}

	public void BringToFront()
	{
		thisTransform.SetLocalPositionZ(frontPositionZ);
	}

	public void SendToBack()
	{
		thisTransform.SetLocalPositionZ(originalZ);
	}
}
