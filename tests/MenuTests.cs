/*
 * Drives the settings menu and its pop-ups through Player commands from a fresh game: clicks by
 * object path, taps at the screen centre, typed text and keys. Click sends one click per name in
 * the order given, Shown casts a pop-up and asserts that it is active, Taps repeats centre taps,
 * and TapWhenLoaded waits for the loading bar before tapping in. The account tests set
 * GAME_ACCOUNT and GAME_SERVER_DIR, and Dispose clears both after each test. Server rows are
 * inserted into Parse.LocalServer before the start where a test needs them.
 */
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

// The menu's screens, reached from the settings menu button as a player reaches them.
public class MenuTests : IDisposable
{
	public MenuTests()
	{
		TestGame.Fresh();
	}

	public void Dispose()
	{
		// Setting a variable to null removes it, so one test's account and server directory do not
		// reach the next test.
		Environment.SetEnvironmentVariable("GAME_ACCOUNT", null);
		Environment.SetEnvironmentVariable("GAME_SERVER_DIR", null);
	}

	static void Click(params string[] names)
	{
		foreach (string name in names) Player.Command("click " + name);
	}

	static T Shown<T>(PopUpManager.PopUpType type) where T : PopUp
	{
		// The cast throws if the pop-up of that type is not a T. The active check names the type
		// in its failure message.
		var popUp = (T)PopUpManager.Instance.GetPopUp(type);
		Assert.True(popUp.gameObject.activeInHierarchy, type + " is not shown");
		return popUp;
	}

	// The restart after a RESTART pop-up or a language switch: the loading screen again, then the tap.
	static void TapWhenLoaded()
	{
		// Waits up to 60 simulated seconds, one at a time, until the loading manager exists and
		// its bar's right clip edge reaches 1. Then it taps the centre once and runs one more
		// second.
		for (int i = 0; i < 60 && !(MonoSingleton<LoadingManager>.isInstanceReady && LoadingManager.Instance.loadingBarSprite.clipTopRight.x >= 1f); i++) Player.RunSeconds(1f);
		Player.Command("tap 540 960");
		Player.RunSeconds(1f);
	}

	static void Taps(int count)
	{
		for (int i = 0; i < count; i++) Player.Command("tap 540 960");
	}

	[Fact]
	public void MenuBackInFrontShowsAnInterstitialOnceItsCooldownHasPassed()
	{
		TestGame.StartFromLoadingScreen();
		// The intro and its welcome, then past the ads' cooldown.
		Player.RunSeconds(181f);
		// Closes the welcome pop-up left from the start, then opens the menu.
		Click("PopUp(Clone)/closeButton", "settingsMenuButton");
		// The settings pop-up is fetched once and reused on every return.
		var settings = (PopUp)PopUpManager.Instance.GetPopUp(PopUpManager.PopUpType.SETTINGS);
		int shown = 0;
		// The chance grows by a third with each return to the menu, so within four returns one ad is shown.
		for (int i = 0; i < 4; i++)
		{
			Click("ShowSettingsPopUp");
			// The close button is clicked through its UI item directly, not by path.
			settings.closeButton.GetUIItem().SimulateClick();
			// An ad takes the input until it is closed, a frame later.
			for (int frame = 0; frame < 60; frame++, Player.RunFrames(1))
				if (!tk2dUIManager.Instance.enabled) shown++;
			// Input is back by the end of every return.
			Assert.True(tk2dUIManager.Instance.enabled);
		}
		Assert.Equal(1, shown);
	}

	[Fact]
	public void SettingsToggleStoresTheTournamentNotificationSetting()
	{
		TestGame.StartFromLoadingScreen();
		Click("settingsMenuButton", "ShowSettingsPopUp", "notificationUI/button");
		var settings = Shown<SettingsPopUp>(PopUpManager.PopUpType.SETTINGS);
		// After one click on the toggle, it reads off.
		Assert.False(settings.notificationUI.tk2dToggle.IsOn);
		// Shown again, one click still flips it once.
		Click("SettingsPopUp(Clone)/closeButton", "ShowSettingsPopUp", "notificationUI/button", "notificationUI/button");
		// Two clicks after reopening must also leave it off.
		Assert.False(settings.notificationUI.tk2dToggle.IsOn);

		// After a restart, the stored setting reads as disabled.
		TestGame.Restart();
		Assert.False(MonoSingleton<NotificationManager>.Instance.IsTournamentNotificationEnabled);
	}

