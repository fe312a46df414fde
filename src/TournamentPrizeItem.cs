using UnityEngine;

public class TournamentPrizeItem : MonoBehaviour
{
	private const string UNKNOWN_RANK = "?";

	public tk2dTextMesh rankText;

	public tk2dTextMesh trophyText;

	public tk2dTextMesh gemText;

	public tk2dTextMesh crystalText;

	public tk2dTextMesh skillPointText;

	/// <summary>
	/// When true, the label goes on a line below the amount instead of after a space.
	/// </summary>
	public bool isAmountTwoLines;

	/// <summary>
	/// The arguments are {0} amount, {1} label, {2} highlight colour code and {3} white. The amount
	/// is drawn highlighted, then white resets the colour before the label.
	/// </summary>
	private const string AMOUNT_TEXT_FORMAT = "{2}{0}{3} {1}";

	private const string AMOUNT_TEXT_FORMAT_TWOLINE = "{2}{0}{3}\n{1}";

	private const string RANK_STRING_FORMAT = "{0}-{1}";

	public void UpdateRankText(int lowerBound, int upperBound)
	{
		string rankString;
		// If either bound is negative, the rank is unknown. Equal bounds show one number, and
		// otherwise a range is shown, e.g. 4 and 10 give "4-10".
		if (lowerBound < 0 || upperBound < 0)
		{
			rankString = UNKNOWN_RANK;
		}
		else if (lowerBound == upperBound)
		{
			rankString = lowerBound.ToString();
		}
		else
		{
			rankString = string.Format(RANK_STRING_FORMAT, lowerBound.ToString(), upperBound.ToString());
		}
		// Every text field is optional, so a prize row can show only some rewards.
		if (rankText != null)
		{
			rankText.SetText(string.Format(Language.Get("ui_textformat_rank"), rankString), true);
		}
	}

	public void UpdateTrophyText(int amount)
	{
		if (trophyText != null)
		{
			// A negative amount means unknown and shows as "?".
			string amountText = ((amount >= 0) ? amount.ToString() : "?");
			string format = ((!isAmountTwoLines) ? AMOUNT_TEXT_FORMAT : AMOUNT_TEXT_FORMAT_TWOLINE);
			trophyText.SetText(string.Format(format, amountText, Language.Get("ui_text_trophies"), MonoSingleton<ColorSettingManager>.Instance.uiStatHighlightColor.ToTk2dTextColorCode(), Color.white.ToTk2dTextColorCode()), true);
		}
	}

	public void UpdateGemText(int amount)
	{
		if (gemText != null)
		{
			string amountText = ((amount >= 0) ? amount.ToString() : "?");
			string format = ((!isAmountTwoLines) ? AMOUNT_TEXT_FORMAT : AMOUNT_TEXT_FORMAT_TWOLINE);
			gemText.SetText(string.Format(format, amountText, Language.Get("ui_text_gem"), MonoSingleton<ColorSettingManager>.Instance.uiStatHighlightColor.ToTk2dTextColorCode(), Color.white.ToTk2dTextColorCode()), true);
		}
	}

	public void UpdateCrystalText(int amount)
	{
		if (crystalText != null)
		{
			string amountText = ((amount >= 0) ? amount.ToString() : "?");
			string format = ((!isAmountTwoLines) ? AMOUNT_TEXT_FORMAT : AMOUNT_TEXT_FORMAT_TWOLINE);
			crystalText.SetText(string.Format(format, amountText, Language.Get("ui_text_crystal"), MonoSingleton<ColorSettingManager>.Instance.uiStatHighlightColor.ToTk2dTextColorCode(), Color.white.ToTk2dTextColorCode()), true);
		}
	}

	public void UpdateSkillPointText(int amount)
	{
		if (skillPointText != null)
		{
			string amountText = ((amount >= 0) ? amount.ToString() : "?");
			string format = ((!isAmountTwoLines) ? AMOUNT_TEXT_FORMAT : AMOUNT_TEXT_FORMAT_TWOLINE);
			skillPointText.SetText(string.Format(format, amountText, Language.Get("ui_text_skillpoint"), MonoSingleton<ColorSettingManager>.Instance.uiStatHighlightColor.ToTk2dTextColorCode(), Color.white.ToTk2dTextColorCode()), true);
		}
	}
}
