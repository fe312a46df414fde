/// <summary>
/// The help screen: how the game is played, in the player's language.
/// </summary>
public class HelpPopUp : PopUp
{
	public tk2dTextMesh helpText;

	protected override void PrepareBeforeShowPopUp()
	{
		base.PrepareBeforeShowPopUp();
		helpText.SetText(Language.Get("ui_popup_help_text", "Game"), true);
	}
}