	[Fact]
	public void FacebookLoginAndGooglePlayLinkBringTheSaveToASecondDevice()
	{
		// A new GUID keeps the account name unique, and a new temporary directory is given as the
		// server directory.
		Environment.SetEnvironmentVariable("GAME_ACCOUNT", "menu-player-" + Guid.NewGuid());
		Environment.SetEnvironmentVariable("GAME_SERVER_DIR", Directory.CreateTempSubdirectory().FullName);
		TestGame.StartFromLoadingScreen();
		// Eighty taps give progress that can be compared on the second device.
		Taps(80);
		int progress = PlayerSystem.Instance.Progress;
		Assert.True(progress > 0);
		Click("settingsMenuButton", "ShowSettingsPopUp", "facebookLoginButton");
		Player.RunSeconds(2f);
		Click("gameServiceLoginButton");
		Player.RunSeconds(2f);
		CloudSaveManager cloud = MonoSingleton<CloudSaveManager>.Instance;
		// Both logins are linked to one user, whose id is kept for the check after the move.
		Assert.True(cloud.IsUserFacebookLinked && cloud.IsUserGameServiceLinked);
		string user = cloud.UserId;

		// The same player on a new device: no sign-in by itself until connecting there.
		TestGame.Fresh();
		TestGame.StartFromLoadingScreen();
		// Without a sign-in, and behind the first device's progress, this device does not have the
		// save yet.
		Assert.False(GameAgent.Instance.isLogined());
		Assert.True(PlayerSystem.Instance.Progress < progress);
		Click("settingsMenuButton", "ShowSettingsPopUp", "gameServiceLoginButton");
		Player.RunSeconds(2f);
		// Linking the game service brings up the RESTART pop-up. Closing it leads back through
		// loading, and after the tap-in, the first device's progress and user id are both present.
		Shown<RestartPopUp>(PopUpManager.PopUpType.RESTART);
		Click("RestartPopUp(Clone)/closeButton");
		TapWhenLoaded();
		Assert.Equal(progress, (int)PlayerSystem.Instance.Progress);
		Assert.Equal(user, MonoSingleton<CloudSaveManager>.Instance.UserId);
	}

	[Fact]
	public void AnotherGoogleAccountOnTheDeviceTakesOverOnlyAfterTheChangeAccountConfirmation()
	{
		Environment.SetEnvironmentVariable("GAME_ACCOUNT", "menu-a-" + Guid.NewGuid());
		TestGame.StartFromLoadingScreen();
		Click("settingsMenuButton", "ShowSettingsPopUp", "gameServiceLoginButton");
		Player.RunSeconds(2f);
		Click("facebookLoginButton");
		Player.RunSeconds(2f);
		Assert.True(MonoSingleton<CloudSaveManager>.Instance.IsUserFacebookLinked);
		string user = MonoSingleton<CloudSaveManager>.Instance.UserId;

		// The phone now signs in to another account, by itself as the player connected here before.
		string other = "menu-b-" + Guid.NewGuid();
		Environment.SetEnvironmentVariable("GAME_ACCOUNT", other);
		TestGame.Restart();
		TestGame.StartFromLoadingScreen();
		// The id that GameAgent reports is "g-" followed by the account name in the variable.
		Assert.Equal("g-" + other, GameAgent.Instance.getAccountId());
		// Answering no to the change-account prompt keeps the earlier user.
		Click("settingsMenuButton", "ShowSettingsPopUp", "gameServiceLoginButton", "ChangeAccountPopUp(Clone)/noButton");
		Player.RunSeconds(2f);
		Assert.Equal(user, MonoSingleton<CloudSaveManager>.Instance.UserId);

		// Answering yes moves the game service id to the other account and asks for a restart.
		Click("gameServiceLoginButton", "ChangeAccountPopUp(Clone)/yesButton");
		Player.RunSeconds(3f);
		Shown<RestartPopUp>(PopUpManager.PopUpType.RESTART);
		Assert.Equal("g-" + other, MonoSingleton<CloudSaveManager>.Instance.UserGameServiceId);
	}

