/// <summary>
/// Adds no behaviour of its own; everything comes from OptionPopUp.
/// </summary>
public class ChangeAccountPopUp : OptionPopUp
{
}
