using UnityEngine;

/// <summary>
/// Tournament mission data that adds an icon and a localized description.
/// </summary>
public class TournamentMissionData : MissionData {
    public tk2dSpriteData icon;
    public LocalizedTextData descriptionKey;
}