	[Fact]
	public void FacebookAccountOfAnotherPlayerTakesOverAfterARestart()
	{
		string first = "menu-fb-" + Guid.NewGuid();
		Environment.SetEnvironmentVariable("GAME_ACCOUNT", first);
		Environment.SetEnvironmentVariable("GAME_SERVER_DIR", Directory.CreateTempSubdirectory().FullName);
		TestGame.StartFromLoadingScreen();
		Click("settingsMenuButton", "ShowSettingsPopUp", "facebookLoginButton");
		Player.RunSeconds(2f);
		Click("gameServiceLoginButton");
		Player.RunSeconds(2f);
		string user = MonoSingleton<CloudSaveManager>.Instance.UserId;

		// Another player signed in to the game service, then to the first one's Facebook account.
		TestGame.Fresh();
		// A different account signs in to the game service first and so gets a different user.
		Environment.SetEnvironmentVariable("GAME_ACCOUNT", "menu-gp-" + Guid.NewGuid());
		TestGame.StartFromLoadingScreen();
		Click("settingsMenuButton", "ShowSettingsPopUp", "gameServiceLoginButton");
		Player.RunSeconds(2f);
		Assert.NotEqual(user, MonoSingleton<CloudSaveManager>.Instance.UserId);
		// The variable goes back to the first account just before the Facebook click, so that
		// login reaches the first player's user and asks for a restart.
		Environment.SetEnvironmentVariable("GAME_ACCOUNT", first);
		Click("facebookLoginButton");
		Player.RunSeconds(3f);
		Shown<RestartPopUp>(PopUpManager.PopUpType.RESTART);
		Click("RestartPopUp(Clone)/closeButton");
		TapWhenLoaded();
		// After the restart, the first player's user is the current one.
		Assert.Equal(user, MonoSingleton<CloudSaveManager>.Instance.UserId);
	}

	[Fact]
	public void GermanRestartPlaysLikeAStart()
	{
		TestGame.StartFromLoadingScreen();
		// Choosing German restarts through the loading screen, so the game is tapped in again.
		Click("settingsMenuButton", "ShowLanguagesPopUp", "ChangeLanguageDE");
		TapWhenLoaded();
		Assert.Equal(LanguageCode.DE, Language.CurrentLanguage());
		// Standard error is captured during sixty taps and restored in finally even if a tap
		// throws. Any logged text containing "Exception" fails the test.
		var log = new StringWriter();
		TextWriter error = Console.Error;
		Console.SetError(log);
		try { Taps(60); }
		finally { Console.SetError(error); }
		Assert.DoesNotContain("Exception", log.ToString());
		// Every one of the taps counts toward the accumulated clicks statistic.
		Assert.True(MonoSingleton<StatisticsManager>.Instance.GetStatistic(StatisticsManager.AllTimeStatisticsType.AccumulatedClicks) >= 60);
	}

	[Fact]
	public void ProfaneNameIsRefusedAndAPlainOneTaken()
	{
		TestGame.StartFromLoadingScreen();
		Click("settingsMenuButton", "ShowSettingsPopUp", "SettingsPopUp(Clone)/changeNameButton");
		Player.RunSeconds(1f);
		var popUp = Shown<ChangeNamePopUp>(PopUpManager.PopUpType.CHANGE_NAME);
		// The type command supplies the new name as text.
		Player.Command("type Big Sh1t Crab");
		Click("ChangeNamePopUp(Clone)/changeNameButton");
		// The refusal shows the message object and leaves the name unchanged.
		Assert.True(popUp.messageTextObj.activeSelf);
		Assert.NotEqual("Big Sh1t Crab", PlayerSystem.Instance.Name);

		Player.Command("type Big Crab");
		Click("ChangeNamePopUp(Clone)/changeNameButton");
		// The plain name is both stored and shown in the main UI.
		Assert.Equal("Big Crab", PlayerSystem.Instance.Name);
		Assert.Equal("Big Crab", UIManager.Instance.playerNameText.text);
	}

