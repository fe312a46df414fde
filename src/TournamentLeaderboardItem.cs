using UnityEngine;
using UnityEngine.UI;

public class TournamentLeaderboardItem : MonoBehaviour
{
	private const string RANK_TEXT_FORMAT = "{0}.";

	private const string PROGRESS_TEXT_FORMAT = "{0}m";

	public tk2dTextMesh rankText;

	public tk2dTextMesh levelText;

	public tk2dTextMesh trophyText;

	public tk2dTextMesh progressText;

	public tk2dBaseSprite backgroundSprite;

	public tk2dBaseSprite progressFrameSprite;

	public Text nameUiText;

	public void UpdateItem(TournamentManager.TournamentRankingData rankingData)
	{
		UpdateRankText(rankingData.rank);
		// Only the current player's row gets the "left" wording, and only once their status is
		// Left.
		if (MonoSingleton<TournamentManager>.Instance.CurrentPlayerStatus == TournamentManager.PlayerStatus.Left && rankingData.isSamePlayer)
		{
			UpdateNameText(string.Format(Language.Get("ui_popup_tournament_textformat_playerleft"), rankingData.playerName));
		}
		else
		{
			UpdateNameText(rankingData.playerName);
		}
		UpdateProgressText(rankingData.progress);
		UpdateColor(rankingData.isSamePlayer);
		UpdateTrophyText(rankingData.trophies);
	}

	public void UpdateRankText(int rank)
	{
		// For example, rank 3 shows as "3.".
		rankText.SetText(string.Format(RANK_TEXT_FORMAT, rank.ToString()), true);
	}

	public void UpdateNameText(string name)
	{
		// The name is written to a Unity UI Text, not a tk2d mesh.
		nameUiText.text = name;
	}

	public void UpdateLevelText(int level)
	{
		if (levelText != null)
		{
			levelText.SetLanguageFormatText("ui_textformat_prestigerank", "Game", level);
		}
	}

	public void UpdateTrophyText(int trophies)
	{
		if (trophyText != null)
		{
			trophyText.SetText(trophies.ToString(), true);
		}
	}

	public void UpdateProgressText(int progress)
	{
		progressText.SetLanguageFormatText("ui_textformat_meter", "Game", progress.ToString());
	}

	/// <summary>
	/// The current player's row gets a separate background and progress frame colour so it stands
	/// out.
	/// </summary>
	public void UpdateColor(bool isPlayer)
	{
		if (isPlayer)
		{
			backgroundSprite.color = MonoSingleton<ColorSettingManager>.Instance.uiCurrentTournamentLeaderboardItemBackgroundColor;
			progressFrameSprite.color = MonoSingleton<ColorSettingManager>.Instance.uiCurrentTournamentLeaderboardItemProgressColor;
		}
		else
		{
			backgroundSprite.color = MonoSingleton<ColorSettingManager>.Instance.uiTournamentLeaderboardItemBackgroundColor;
			progressFrameSprite.color = MonoSingleton<ColorSettingManager>.Instance.uiTournamentLeaderboardItemProgressColor;
		}
	}
}
