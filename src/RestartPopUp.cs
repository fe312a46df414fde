using UnityEngine;

/// <summary>
/// Closing this pop-up always restarts the game, after the base close handling runs.
/// </summary>
public class RestartPopUp : PopUp
{
	protected override void CloseButtonClickHandler()
	{
		base.CloseButtonClickHandler ();

		MonoSingleton<GameManager>.Instance.RestartGame ();
	}
}
