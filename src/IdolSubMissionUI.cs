/*
 * Fills one idol sub-mission row with a localized title, a progress bar, an "x / y" counter and an
 * optional reward. UpdateProgress clamps the display to full once the mission reaches its target
 * and then ignores later updates.
 */
using UnityEngine;

public class IdolSubMissionUI : MonoBehaviour 
{
    const string FORMAT = "{0} / {1}";
    public MissionManager.Objective objective;

    public tk2dLocalizedText titleLocalizedText;
    public tk2dSprite missionIcon;
    public tk2dTextMesh progressText;
    
    public tk2dUIProgressBar progressBar;
    
    [Header ("Reward Section")] 
    public tk2dSprite rewardSprite;
    public tk2dTextMesh rewardText;

    /// <summary>
    /// Latches true once the row shows full progress. Only Start clears it, so a row reused for
    /// another mission after that point stays at full.
    /// </summary>
    bool isMax = false;

    #region MonoBehaviour Callbacks

    void Start()
    {
        isMax = false;
    }

    #endregion
    #region Core Functions

    /// <summary>
    /// The title's format string receives the mission's target count.
    /// </summary>
    public void UpdateMissionTitleText(MissionManager.Mission mission)
    {
        titleLocalizedText.LocalizeTextFormat(mission.Target);
    }

    public void UpdateMissionTitleText(int target)
    {
        titleLocalizedText.LocalizeTextFormat(target);
    }

    public void UpdateProgressBar(float value)
    {
        progressBar.Value = value;
    }

    public void UpdateProgressBarText(string text)
    {
        progressText.SetText(text, true);
    }
    /// <summary>
    /// A null mission changes nothing. Complete missions, or missions with a ratio of 1 or more,
    /// show the full bar and "Target / Target". For example, with a target of 10, a ratio of 0.4
    /// shows "4 / 10", a ratio of 1.2 shows "10 / 10", and a ratio of 0 or below shows "0 / 10".
    /// </summary>
    public void UpdateProgress(MissionManager.Mission mission)
    {
        if (isMax)
        {
            return;
        }
        if (mission != null)
        {
            if (mission.IsTargetComplete || mission.IsMissionComplete)
            {
                UpdateProgressBar(1f);
                UpdateProgressBarText(string.Format(FORMAT, mission.Target, mission.Target));
                isMax = true;
                return;
            }
            float ratio = mission.ProgressRatio;
            if (ratio > 0)
            {
                if (ratio < 1)
                {
                    UpdateProgressBar(mission.ProgressRatio);
                    UpdateProgressBarText(string.Format(FORMAT, mission.CurrentProgress, mission.Target));
                }
                else
                {
                    UpdateProgressBar(1f);
                    UpdateProgressBarText(string.Format(FORMAT, mission.Target, mission.Target));
                    isMax = true;
                }
            }
            else
            {
                UpdateProgressBar(0f);
                UpdateProgressBarText(string.Format(FORMAT, 0, mission.Target));
            }
        }
    }

    public void UpdateRewardText(int number)
    {
        rewardText.SetText(number.ToString(), true);
    }

    public void EnableRewardContents()
    {
        rewardSprite.gameObject.SetActiveWithCheck(true);
        rewardText.gameObject.SetActiveWithCheck(true);
    }

    public void DisableRewardContents()
    {
        rewardSprite.gameObject.SetActiveWithCheck(false);
        rewardText.gameObject.SetActiveWithCheck(false);
    }
    #endregion
}
