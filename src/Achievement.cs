using UnityEngine;
using System;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// Walks an ascending series of targets. currentLevel is the index of the next target, and
/// targets[currentLevel - 1] is the last one passed. Rewards share that index.
/// </summary>
public class Achievement
{
    public event Action<Achievement> OnTargetReached;

    protected AchievementData data;
    protected AchievementProgressType type;

    /// <summary>
    /// Serves as reference to the statistic progress.
    /// </summary>
    protected StatisticProgress statisticProgress;

    /// <summary>
    /// This latch makes OnTargetReached fire once per crossing. It clears when the level changes or
    /// the progress falls back across the target.
    /// </summary>
    protected bool isTargetReached;
    /// <summary>
    /// Indicates the current level of this achievement.
    /// 0 - Experienced nothing yet.
    /// The level is also used as the index of the next target.
    /// </summary>
    protected int currentLevel;

    #region GETTERS
    public bool IsTargetReached { get { return isTargetReached; } }
    public int CurrentLevel { get { return currentLevel; } }
    public string Name { get { return data.Name; } }
    public string DescriptionFormat { get { return data.DescriptionFormat; } }
    public string ShortKey { get { return data.shortKey; } }

    /// <summary>
    /// Gets the progress of this achievement. If the current target level is not available then return 0.
    /// </summary>
    public float ProgressPercentage { get { if (data.targets.HasIndex(currentLevel)) { if (type == AchievementProgressType.Lower) { return CurrentProgress <= NextTarget ? 1f : Convert.ToSingle(NextTarget / CurrentProgress); } return Convert.ToSingle(Math.Min(CurrentProgress / NextTarget, 1)); } else { return 0f; } } }
    /// <summary>
    /// Gets the current value of this achievement.
    /// </summary>
    public double CurrentProgress { get { return statisticProgress.GetProgress(); } }
    public double[] Targets { get { return data.targets; } }
    /// <summary>
    /// Gets the previous milestone in the series.
    /// </summary>
    public double PreviousTarget { get { return data.targets[currentLevel - 1]; } }
    /// <summary>
    /// Gets the next milestone in the series.
    /// </summary>
    public double NextTarget
    {
        get
        {
            if (data.targets.HasIndex(currentLevel))
            {
                return data.targets[currentLevel];
            }
            else
            {
                // With no target left, a Higher comparison can never be met.
                return double.MaxValue;
            }
        }
    }
    /// <summary>
    /// Gets the corresponding reward of the next target. If it is out of bounds, returns 0.
    /// </summary>
    public int NextReward { get { if (data.obscuredRewards.HasIndex(currentLevel)) { return data.obscuredRewards[currentLevel]; } else { return 0; } } }
    /// <summary>
    /// Returns true if there is an available target and reward available.
    /// </summary>
    public bool HasNextLevel { get { if (data.targets.HasIndex(currentLevel) && data.obscuredRewards.HasIndex(currentLevel)) { return true; } else { return false; } } }
    #endregion

    public Achievement(AchievementData data)
    {
        this.data = data;
        type = data.achievementProgressType;
    }

    /// <summary>
    /// Will assign a StatisticProgress instance to this script.
    /// </summary>
    public void AssignStatisticProgress(StatisticProgress statisticProgress)
    {
        // Unsubscribing first stops the old statistic from driving this achievement. It also
        // prevents a double subscription when the same instance is assigned again.
        if (this.statisticProgress != null)
        {
            this.statisticProgress.OnProgressUpdated -= StatisticProgressUpdatedHandler;
        }

        this.statisticProgress = statisticProgress;

        if (this.statisticProgress != null)
        {
            this.statisticProgress.OnProgressUpdated += StatisticProgressUpdatedHandler;
        }
    }

    private void StatisticProgressUpdatedHandler()
    {
        CheckTarget();
    }

    private void CheckTarget()
    {
        // Once currentLevel is past the last target, nothing fires.
        if (!data.targets.HasIndex(currentLevel))
        {
            return;
        }

        if (type == AchievementProgressType.Higher)
        {
            if (statisticProgress.GetProgress() >= NextTarget)
            {
                if (!isTargetReached)
                {
                    isTargetReached = true;

                    if (OnTargetReached != null)
                    {
                        OnTargetReached(this);
                    }
                }
            }
            else
            {
                // Dropping back below the target re-arms the latch, so a later rise raises the
                // event again.
                isTargetReached = false;
            }
        }
        else if (type == AchievementProgressType.Lower)
        {
            // Lower achievements are met when the statistic is at or below the target.
            if (statisticProgress.GetProgress() <= NextTarget)
            {
                if (!isTargetReached)
                {
                    isTargetReached = true;

                    if (OnTargetReached != null)
                    {
                        OnTargetReached(this);
                    }
                }
            }
            else
            {
                isTargetReached = false;
            }
        }
    }

    public void IncreaseLevel()
    {
        // There is no upper bound check here. CheckTarget below treats an out-of-range level as
        // finished.
        currentLevel++;

        isTargetReached = false;

        // The check runs at once, so an overshoot chains. For example, progress 500 with targets
        // 100 and 300 raises the event again at level 1.
        CheckTarget();
    }

    public void SetLevel(int level)
    {
        // update the level
        currentLevel = level;

        // The latch is cleared so the check below can raise the event for the new level.
        isTargetReached = false;

        CheckTarget();
    }

    /// <summary>
    /// The level here is 1-based: level 1 maps to ids[0]. An out-of-range level gives an empty
    /// string.
    /// </summary>
    public string GetSocialAchievementId(int level)
    {
        var ids = data.googlePlayId;

        if (ids.HasIndex(level - 1))
        {
            return ids[level - 1];
        }
        else
        {
            return string.Empty;
        }
    }

    /// <summary>
    /// Unlike SetLevel, this runs no check and raises no event.
    /// </summary>
    public void Reset()
    {
        isTargetReached = false;
        currentLevel = 0;
    }

    /// <summary>
    /// The level here is 0-based, like currentLevel, so level 0 is the reward for targets[0]. Out
    /// of range gives 0.
    /// </summary>
    public int GetReward(int level)
    {
        if (data.obscuredRewards.HasIndex(level))
        {
            return data.obscuredRewards[level];
        }

        return 0;
    }
}

public enum AchievementProgressType
{
    Higher,
    Lower
}
