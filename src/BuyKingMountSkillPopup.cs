using System;
using UnityEngine;

/// <summary>
/// Pop-up for buying the mount skill early with gems. The price shrinks as the wait for the skill
/// runs down, and once the wait is over it offers free activation instead.
/// </summary>
public class BuyKingMountSkillPopup : OptionPopUp
{
	/// <summary>
	/// Gems charged per minute of remaining wait. RecalculatePrice uses the same value as a
	/// literal, so change both together.
	/// </summary>
	private const float PRICE_PER_MINUTE = 1.6667f;

	public tk2dTextMesh titleText;

	public tk2dBaseSprite iconSprite;

	public tk2dTextMesh descriptionText;

	public tk2dTextMesh timeleftText;

	public tk2dTextMesh costText;

	public tk2dTextMesh extraText;

	public IconText currentGemsText;

	public SpriteButton confirmButton;

	public tk2dTextMesh confirmButtonCostText;

	public SpriteButton activateButton;

	private double timeRemaining;

	private bool isUpdating;

	/// <summary>
	/// Placeholder only. UpdateCostText replaces it in PrepareBeforeShowPopUp, before any button
	/// can be clicked.
	/// </summary>
	private int price = 100;

	public override bool Init()
	{
		if (base.Init())
		{
			if (confirmButton != null)
			{
				confirmButton.OnClick += ConfirmButtonClickHandler;
			}
			if (activateButton != null)
			{
				activateButton.OnClick += SkillReadyButtonHandler;
			}
			return true;
		}
		return false;
	}

	private void UpdateRemainingTime()
	{
		// TimeWhenSkillReady is treated as seconds left. From here on it is counted down locally
		// each frame rather than re-read.
		timeRemaining = MonoSingleton<KingMountManager>.Instance.TimeWhenSkillReady;
		UpdateTimeLeft();
	}

	private void Update()
	{
		if (isUpdating)
		{
			UpdateTimeLeft();
			UpdateCostText();
			// The check runs before the decrement, so the buttons switch on the first frame after
			// the countdown drops to zero or below.
			if (timeRemaining <= 0.0)
			{
				if (confirmButton != null)
				{
					confirmButton.gameObject.SetActiveWithCheck(false);
					yesButton.gameObject.SetActiveWithCheck(false);
				}
				if (activateButton != null)
				{
					activateButton.gameObject.SetActiveWithCheck(true);
				}
				isUpdating = false;
			}
			timeRemaining -= Time.deltaTime;
		}
	}

	private void UpdateTimeLeft()
	{
		string timeText = string.Empty;
		// Without server time sync the countdown cannot be trusted, so dashes are shown instead.
		if (!MonoSingleton<TimeManager>.Instance.IsServerTimeSync)
		{
			timeText = TimeErrorString();
		}
		else if (timeRemaining > 0.0)
		{
			timeText = SecondsToHourMinutesStringCustom(timeRemaining);
		}
		else
		{
			timeText = TimeErrorString();
		}
		timeleftText.SetText(timeText);
	}

	private string TimeErrorString()
	{
		string languageKey = "ui_text_kingmountskill_premium_timeleft";
		string hoursLeftText = string.Empty;
		string minsLeftText = string.Empty;
		string secLeftText = string.Empty;
		if (!MonoSingleton<TimeManager>.Instance.IsServerTimeSync)
		{
			string dashes = "--";
			secLeftText = dashes;
			minsLeftText = dashes;
			hoursLeftText = dashes;
		}
		else
		{
			hoursLeftText = "0";
			minsLeftText = (secLeftText = "00");
		}
		return string.Format(Language.Get(languageKey), hoursLeftText, minsLeftText, secLeftText);
	}

	/// <summary>
	/// Splits seconds into hours, minutes and seconds. For example, 3725 s gives "1", "02", "05".
	/// </summary>
	private string SecondsToHourMinutesStringCustom(double seconds)
	{
		string languageKey = "ui_text_kingmountskill_premium_timeleft";
		double hours = Math.Floor(seconds / 60.0 / 60.0);
		double minutes = Math.Floor((seconds - hours * 60.0 * 60.0) / 60.0);
		double secs = Math.Floor(seconds - hours * 60.0 * 60.0 - minutes * 60.0);
		return string.Format(Language.Get(languageKey), string.Format("{0:0}", hours), string.Format("{0:00}", minutes), string.Format("{0:00}", secs));
	}