	[Fact]
	public void ServerCrystalGiftIsShownGivenAndItsGemsCounted()
	{
		// Two new gifts in one check are shown together, each with its message.
		Parse.LocalServer.Insert("ServerGifts", JObject.FromObject(new
		{
			startDate = Parse.LocalServer.Date(DateTime.UtcNow.AddMinutes(-2)),
			messageEN = "Sorry for the wait",
			giftData = "[{'type': 'Gem', 'amount': 40}]"
		}));
		// The second gift starts a minute after the first. The message text joins both messages in
		// that order, separated by a newline.
		Parse.LocalServer.Insert("ServerGifts", JObject.FromObject(new
		{
			startDate = Parse.LocalServer.Date(DateTime.UtcNow.AddMinutes(-1)),
			messageEN = "For every player",
			giftData = "[{'type': 'Crystal', 'amount': 2}, {'type': 'Gem', 'amount': 50}]"
		}));
		TestGame.StartFromLoadingScreen();
		Player.RunSeconds(1f);
		var gift = Shown<ServerGiftPopUp>(PopUpManager.PopUpType.SERVER_GIFT);
		// Crystals come only from the second gift, while gems add up across both: 40 + 50 = 90.
		Assert.Equal("2", gift.crystalText.textMesh.text);
		Assert.Equal("90", gift.gemText.textMesh.text);
		Assert.Equal("Sorry for the wait\nFor every player", gift.messageText.text);
		// The crystals are counted while the pop-up is open. The displayed gems reach 90 only
		// after the close and three seconds.
		Assert.Equal(2, MonoSingleton<CrystalManager>.Instance.TotalCrystalCount);
		Click("ServerGiftPopUp(Clone)/closeButton");
		Player.RunSeconds(3f);
		Assert.Equal(90, PlayerSystem.Instance.DisplayedGems);

		Click("settingsMenuButton", "ShowCrystalsPopUp");
		var crystals = Shown<CrystalsPopUp>(PopUpManager.PopUpType.CRYSTAL);
		// The amounts across the crystal pop-up's three item sets sum to the two crystals
		// received.
		Assert.Equal(2, crystals.set1Items.Concat(crystals.set2Items).Concat(crystals.set3Items).Sum(item => int.Parse(item.amountText.text)));
	}

	[Fact]
	public void AchievementClaimPaysGemsOnceAndThePlatformGetsItsId()
	{
		TestGame.StartFromLoadingScreen();
		// Opens the platform achievements view from the menu, then closes the menu.
		Click("settingsMenuButton", "ShowGameServiceAchievementUI", "MenuPopUp(Clone)/closeButton");
		Player.RunSeconds(1f);
		Taps(100);
		Player.RunSeconds(1f);
		// After 100 taps, PlayerPrefs holds "1" under the GPG.Achievement key for the first clicks
		// achievement.
		Assert.Equal("1", PlayerPrefs.GetString("GPG.Achievement.achievement_clicks_1"));

		int gems = PlayerSystem.Instance.Gems;
		Click("settingsMenuButton", "ShowAchievementsPopUp");
		var popUp = Shown<AchievementsPopUp>(PopUpManager.PopUpType.ACHIEVEMENTS);
		var row = popUp.achievementList.ItemList.First(item => item.nameText.text == Language.Get("achievement_clicks_name", "Achievements"));
		// Claiming twice pays once: gems rise by exactly 5.
		row.claimButton.GetUIItem().SimulateClick();
		row.claimButton.GetUIItem().SimulateClick();
		Assert.Equal(gems + 5, (int)PlayerSystem.Instance.Gems);
	}

	[Fact]
	public void WatchAdRowPaysOnlyOnceTheAdIsWatched()
	{
		TestGame.StartFromLoadingScreen();
		// A claim before any ad has been watched gives no crystal.
		Click("settingsMenuButton", "ShowAchievementsPopUp", "adsAchievementListItem/claimButton");
		Assert.Equal(0, MonoSingleton<CrystalManager>.Instance.TotalCrystalCount);
		// An ad watched elsewhere, as the offline gold pop-up shows one.
		MonoSingleton<AdManager>.Instance.ShowVideoAds("offlinegold", result => { });
		Player.RunSeconds(1f);
		// After the ad, the same claim gives one crystal.
		Click("adsAchievementListItem/claimButton");
		Assert.Equal(1, MonoSingleton<CrystalManager>.Instance.TotalCrystalCount);
	}

