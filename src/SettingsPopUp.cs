/*
 * The settings screen: the tournament notification toggle, a login button for Facebook and one for
 * the game service, and the button that opens the name change. A login button shows whether its
 * account is linked; clicked, it signs in to that service and hands the result to the cloud save
 * manager, which logs in or links the game's account with it.
 */
using UnityEngine;

public class SettingsPopUp : PopUp
{
	public NotificationUI notificationUI;
	public LoginButton facebookLoginButton;
	public LoginButton gameServiceLoginButton;
	public SpriteButton changeNameButton;

	public override bool Init()
	{
		if (base.Init())
		{
			// Once only: NotificationUI.Init subscribes to its button on every call.
			notificationUI.Init();
			facebookLoginButton.OnClick += FacebookLoginButtonClickHandler;
			gameServiceLoginButton.OnClick += GameServiceLoginButtonClickHandler;
			changeNameButton.OnClick += ChangeNameButtonClickHandler;
			return true;
		}
		return false;
	}

	protected override void PrepareBeforeShowPopUp()
	{
		base.PrepareBeforeShowPopUp();
		notificationUI.UpdateUI();
		UpdateLoginButtons();
	}

	// A login finishes some frames after its click, so the buttons follow it while the screen is open.
	void Update()
	{
		UpdateLoginButtons();
	}

	void UpdateLoginButtons()
	{
		CloudSaveManager cloudSaveManager = MonoSingleton<CloudSaveManager>.Instance;
		UpdateLoginButton(facebookLoginButton, cloudSaveManager.IsUserFacebookLinked);
		// Still clickable while the device is signed in to another account than the linked one.
		UpdateLoginButton(gameServiceLoginButton, cloudSaveManager.IsUserGameServiceLinked
			&& (!GameAgent.Instance.isLogined() || GameAgent.Instance.getAccountId() == cloudSaveManager.UserGameServiceId));
	}

	void UpdateLoginButton(LoginButton button, bool isLinked)
	{
		if (button.IsEnabled == isLinked || button.textMesh.text.Length == 0)
		{
			button.IsEnabled = !isLinked;
			button.UpdateText(Language.Get(isLinked ? "ui_popup_settings_text_connected" : "ui_popup_settings_text_login", "Game"));
		}
	}

	void FacebookLoginButtonClickHandler()
	{
		MonoSingleton<FBAgent>.Instance.LoginFB(MonoSingleton<CloudSaveManager>.Instance.FBAgentLoginHandler);
	}

	void GameServiceLoginButtonClickHandler()
	{
		GameAgent.Instance.connect(MonoSingleton<CloudSaveManager>.Instance.GameAgentLoginHandler, true);
	}

	void ChangeNameButtonClickHandler()
	{
		MonoSingleton<PopUpManager>.Instance.ShowPopUp(PopUpManager.PopUpType.CHANGE_NAME);
	}
}
