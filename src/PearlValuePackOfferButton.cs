/*
 * Timed offer button for the pearl value pack promotion. Start spins the particle container
 * forever. Enabling the button reads the promotion's remaining time, and Update counts that time
 * down each frame, asking the UI manager to hide the button once it passes zero.
 */
using UnityEngine;
using DG.Tweening;

public class PearlValuePackOfferButton : SpriteButton
{
    public Transform particleSystemContainer;

    private float timeRemaining;
    private bool isCountingDown;

    protected override void Start()
    {
        base.Start();
        // Turns by -270 degrees each second relative to the current angle. Incremental loops with
        // linear easing make the spin continuous and never-ending.
        particleSystemContainer.DOLocalRotate(new Vector3(0,0, -270), 1f, RotateMode.FastBeyond360).SetRelative().SetEase(Ease.Linear).SetLoops(-1, LoopType.Incremental).SetRecyclable(true);
    }

    public override bool IsEnabled
    {
        set
        {
            base.IsEnabled = value;

            // Re-reads the remaining time on every enable, so the countdown restarts from the
            // promotion's current value.
            if (value)
                CheckRemainingTime();
        }
        get
        {
            return base.IsEnabled;
        }
    }

	void Update () 
    {
        if (IsEnabled)
        {
            if (isCountingDown)
            {
                // The check runs before the decrement, so the hide request is sent on every frame
                // after the time drops below zero for as long as the button stays enabled.
                if (timeRemaining < 0)
                {
                    MonoSingleton<UIManager>.Instance.HidePearlValuePackOfferButton(true);
                }
                timeRemaining -= Time.deltaTime;
            }
        }
	}

    void OnDestroy()
    {
        // Kills the endless rotation tween so it stops driving this transform once the object is
        // destroyed.
        particleSystemContainer.DOKill();
    }

    public void CheckRemainingTime()
    {
        if (MonoSingleton<PromotionManager>.Instance.IsPromotionActive("PEARLOFFERPACK"))
        {
            // An inactive promotion stops the countdown instead, so the button is never hidden by
            // time.
            timeRemaining = MonoSingleton<PromotionManager>.Instance.GetPromotionRemainingTime("PEARLOFFERPACK");
            isCountingDown = true;
        }
        else
        {
            isCountingDown = false;
        }
    }
}
