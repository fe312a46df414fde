public class TournamentLeaveConfirmPopUp : OptionPopUp
{
	/// <summary>
	/// Leaving also closes the tournament pop-up beneath, then this confirmation.
	/// </summary>
	protected override void YesButtonClickHandler()
	{
		base.YesButtonClickHandler();
		MonoSingleton<TournamentManager>.Instance.LeaveTournament();
		MonoSingleton<PopUpManager>.Instance.HidePopUp(PopUpManager.PopUpType.TOURNAMENT);
		HidePopUp();
	}
}
