using UnityEngine;
using UnityEngine.Serialization;

/// <summary>
/// Shows a power-up's state. During the active time the radial fills counter-clockwise as the
/// duration elapses. During cooldown it shows the remaining fraction clockwise.
/// </summary>
public class SkillButton : SpriteButton
{
	public tk2dBaseSprite skillIconSprite;

	public tk2dBaseSprite borderSprite;

	public tk2dBaseSprite cooldownOverlay;

	public tk2dRadialSprite borderDarkSprite;

	public tk2dTextMesh timeText;

	public RefreshSkillEffect refreshSkillEffect;

	public RefreshSkillEffect stackableActivateEffect;

	[FormerlySerializedAs("collider")]
	public BoxCollider buttonCollider;

	public GameObject activeGroup;

	public GameObject normalGroup;

	private PowerUp powerUp;

	public override bool IsEnabled
	{
		get
		{
			return base.IsEnabled;
		}
		set
		{
			base.IsEnabled = value;
			if (value)
			{
				cooldownOverlay.SetAlpha(0.5f);
				cooldownOverlay.gameObject.SetActiveWithCheck(false);
				skillIconSprite.gameObject.SetActiveWithCheck(true);
				borderSprite.gameObject.SetActiveWithCheck(true);
				normalGroup.SetActiveWithCheck(true);
				activeGroup.SetActiveWithCheck(false);
				borderDarkSprite.gameObject.SetActiveWithCheck(true);
				timeText.gameObject.SetActiveWithCheck(true);
				buttonCollider.enabled = true;
			}
			else
			{
				// The disabled look hides the icon, timer and radial and turns off the collider,
				// so no touches reach the button.
				cooldownOverlay.SetAlpha(0.32f);
				cooldownOverlay.gameObject.SetActiveWithCheck(true);
				skillIconSprite.gameObject.SetActiveWithCheck(false);
				borderSprite.gameObject.SetActiveWithCheck(false);
				normalGroup.SetActiveWithCheck(true);
				activeGroup.SetActiveWithCheck(false);
				borderDarkSprite.VisibleAmount = 0f;
				borderDarkSprite.gameObject.SetActiveWithCheck(false);
				timeText.SetText(string.Empty);
				timeText.gameObject.SetActiveWithCheck(false);
				buttonCollider.enabled = false;
			}
		}
	}

	protected override void Awake()
	{
		base.Awake();
		OnClick += UiItemClickHandler;
	}

	public void AssignPowerUp(PowerUp powerUp)
	{
		this.powerUp = powerUp;
		UpdateSpriteByTalent();
		// The initial enabled state follows the lock state. The handlers below keep it in step
		// afterwards.
		if (powerUp.IsLocked)
		{
			IsEnabled = false;
		}
		else
		{
			IsEnabled = true;
		}
		this.powerUp.OnUnlocked += PowerUpUnlockedHandler;
		this.powerUp.OnTalentChanged += PowerUpTalentChangedHandler;
		this.powerUp.OnCooldownReset += PowerUpCooldownResetHandler;
		this.powerUp.OnDeactivated += PowerUpDeactivatedHandler;
	}

	private void Update()
	{
		// Returning early while disabled keeps the locked look from being overwritten each frame.
		if (!(powerUp != null) || !IsEnabled)
		{
			return;
		}
		if (powerUp.IsActive)
		{
			cooldownOverlay.gameObject.SetActiveWithCheck(false);
			activeGroup.SetActiveWithCheck(true);
			normalGroup.SetActiveWithCheck(false);
			borderDarkSprite.RotationDirection = tk2dRadialSprite.Direction.CounterClockwise;
			// With 30% of the duration left, 0.7 of the ring is shown.
			borderDarkSprite.VisibleAmount = 1f - powerUp.NormalizedDurationRemaining;
			if (borderDarkSprite.VisibleAmount <= 0f)
			{
				borderDarkSprite.gameObject.SetActiveWithCheck(false);
			}
			else
			{
				borderDarkSprite.gameObject.SetActiveWithCheck(true);
			}
			timeText.SetText(DateTimeEx.SecondsToMinutesString(powerUp.DurationRemaining));
			timeText.gameObject.SetActiveWithCheck(true);
			return;
		}
		borderDarkSprite.RotationDirection = tk2dRadialSprite.Direction.Clockwise;
		borderDarkSprite.VisibleAmount = powerUp.NormalizedCooldownRemaining;
		if (borderDarkSprite.VisibleAmount <= 0f)
		{
			borderDarkSprite.gameObject.SetActiveWithCheck(false);
		}
		else
		{
			borderDarkSprite.gameObject.SetActiveWithCheck(true);
		}
		activeGroup.SetActiveWithCheck(false);
		normalGroup.SetActiveWithCheck(true);
		// The overlay and timer appear only while cooldown remains.
		if (powerUp.CooldownRemaining > 0f)
		{
			timeText.SetText(DateTimeEx.SecondsToMinutesString(powerUp.CooldownRemaining));
			timeText.gameObject.SetActiveWithCheck(true);
			cooldownOverlay.gameObject.SetActiveWithCheck(true);
		}
		else
		{
			timeText.SetText(string.Empty);
			timeText.gameObject.SetActiveWithCheck(false);
			cooldownOverlay.gameObject.SetActiveWithCheck(false);
		}
	}

	private void OnEnable()
	{
		// Draws the current state immediately when shown, rather than on the next frame.
		Update();
	}

	private void UiItemClickHandler()
	{
		if (powerUp.CanActivate())
		{
			powerUp.Activate();
			MonoSingleton<PowerUpManager>.Instance.PowerActivateAction();
			PlayClickAudio();
		}
	}

	private void UpdateSpriteByTalent()
	{
		tk2dSpriteData spriteData;
		// An index of -1 means no talent is selected, so the power-up's own icon is used.
		if (powerUp.SelectedTalentIndex == -1)
		{
			spriteData = powerUp.IconSprite;
		}
		else
		{
			spriteData = powerUp.SelectedTalentData.iconSprite;
		}
		skillIconSprite.SetSprite(spriteData);
	}

	private void PowerUpUnlockedHandler()
	{
		IsEnabled = true;
	}

	private void PowerUpTalentChangedHandler()
	{
		UpdateSpriteByTalent();
	}

	public void PrestigeReset()
	{
		IsEnabled = false;
	}

	private void PowerUpCooldownResetHandler()
	{
		PlayRefreshAnimation();
		MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.SPECIAL_TEMPORAL_CRAB);
	}

	public void PlayRefreshAnimation()
	{
		// Disabling the component stops Update from redrawing the button while the effect plays.
		// The completion callback turns it back on.
		base.enabled = false;
		refreshSkillEffect.PlayEffect(null, delegate
		{
			base.enabled = true;
		});
	}

	public void StackableActivate()
	{
		if (powerUp != null)
		{
			// The power-up is activated only after the effect finishes.
			stackableActivateEffect.PlayEffect(null, delegate
			{
				IsEnabled = true;
				powerUp.StackableActivate();
			});
		}
	}

	protected override void UIItemClickHandler(tk2dUIItem uiItem)
	{
		// Clicks are forwarded only while enabled. Activation then still requires CanActivate.
		if (isEnabled)
		{
			TriggerClick();
		}
	}

	private void PowerUpDeactivatedHandler()
	{
		// The enabled state is restored from the lock state once an active period ends.
		if (powerUp.IsLocked)
		{
			IsEnabled = false;
		}
		else
		{
			IsEnabled = true;
		}
	}
}
