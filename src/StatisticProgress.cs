using System;

/// <summary>
/// A type of class that keeps an updatable value of progress. Certain values of the 
/// progress type will determine which set of rules this class will follow when updating the progress value.
/// </summary>
[Serializable]
public class StatisticProgress
{
    /// <summary>
    /// Raised only when UpdateProgress accepts a value, and on every ResetProgress. It is never
    /// raised by SetProgress.
    /// </summary>
    public event Action OnProgressUpdated;

    protected StatisticProgressType type;
    protected double progress;

    /// <summary>
    /// Parameterless constructor. Initializes to cumulative progress type.
    /// </summary>
    public StatisticProgress() : this(StatisticProgressType.Cumulative)
    {
    }

    /// <summary>
    /// Constructor to initialize with a predefined progress type.
    /// </summary>
    /// <param name="type">Which progress type will the progress be evaluated.</param>
    public StatisticProgress(StatisticProgressType type)
    {
        this.type = type;
    }

    /// <summary>
    /// The stored value is kept, and only later updates follow the new rule.
    /// </summary>
    public bool ChangeProgressType(StatisticProgressType type)
    {
        this.type = type;
        return true;
    }

    /// <summary>
    /// Will update the progress by evaluating the criteria of the progress type.
    /// </summary>
    /// <param name="newProgress">The new value to assign.</param>
    /// <returns>True if the criteria was met and the number was updated.</returns>
    public bool UpdateProgress(double newProgress)
    {
        bool isUpdated = false;

        switch (type)
        {
            case StatisticProgressType.Cumulative:
                // Cumulative always counts as updated, even when the increment is 0, so the event
                // still fires.
                progress += newProgress;
                isUpdated = true;
                break;
            case StatisticProgressType.Highest:
                // progress starts at 0, so under Highest a negative value is never taken.
                if (newProgress > progress)
                {
                    progress = newProgress;
                    isUpdated = true;
                }
                break;
            case StatisticProgressType.Lowest:
                // Under Lowest, starting at 0 means only values below zero are taken.
                if (newProgress < progress)
                {
                    progress = newProgress;
                    isUpdated = true;
                }
                break;
            case StatisticProgressType.Record:
                // Any change larger than double.Epsilon replaces the value, whatever its
                // direction.
                if (Math.Abs(newProgress - progress) > double.Epsilon)
                {
                    progress = newProgress;
                    isUpdated = true;
                }
                break;
            default:
                break;
        }

        if (isUpdated && OnProgressUpdated != null)
        {
            OnProgressUpdated();
        }

        return isUpdated;
    }

    public void SetProgress(double newProgress)
    {
        progress = newProgress;
    }

    public double GetProgress()
    {
        return progress;
    }

    public void ResetProgress()
    {
        progress = 0;

        // The event fires even when the value was already 0.
        if (OnProgressUpdated != null)
        {
            OnProgressUpdated();
        }
    }
}
