using UnityEngine;

public class TournamentMissionPopUp : PopUp
{
	public tk2dTextMesh missionDescriptionText;

	public tk2dUIProgressBar missionProgressBar;

	public tk2dTextMesh missionProgressText;

	public tk2dTextMesh missionRewardAmountText;

	protected override void PrepareBeforeShowPopUp()
	{
		base.PrepareBeforeShowPopUp();
		// Must only be shown while a tournament mission exists, because TournamentMission is read
		// without a null check.
		MissionManager.Mission tournamentMission = MonoSingleton<MissionManager>.Instance.TournamentMission;
		missionProgressBar.Value = tournamentMission.ProgressRatio;
		// The description's placeholder takes the target here, as the counter beside it shows the
		// progress, as in "3 / 10".
		missionDescriptionText.SetText(string.Format(((TournamentMissionData)tournamentMission.Data).descriptionKey.GetText(), tournamentMission.Target));
		missionProgressText.SetText(string.Format("{0} / {1}", tournamentMission.CurrentProgress, tournamentMission.Target));
		for (int i = 0; i < tournamentMission.Rewards.Length; i++)
		{
			if (tournamentMission.Rewards[i].type == RewardItemData.RewardType.SkillPoint)
			{
				missionRewardAmountText.SetText(tournamentMission.Rewards[i].GetRewardAmount().ToString());
			}
		}
	}
}
