using System.Collections;
using UnityEngine;

/// <summary>
/// Reports reached achievement tiers to the platform game service, once at start and again whenever
/// an achievement reaches a target.
/// </summary>
public class GameServiceAchievementsHelper : MonoSingleton<GameServiceAchievementsHelper>
{
	private void Start()
	{
		for (int i = 0; i < MonoSingleton<AchievementsManager>.Instance.AchievementList.Count; i++)
		{
			MonoSingleton<AchievementsManager>.Instance.AchievementList[i].OnTargetReached += AchievementTargetReachedHandler;
		}
		// Reports are only sent when logged in with a non-empty account id.
		if (GameAgent.Instance.isLogined() && GameAgent.Instance.getAccountId() != string.Empty)
		{
			StartCoroutine(SubmitAllAchievements());
		}
	}

	private IEnumerator SubmitAllAchievements()
	{
		for (int i = 0; i < MonoSingleton<AchievementsManager>.Instance.AchievementList.Count; i++)
		{
			yield return StartCoroutine(SubmitAchievementStaggered(MonoSingleton<AchievementsManager>.Instance.AchievementList[i]));
			// Reports are paced: 0.5 s between achievements and 0.1 s between tiers.
			yield return new WaitForSeconds(0.5f);
		}
	}

	private void AchievementTargetReachedHandler(Achievement achievement)
	{
		if (GameAgent.Instance.isLogined() && GameAgent.Instance.getAccountId() != string.Empty)
		{
			StartCoroutine(SubmitAchievementStaggered(achievement));
		}
	}

	private IEnumerator SubmitAchievementStaggered(Achievement achievement)
	{
		// Progress is read once, so every tier is checked against the same value.
		double currentAchievementProgress = achievement.CurrentProgress;
		for (int i = 0; i < achievement.Targets.Length; i++)
		{
			// Every tier already met is reported, not only the newest one. Tier ids start at 1, so
			// Targets[0] maps to id 1.
			if (currentAchievementProgress >= achievement.Targets[i])
			{
				GameAgent.Instance.reportAchievement(achievement.GetSocialAchievementId(i + 1), 1.0, null);
				yield return new WaitForSeconds(0.1f);
			}
		}
	}
}
