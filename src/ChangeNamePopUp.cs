using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ChangeNamePopUp : PopUp
{
	public Transform contentTransform;

	public InputField playerNameInputField;

	public Canvas playerNameCanvas;

	public SpriteButton changeNameButton;

	public GameObject messageTextObj;

	public override bool Init()
	{
		if (base.Init())
		{
			// Renders the Unity UI name field through the UI camera.
			playerNameCanvas.worldCamera = MonoSingleton<UIManager>.Instance.uiCamera;
			changeNameButton.OnClick += ChangeNameButtonClickHandler;
			playerNameInputField.onValueChanged.AddListener(delegate
			{
				PlayerNameInputFieldValueChanged();
			});
			return true;
		}
		return false;
	}

	private void ChangeNameButtonClickHandler()
	{
		// Names that are empty after trimming are ignored. The trimmed name is saved, but the
		// profanity check sees the untrimmed text.
		if (playerNameInputField.text.Trim().Length > 0)
		{
			if (MonoSingleton<ProfanityChecker>.Instance.CheckProfanity(playerNameInputField.text))
			{
				messageTextObj.SetActiveWithCheck(true);
				return;
			}
			messageTextObj.SetActiveWithCheck(false);
			// Disabled so the name cannot be submitted twice while the hide tween runs.
			changeNameButton.IsEnabled = false;
			PlayerSystem.Instance.ChangeName(playerNameInputField.text.Trim());
			HidePopUp();
		}
	}

	private void PlayerNameInputFieldValueChanged()
	{
		if (playerNameInputField.text.Trim().Length > 0)
		{
			changeNameButton.IsEnabled = true;
		}
		else
		{
			changeNameButton.IsEnabled = false;
		}
	}

	protected override void PrepareBeforeShowPopUp()
	{
		base.PrepareBeforeShowPopUp();
		playerNameInputField.text = PlayerSystem.Instance.Name;
		// Must come after setting the text, because that assignment fires the value-changed
		// listener, which would enable the button.
		changeNameButton.IsEnabled = false;
		messageTextObj.SetActiveWithCheck(false);
	}

	public override void ShowPopUp(bool isSilent = false)
	{
		base.ShowPopUp(isSilent);
		contentTransform.SetPositionY(1400f);
		// Focus is given only after the slide-in finishes.
		contentTransform.DOMoveY(0f, 0.5f).SetEase(Ease.OutBack).OnComplete(delegate
		{
			playerNameInputField.Select();
		});
	}

	public override void HidePopUp(bool isSilent = false)
	{
		// The base hide runs only when the slide-out completes, and isSilent is passed on.
		contentTransform.DOMoveY(1400f, 0.5f).SetEase(Ease.InBack).OnComplete(delegate
		{
			base.HidePopUp(isSilent);
		});
	}
}
