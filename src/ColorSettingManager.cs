using UnityEngine;

/// <summary>
/// Holds colors set in the inspector.
/// </summary>
public class ColorSettingManager : MonoSingleton<ColorSettingManager> {

    public Color uiTextCrabFamily1Color;
    public Color uiTextCrabFamily2Color;
    public Color uiTextCrabFamily3Color;
    public Color uiStatHighlightColor;
    public Color uiStatHighlightColor2;
    public Color uiNameColor;
    public Color uiQueenDPSToDmgColor;
    public Color uiWhiteArtifactColor;
    public Color uiPurpleArtifactColor;
    public Color uiGreenArtifactColor;
    public Color uiRedArtifactColor;
    public Color uiOfferHighlightColor;
    public Color uiTournamentLeaderboardItemBackgroundColor;
    public Color uiCurrentTournamentLeaderboardItemBackgroundColor;
    public Color uiTournamentLeaderboardItemProgressColor;
    public Color uiCurrentTournamentLeaderboardItemProgressColor;
    public Color uiSkillTreeCannotLearnColor, uiSkillTreeCanLearnColor, uiSkillTreeHasLearnedColor;

    /// <summary>
    /// Krill, Crab and Lobster map to colors 1 to 3. Any other family gets white.
    /// </summary>
    public Color GetUiTextCrabFamilyColor(Creature.Family family) {
        switch (family) {
            case Creature.Family.Krill:
                return uiTextCrabFamily1Color;
            case Creature.Family.Crab:
                return uiTextCrabFamily2Color;
            case Creature.Family.Lobster:
                return uiTextCrabFamily3Color;
            default:
                return Color.white;
        }
    }

    public enum UIArtifactColor {
        White,
        Purple,
        Green,
        Red
    }

    /// <summary>
    /// White and any unlisted value both return the white artifact color.
    /// </summary>
    public Color GetUiArtifactColor(UIArtifactColor color) {
        switch (color) {
            case UIArtifactColor.Purple:
                return uiPurpleArtifactColor;
            case UIArtifactColor.Green:
                return uiGreenArtifactColor;
            case UIArtifactColor.Red:
                return uiRedArtifactColor;
        }
        return uiWhiteArtifactColor;
    }
}