	private void ConfirmButtonClickHandler()
	{
		// Clicks are ignored while the mount is attacking or when the player has no mount.
		if (!MonoSingleton<KingMountManager>.Instance.IsAttacking && MonoSingleton<KingMountManager>.Instance.HasKingMount)
		{
			// The displayed balance decides whether to show the not-enough-gems pop-up. The real
			// balance guards the deduction, so if they disagree the click does nothing.
			if (PlayerSystem.Instance.DisplayedGems >= price)
			{
				if (PlayerSystem.Instance.Gems >= price)
				{
					// Both balances are reduced so the shown count stays in step with the real
					// one.
					PlayerSystem.Instance.AddGems(-price);
					PlayerSystem.Instance.AddDisplayedGems(-price);
					AnalyticsManager.SendResourceEvent(AnalyticsManager.ResourceFlowType.Sink, "Pearl", price, "Event", "MountSkill");
					MonoSingleton<KingMountManager>.Instance.ActivateSkill();
					HidePopUp();
				}
			}
			else
			{
				MonoSingleton<UIManager>.Instance.ShowNotEnoughGemPopUp(price);
			}
		}
	}

	/// <summary>
	/// Two-step purchase: Yes only reveals the confirm button. Without a confirm button, Yes buys
	/// immediately.
	/// </summary>
	protected override void YesButtonClickHandler()
	{
		base.YesButtonClickHandler();
		if (confirmButton != null)
		{
			confirmButton.gameObject.SetActive(true);
			yesButton.gameObject.SetActive(false);
		}
		else
		{
			ConfirmButtonClickHandler();
		}
	}

	private void SkillReadyButtonHandler()
	{
		if (!MonoSingleton<KingMountManager>.Instance.IsAttacking)
		{
			MonoSingleton<KingMountManager>.Instance.ActivateSkill();
			HidePopUp();
		}
	}

	protected override void PrepareBeforeShowPopUp()
	{
		base.PrepareBeforeShowPopUp();
		descriptionText.SetText(string.Format(Language.Get("ui_text_kingmountskill_premium_desc"), NumberUtils.ToGameDisplayString(PlayerCreatureSystem.Instance.AverageDamage), MonoSingleton<KingMountManager>.Instance.SkillDuration, NumberUtils.ToGameDisplayString(MonoSingleton<CustomCreatureManager>.Instance.PlayerCustomCreatureDamage)));
		activateButton.gameObject.SetActiveWithCheck(false);
		if (confirmButton != null)
		{
			confirmButton.gameObject.SetActive(false);
		}
		yesButton.gameObject.SetActive(true);
		UpdateCostText();
		UpdateCurrentGems();
		UpdateRemainingTime();
		isUpdating = true;
	}

	public override void ShowPopUp(bool isSilent = false)
	{
		base.ShowPopUp(isSilent);
		if (currentGemsText != null)
		{
			// Paired with the unsubscribe in HidePopUp so hidden pop-ups stop receiving balance
			// updates.
			PlayerSystem.Instance.OnDisplayedGemsUpdated += UpdateCurrentGems;
		}
	}

	public override void HidePopUp(bool isSilent = false)
	{
		base.HidePopUp(isSilent);
		if (currentGemsText != null)
		{
			PlayerSystem.Instance.OnDisplayedGemsUpdated -= UpdateCurrentGems;
		}
	}

	private void UpdateCurrentGems()
	{
		if (currentGemsText != null)
		{
			currentGemsText.SetText(PlayerSystem.Instance.DisplayedGems.ToString());
		}
	}

	private void RecalculatePrice()
	{
		// Uses the manager's value, not the local countdown. For example, 1800 s gives 30 min ×
		// 1.6667 = 50.001, which rounds up to 51 gems.
		price = Mathf.CeilToInt(MonoSingleton<KingMountManager>.Instance.TimeWhenSkillReady / 60f * 1.6667f);
	}

	private void UpdateCostText()
	{
		// Called every frame while counting down, so the shown price keeps falling.
		RecalculatePrice();
		costText.SetText(price.ToString());
		confirmButtonCostText.SetText(price.ToString());
	}
}
