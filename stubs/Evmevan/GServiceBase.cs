// Stand-in for the maker's game-service plug-in: the base that each platform's service derives from. Sign-in,
// achievements and the login attempt limit are shared; the platform class does the rest.
using System;
using GooglePlayGames;

public abstract class GServiceBase
{
	protected IAS m_isec = new ISec(GServiceSetting.cloudSaveSecret);
	/// <summary>What to show once a sign-in started for it succeeds: 1 achievements, 2 the leaderboard m_leaderboardId.</summary>
	protected int m_loginAction;
	protected string m_leaderboardId;
	Action<GSCode> m_onLoginReturn;

	public bool isLogined { get; private set; }

	public abstract void setupClient();
	public abstract void showLeaderBoardUI(string _id);
	public abstract void resetAchievement(Action<GSCode> _callback);
	public abstract void logout(Action<GSCode> _callback);
	public abstract void getAuthData(Action<GSCode, string> _callback);
	public abstract void loadCloudData(string _key, Action<GSCode, string> _callback);
	public abstract void saveCloudData(string _slotKey, string _data, Action<GSCode> _callback);

	/// <summary>Signs in; a sign-in that is not forced by the player is silent, and refused (FAIL) past the attempt limit.</summary>
	public void connect(Action<GSCode> _callback, bool _force)
	{
		if (isLogined)
		{
			if (_callback != null) _callback(GSCode.NOERROR);
			return;
		}
		if (!checkMaxAttemptLimit(_force))
		{
			if (_callback != null) _callback(GSCode.FAIL);
			return;
		}
		m_onLoginReturn = _callback;
		NativeCallbacks.Instance.Later(() => PlayGamesPlatform.Instance.Authenticate(onLoginResult, !_force));
	}

	protected virtual bool checkMaxAttemptLimit(bool _force) { return true; }

	protected virtual void onLoginResult(bool _success)
	{
		isLogined = _success;
		Action<GSCode> callback = m_onLoginReturn;
		int action = m_loginAction;
		m_onLoginReturn = null;
		m_loginAction = 0;
		if (callback != null) callback(_success ? GSCode.NOERROR : GSCode.FAIL);
		if (_success && action == 1) showAchievementUI();
		else if (_success && action == 2) showLeaderBoardUI(m_leaderboardId);
	}

	protected void resetLogin()
	{
		isLogined = false;
		m_loginAction = 0;
		m_onLoginReturn = null;
	}

	public string getAccountId() { return isLogined ? PlayGamesPlatform.Instance.GetUserId() : string.Empty; }

	public void reportAchievement(string _id, double _progress, Action<GSCode> _callback)
	{
		if (!isLogined)
		{
			if (_callback != null) _callback(GSCode.NOT_LOGINED);
			return;
		}
		PlayGamesPlatform.Instance.ReportProgress(_id, _progress, (success) =>
		{
			if (_callback != null) _callback(success ? GSCode.SUCCESS : GSCode.FAIL);
		});
	}

	public void showAchievementUI()
	{
		if (isLogined)
			PlayGamesPlatform.Instance.ShowAchievementsUI();
		else
		{
			connect(null, true);
			m_loginAction = 1;
		}
	}
}
