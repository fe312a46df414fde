using UnityEngine;
using System.Collections;
using DG.Tweening;

public class BurrowCrabLaunchButton : SlideButton
{
	public		float 		slideClickInterval = 0.25f;
	public 		tk2dBaseSprite	dragBackground;
	public 		tk2dTextMesh	instructionText;
	public 		tk2dTextMesh	countText;
	public 		float 		backgroundMaxAlpha;
	public 		float 		textMaxAlpha;
	public		Audio		slideClickAudio;

	private 	bool 		isBackgroundAppearing;
	private		bool 		isWaitingToHideBackground;

	protected override void Awake()
	{
		base.Awake();
		dragBackground.SetAlpha(0);
		instructionText.SetAlpha(0);
		dragBackground.gameObject.SetActiveWithCheck(false);
		instructionText.gameObject.SetActiveWithCheck(false);
	}

	protected override void UIItemDownHandler()
	{
		base.UIItemDownHandler();
		ShowBackground();
	}

	protected override void UiItemReleaseHandler()
	{
		base.UiItemReleaseHandler();

		HideBackground();
	}

	protected override void UIItemDragHandler()
	{
		float lastSlideValue = SlideValue;
		base.UIItemDragHandler();
		float newSlideValue = SlideValue;

		// Plays a click each time the slide crosses a multiple of the interval. With 0.25, going
		// from 0.20 to 0.30 clicks, but 0.30 to 0.45 doesn't. Ending at 0 never clicks.
		if (Mathf.FloorToInt(lastSlideValue/slideClickInterval) != Mathf.FloorToInt(newSlideValue/slideClickInterval) && newSlideValue > 0)
		{
			MonoSingleton<AudioManager>.Instance.PlaySoundEffect(slideClickAudio);
		}
	}

	private void ShowBackground()
	{
		isWaitingToHideBackground = false;
		if (!isBackgroundAppearing)
		{
			// Kills a running fade-out, which shares this id, so its OnComplete can't deactivate
			// the objects shown below.
			DOTween.Kill(dragBackground);
		
			dragBackground.gameObject.SetActiveWithCheck(true);
			instructionText.gameObject.SetActiveWithCheck(true);

			isBackgroundAppearing = true;

			// The fade-in time shrinks with progress: 0.5 * (1 - SlideValue), so 0.3 s at 0.4.
			DOTween.Sequence()
				.Append(dragBackground.DOToAlpha(backgroundMaxAlpha, .5f * (1 - SlideValue)))
				.Join(instructionText.DOToAlpha(textMaxAlpha, .5f * (1 - SlideValue)))
				.SetEase(Ease.OutCubic)
				.OnComplete
				(
					() => isBackgroundAppearing = false
				)
				.SetId(dragBackground);
		}
	}

	private void HideBackground()
	{
		// While the fade-in runs, hiding waits for it to finish. isWaitingToHideBackground keeps a
		// second wait from starting.
		if (isBackgroundAppearing)
		{
			if (!isWaitingToHideBackground)
			{
				isWaitingToHideBackground = true;
				// Runs on GameManager so the wait continues even if this object is deactivated.
				MonoSingleton<GameManager>.Instance.StartCoroutine(WaitAndHideBackground());
			}
		}
		else
		{
			HideBackgroundInternal();
		}
	}

	private IEnumerator WaitAndHideBackground()
	{
		while(isBackgroundAppearing)
		{
			yield return null;
		}
		if (!isWaitingToHideBackground)
		{
			yield break;
		}
		isWaitingToHideBackground = false;
		HideBackgroundInternal();
	}

	private void HideBackgroundInternal()
	{
		DOTween.Kill(dragBackground);
		// The fade-out takes 2 s at SlideValue 0 and 1 s at full slide.
		DOTween.Sequence()
				.Append(dragBackground.DOToAlpha(0, Mathf.Lerp(2, 1, SlideValue)))
				.Join(instructionText.DOToAlpha(0, Mathf.Lerp(2, 1, SlideValue)))
				.SetEase(Ease.InSine)
				.OnComplete
				(
					()=>
					{
						dragBackground.gameObject.SetActiveWithCheck(false);
						instructionText.gameObject.SetActiveWithCheck(false);
					}
				)
				.SetId(dragBackground);
	}

	public void UpdateCountText()
	{
		countText.SetText(PlayerSystem.Instance.BurrowCrabCount.ToString());
	}
}
