using UnityEngine;

public class DailyDungeonSideButton : SpriteButton
{
    public GameObject incompleteObject;
    public GameObject availableEffectObject;
    public GameObject completedObject;

    protected override void Start()
    {
        base.Start();
        MonoSingleton<PollingHelper>.Instance.OnOneSecondInterval += PollingHelperOneSecondIntervalHandler;
    }

    /// <summary>
    /// Priority order: without server time sync the dungeon shows as not available, whatever its
    /// state. After that, available wins over completed, and anything else counts as not available.
    /// </summary>
    private void PollingHelperOneSecondIntervalHandler()
    {
        if (MonoSingleton<TimeManager>.Instance.IsServerTimeSync == false)
        {
            this.SetStatusNotAvailable();
        }
        else if (DailyDungeonManager.Instance.IsAvailable == true)
        {
            this.SetStatusAvailable();
        }
        else if (DailyDungeonManager.Instance.IsBossDefeated == true)
        {
            this.SetStatusCompleted();
        }
        else
        {
            this.SetStatusNotAvailable();
        }
    }

    public void SetStatusAvailable()
    {
        this.incompleteObject.SetActiveWithCheck(true);
        this.completedObject.SetActiveWithCheck(false);
        this.availableEffectObject.SetActiveWithCheck(true);
    }

    public void SetStatusNotAvailable()
    {
        this.incompleteObject.SetActiveWithCheck(true);
        this.completedObject.SetActiveWithCheck(false);
        this.availableEffectObject.SetActiveWithCheck(false);
    }

    public void SetStatusCompleted()
    {
        this.incompleteObject.SetActiveWithCheck(false);
        this.completedObject.SetActiveWithCheck(true);
        this.availableEffectObject.SetActiveWithCheck(false);
    }
}
