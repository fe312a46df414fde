using UnityEngine;

public class CoopSideButton : SpriteButton
{

    public GameObject availableEffectObject;

    protected override void Start()
    {
        base.Start();
        MonoSingleton<PollingHelper>.Instance.OnOneSecondInterval += PollingHelperOneSecondIntervalHandler;
    }

    /// <summary>
    /// Re-reads free-entry availability every second so the effect follows it with no other
    /// trigger.
    /// </summary>
    private void PollingHelperOneSecondIntervalHandler()
    {
        this.SetActive(CoopManager.Instance.IsFreeEntryAvailable);
    }

    /// <summary>
    /// Toggles only the effect object; the button itself stays active.
    /// </summary>
    public void SetActive(bool isActive)
    {
        this.availableEffectObject.SetActiveWithCheck(isActive);
    }
}
