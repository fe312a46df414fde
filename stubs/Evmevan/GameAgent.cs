// Stand-in for the maker's game-service agent: sign-in, achievements and leaderboards through the platform's service.
using System;

/// <summary>
/// Forwards each call to a single service, created on first use as GServiceAndroid.
/// </summary>
public class GameAgent : NativeAgent<GameAgent>
{
	GServiceBase service;

	GServiceBase Service { get { return service ?? (service = new GServiceAndroid()); } }

	public static void createInstanceIfNeed() { _ = Instance; }

	public void setupClient() { Service.setupClient(); }
	public void connect(Action<GSCode> callback, bool force) { Service.connect(callback, force); }
	public bool isLogined() { return Service.isLogined; }
	public string getAccountId() { return Service.getAccountId(); }
	public void reportAchievement(string id, double progress, Action<GSCode> callback) { Service.reportAchievement(id, progress, callback); }
	public void showAchievementUI() { Service.showAchievementUI(); }
}
