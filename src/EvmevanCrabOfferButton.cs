/*
 * Timed offer button for the Evmevan crab pack. Enabling the button reads the offer's remaining
 * time, and Update counts it down, asking the UI manager to hide the button once it passes zero.
 */
using UnityEngine;

public class EvmevanCrabOfferButton : SpriteButton
{
    private float timeRemaining;

    public override bool IsEnabled
    {
        set
        {
            base.IsEnabled = value;
            if (value)
                CheckRemainingTime();
        }
        get
        {
            return base.IsEnabled;
        }
    }

    void Update()
    {
        if (IsEnabled)
        {
            if (timeRemaining < 0)
            {
                MonoSingleton<UIManager>.Instance.HideEvmevanCrabOfferButton(true);
            }
            timeRemaining -= Time.deltaTime;
        }
    }

    public void CheckRemainingTime()
    {
        timeRemaining = PlayerSystem.Instance.EvmevanCrabOfferRemainingTime;
    }
}