	[Fact]
	public void CollectionsAndStatisticsShowTheirContentsAndTheCardIsPosted()
	{
		TestGame.StartFromLoadingScreen();
		// Seven taps and a save come before the collections and statistics are read.
		Taps(7);
		MonoSingleton<GameManager>.Instance.SaveGame(true);
		Click("settingsMenuButton", "ShowEvolutionPopUp", "tabButtons[1]");
		var evolutions = Shown<EvolutionPopUp>(PopUpManager.PopUpType.EVOLUTIONS);
		// Every emerald item is shown with "???" as its name, while the first amethyst item is
		// hidden.
		Assert.True(evolutions.emeraldItems.All(item => item.gameObject.activeInHierarchy && item.nameText.text == "???"));
		Assert.False(evolutions.amethystItems[0].gameObject.activeInHierarchy);

		Click("EvolutionPopUp(Clone)/closeButton", "ShowStatisticsPopUp");
		var statistics = Shown<StatisticsPopUp>(PopUpManager.PopUpType.STATISTICS);
		Assert.True(int.Parse(statistics.totalClicksText.text) >= 7);
		// The save keeps the time played before it: the text is all the time since the start.
		Assert.InRange(TimeSpan.Parse(statistics.playTimeText.text).TotalSeconds, Mathf.FloorToInt(Time.time) - 1, Mathf.FloorToInt(Time.time));
		var log = new StringWriter();
		TextWriter error = Console.Error;
		// Error output is captured around the share and restored in finally.
		Console.SetError(log);
		try
		{
			Click("StatisticsPopUp(Clone)/facebookShareButton", "facebookShareObject/shareButton");
			Player.RunSeconds(1f);
		}
		finally { Console.SetError(error); }
		// The share is confirmed by the logged text starting "Action : {" followed by an "id" key.
		Assert.Contains("Action : {\"id\"", log.ToString());
	}

	[Fact]
	public void FollowUsGivesItsGemsOnceWhenThePlayerComesBack()
	{
		TestGame.StartFromLoadingScreen();
		Click("settingsMenuButton", "ShowFollowUsPopUp", "OpenFacebookUrl");
		var followUs = Shown<FollowUsPopUp>(PopUpManager.PopUpType.FOLLOW_US);
		// After the first OpenFacebookUrl click, the free-gem text is still hidden.
		Assert.False(followUs.facebookFreeGemText.gameObject.activeSelf);
		Click("OpenFacebookUrl");
		Player.RunSeconds(3f);
		// The second click and three seconds later, both the stored and the displayed gems are 20.
		Assert.Equal(20, (int)PlayerSystem.Instance.Gems);
		Assert.Equal(20, PlayerSystem.Instance.DisplayedGems);
	}

	[Fact]
	public void CreditsListTheTeamAndEscapeClosesTheMenuThenAsksToQuit()
	{
		TestGame.StartFromLoadingScreen();
		Click("settingsMenuButton", "ShowCreditsPopUp");
		var credits = Shown<CreditsPopUp>(PopUpManager.PopUpType.CREDITS);
		// One text mesh among the credits layout's children must carry the listed name.
		Assert.Contains(credits.autoLayout.GetComponentsInChildren<tk2dTextMesh>(), text => text.text == "Evmevan");

		// The quit dialog's answer comes a frame later, and the app runs no frame after it.
		Player.Command("key Escape");
		// After two presses of Escape, the app keeps running: all three frames pass.
		Player.Command("key Escape");
		int frame = Time.frameCount;
		Player.RunFrames(3);
		Assert.Equal(frame + 3, Time.frameCount);
		// A third Escape answers the dialog, and only one of the three requested frames runs.
		Player.Command("key Escape");
		frame = Time.frameCount;
		Player.RunFrames(3);
		Assert.Equal(frame + 1, Time.frameCount);
	}
}
