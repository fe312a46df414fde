using UnityEngine;
using DG.Tweening;

public class BurstSpawnButton : SpriteButton
{
	public		Color			disabledColor;
	public		Transform		particleSystemContainer;
	public		tk2dSprite		buttonSprite;

	/// <summary>
	/// Call this once; each call subscribes again.
	/// </summary>
	public void Init()
	{
		MonoSingleton<EventBugManager>.Instance.OnPremiumSpawnBegin += Tint;
		MonoSingleton<EventBugManager>.Instance.OnPremiumSpawnEnded += UnTint;
	}

	protected override void Awake()
	{
		base.Awake();
	}

	protected override void Start()
	{
		base.Start();

		// Spins the particle container -270 degrees per second, looping forever.
		particleSystemContainer.DOLocalRotate(new Vector3(0,0,-270),1f, RotateMode.FastBeyond360).SetRelative().SetEase(Ease.Linear).SetLoops(-1, LoopType.Incremental).SetRecyclable(true);
	}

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

	/// <summary>
	/// While a premium spawn runs, the button is greyed, its particles are hidden and it is
	/// disabled. UnTint restores all three when the spawn ends.
	/// </summary>
	private void Tint()
	{
		buttonSprite.color = disabledColor;
		particleSystemContainer.gameObject.SetActive(false);
		isEnabled = false;
	}

	private void UnTint()
	{
		buttonSprite.color = Color.white;
		particleSystemContainer.gameObject.SetActive(true);
		isEnabled = true;
	}
}
