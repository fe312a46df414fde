using UnityEngine;

/// <summary>
/// Notification settings, kept in PlayerPrefs across runs.
/// </summary>
public class NotificationManager : MonoSingleton<NotificationManager>
{
	private const string TOURNAMENT_NOTIFICATION_KEY = "TournamentNotificationEnabled";

	public bool IsTournamentNotificationEnabled
	{
		get { return PlayerPrefs.GetInt(TOURNAMENT_NOTIFICATION_KEY, 1) == 1; }
		set { PlayerPrefs.SetInt(TOURNAMENT_NOTIFICATION_KEY, value ? 1 : 0); }
	}
}
