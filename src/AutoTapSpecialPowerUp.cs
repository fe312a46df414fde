using UnityEngine;

public class AutoTapSpecialPowerUp : PowerUp
{
	public int autoTapsPerSecond;

    protected override void ActivateInternal()
    {
        base.ActivateInternal();
        InputManager.Instance.IsAutoTapEnabled = true;
		// At 5 taps per second, the gap between taps is 0.2 s.
		InputManager.Instance.autoTapCooldown = 1f / autoTapsPerSecond;
    }

	public override void Deactivate ()
	{
		base.Deactivate();
        InputManager.Instance.IsAutoTapEnabled = false;

		AudioManager.Instance.StopLoopSound(LoopAudio.SPECIAL_TAPPER_CRAB_LOOP, 0f);
		EffectsManager.Instance.StopEffect(EffectsManager.Effects.TapperCrab);
	}

    protected override void Update ()
    {
        base.Update ();

        // The loop sound follows a single touch beginning and ending. Deactivate stops it in any
        // case.
        if (IsActive)
        {
            if (Input.touchCount == 1 && Input.touches[0].phase == TouchPhase.Began)
            {
				AudioManager.Instance.PlayLoopSound(LoopAudio.SPECIAL_TAPPER_CRAB_LOOP, 0f);
            }

            if (Input.touchCount == 1 && (Input.touches[0].phase == TouchPhase.Ended || Input.touches[0].phase == TouchPhase.Canceled))
            {
				AudioManager.Instance.StopLoopSound(LoopAudio.SPECIAL_TAPPER_CRAB_LOOP, 0f);
            }
        }
    }
}
