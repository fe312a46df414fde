using DG.Tweening;
using UnityEngine;

/// <summary>
/// Init captures the original scale once. When useScaleInstead is set, shrinkContainer must be
/// assigned beforehand, because the fallback to this object comes after Init and only applies
/// otherwise.
/// </summary>
public class ShrinkableButton : SpriteButton
{
	public Color selectedColor = Color.white;

	public Color unselectedColor = Color.white;

	public tk2dSprite icon;

	public GameObject shrinkContainer;

	[Range(0f, 100f)]
	public int shrinkPercentage;

	[Header("Label")]
	public tk2dTextMesh labelText;

	[Space(5f)]
	public bool shrinkOnClick = true;

	public float scaleTime = 0.3f;

	public bool useScaleInstead;

	public bool doNotUseTween;

	private Vector3 oriScale;

	private Vector3 shrinkScale;

	private bool hasShrink;

	private bool isInit;

	public override bool IsEnabled
	{
		get
		{
			return base.IsEnabled;
		}
		set
		{
			base.IsEnabled = value;
		}
	}

	protected override void Awake()
	{
		base.Awake();
		if (!isInit)
		{
			Init();
		}
		if (!useScaleInstead && shrinkContainer == null)
		{
			shrinkContainer = base.gameObject;
		}
	}

	public void Init()
	{
		oriScale = ((!useScaleInstead) ? icon.scale : shrinkContainer.transform.localScale);
		// With shrinkPercentage 25 the factor is 0.75, so (2, 2, 1) becomes (1.5, 1.5, 1). Z is
		// never scaled.
		float shrinkFactor = 1f - shrinkPercentage / 100f;
		shrinkScale = new Vector3(oriScale.x * shrinkFactor, oriScale.y * shrinkFactor, oriScale.z);
		if (shrinkOnClick)
		{
			OnClick += Shrink;
		}
		// isInit keeps Shrink from being added to OnClick twice.
		isInit = true;
	}

	public void Shrink()
	{
		if (!isInit)
		{
			Init();
		}
		// hasShrink makes repeated Shrink or GrowBack calls no-ops instead of restarting the
		// tween.
		if (!hasShrink)
		{
			if (useScaleInstead)
			{
				if (doNotUseTween)
				{
					shrinkContainer.transform.localScale = shrinkScale;
				}
				else
				{
					shrinkContainer.transform.DOScale(shrinkScale, scaleTime);
				}
			}
			else
			{
				icon.DOToScale(shrinkScale, scaleTime);
			}
			hasShrink = true;
		}
	}

	public void GrowBack()
	{
		if (!isInit)
		{
			Init();
		}
		if (hasShrink)
		{
			if (useScaleInstead)
			{
				if (doNotUseTween)
				{
					shrinkContainer.transform.localScale = oriScale;
				}
				else
				{
					shrinkContainer.transform.DOScale(oriScale, scaleTime);
				}
			}
			else
			{
				icon.DOToScale(oriScale, scaleTime);
			}
			hasShrink = false;
		}
	}

	public void SetLabelColor(Color color)
	{
		if (labelText != null)
		{
			labelText.color = color;
		}
	}
}
