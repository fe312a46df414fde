public class CompensationPopUp : PopUp
{
	/// <summary>
	/// Grants the chest at most once, only to players who lost co-op fragments. The flag is saved
	/// immediately so closing again cannot grant another.
	/// </summary>
	protected override void CloseButtonClickHandler()
	{
		base.CloseButtonClickHandler();
		if (PlayerSystem.Instance.IsPlayerLostCoopFragments && !PlayerSystem.Instance.HasPlayerReceivedCompensation)
		{
			MonoSingleton<CoopManager>.Instance.AddEventChest();
			PlayerSystem.Instance.HasPlayerReceivedCompensation = true;
			MonoSingleton<GameManager>.Instance.SaveGame(true);
			MonoSingleton<EffectsManager>.Instance.PlayEffect(EffectsManager.Effects.Compensation);
		}
	}
}
