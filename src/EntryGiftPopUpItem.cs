using DG.Tweening;
using UnityEngine;

public class EntryGiftPopUpItem : MonoBehaviour
{
	/// <summary>
	/// Collected shows the completed overlay, Available shows the highlight, and NotAvailable shows
	/// neither.
	/// </summary>
	public enum Mode
	{
		NotAvailable = 0,
		Collected = 1,
		Available = 2
	}

	public tk2dBaseSprite backgroundSprite;

	public tk2dBaseSprite highlightSprite;

	public tk2dBaseSprite completedOverlaySprite;

	public tk2dBaseSprite completedSprite;

	public GameObject highlightObject;

	public GameObject completedOverlayObject;

	public tk2dBaseSprite rewardSprite;

	public tk2dTextMesh dayText;

	public tk2dTextMesh rewardAmountText;

	/// <summary>
	/// Sets the visual state only; the item's own GameObject is not toggled.
	/// </summary>
	public void SetActive(Mode mode)
	{
		switch (mode)
		{
		case Mode.NotAvailable:
			completedOverlayObject.SetActiveWithCheck(false);
			highlightObject.SetActiveWithCheck(false);
			break;
		case Mode.Available:
			completedOverlayObject.SetActiveWithCheck(false);
			highlightObject.SetActiveWithCheck(true);
			break;
		case Mode.Collected:
			completedOverlayObject.SetActiveWithCheck(true);
			highlightObject.SetActiveWithCheck(false);
			break;
		}
	}

	public void UpdateRewardSprite(tk2dSpriteData spriteData)
	{
		rewardSprite.SetSprite(spriteData);
	}

	public void UpdateRewardAmountText(string amountText)
	{
		rewardAmountText.SetText(amountText);
	}

	public void UpdateDayText(int day)
	{
		dayText.SetText(string.Format(Language.Get("ui_textformat_day"), day));
	}

	public void Collect(int skillPointAmount)
	{
		// The stamp starts invisible at 5x scale. It fades in over 0.2 s and shrinks to normal
		// over 0.5 s.
		completedOverlaySprite.SetAlpha(0f);
		completedSprite.SetAlpha(0f);
		completedSprite.transform.localScale = Vector3.one * 5f;
		completedOverlayObject.SetActiveWithCheck(true);
		MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.PICKUP_GEM);
		completedSprite.DOToAlpha(1f, 0.2f);
		completedSprite.transform.DOScale(1f, 0.5f).SetEase(Ease.InCubic).OnComplete(delegate
		{
			// The overlay stays transparent until the stamp lands, then dims to 0.6 alpha. The
			// skill-point effect starts from the stamp.
			completedOverlaySprite.SetAlpha(0.6f);
			completedSprite.SetAlpha(1f);
			MonoSingleton<UIManager>.Instance.ShowSkillPointExplosionEffect(skillPointAmount, completedSprite.transform.position);
		});
	}
}
