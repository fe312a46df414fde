// Stand-in for the Google Play Games plug-in: the platform signs in as the device's player, and its saved games are
// files in the save folder.
using System;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine;

namespace GooglePlayGames
{
	public class PlayGamesPlatform
	{
		static PlayGamesPlatform instance;
		PlayGamesClientConfiguration configuration;
		string userId;

		public static bool DebugLogEnabled { get; set; }

		public static PlayGamesPlatform Instance { get { return instance ?? (instance = new PlayGamesPlatform()); } }

		public static void InitializeInstance(PlayGamesClientConfiguration configuration) { Instance.configuration = configuration; }

		public static PlayGamesPlatform Activate() { return Instance; }

		/// <summary>Signs in with the device's account (GAME_ACCOUNT names it, else one made for the device). A silent
		/// sign-in succeeds only once the player has signed in on this device, as on a phone.</summary>
		public void Authenticate(Action<bool> callback, bool silent = false)
		{
			if (silent && PlayerPrefs.GetInt("GPG.SignedIn") == 0)
			{
				callback(false);
				return;
			}
			string account = Environment.GetEnvironmentVariable("GAME_ACCOUNT");
			userId = string.IsNullOrEmpty(account) ? PlayerPrefs.GetString("GPG.LocalUserId") : "g-" + account;
			if (userId == "") PlayerPrefs.SetString("GPG.LocalUserId", userId = "g" + System.Random.Shared.NextInt64(10000000000, 99999999999));
			PlayerPrefs.SetInt("GPG.SignedIn", 1);
			if (DebugLogEnabled) Debug.Log("Signed in to the game service as " + userId);
			callback(true);
		}

		public bool IsAuthenticated() { return userId != null; }
		public void SignOut() { userId = null; PlayerPrefs.DeleteKey("GPG.SignedIn"); }
		public string GetUserId() { return userId ?? "0"; }

		public string GetServerAuthCode()
		{
			return IsAuthenticated() && configuration != null && configuration.RequestServerAuthCode ? "local-" + userId : null;
		}

		public ISavedGameClient SavedGame
		{
			get { return IsAuthenticated() && configuration != null && configuration.EnableSavedGames ? new SavedGameFiles() : null; }
		}

		public void ShowLeaderboardUI(string leaderboardId) { Debug.Log("Leaderboard " + leaderboardId); }
		public void ShowAchievementsUI() { Debug.Log("Achievements"); }

		public void ReportProgress(string achievementId, double progress, Action<bool> callback)
		{
			bool done = IsAuthenticated();
			if (done) PlayerPrefs.SetString("GPG.Achievement." + achievementId, progress.ToString(System.Globalization.CultureInfo.InvariantCulture));
			if (callback != null) callback(done);
		}
	}
}
