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
		missionProgressBar.Value = MonoSingleton<MissionManager>.Instance.TournamentMission.ProgressRatio;
	}
}
