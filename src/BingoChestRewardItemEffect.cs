/*
 * Reward pop-up for a bingo chest item. It shows an icon with a spinning glow and an amount text,
 * and then waits for a tap on an overlay. The tap shrinks everything, hides the object, turns the
 * back button back on and fires the complete event. Call SetParams and optionally SetDelay before
 * PlayEffect.
 */
using System;
using UnityEngine;
using DG.Tweening;

public class BingoChestRewardItemEffect : VisualEffect
{
	public tk2dUIItem overlay;
	public Transform glowEffectContainer;
	public Transform iconContainer;
	public tk2dSprite iconSprite;
	public tk2dTextMesh multiplyNo;
	
    /// <summary>
    /// Optional start delay in seconds. It stays set across plays until it is changed again.
    /// </summary>
    float delay; 

    private void Awake()
	{
		// Subscribed once per instance, so each tap on the enabled overlay runs StopEffect a
		// single time.
		this.overlay.OnClick += this.OverlayClickHandler;
		// Turns the glow by -30 degrees per second without end. OnDestroy kills this tween.
		this.glowEffectContainer.DORotate(new Vector3(0f, 0f, -30f), 1f, RotateMode.Fast).SetRelative().SetLoops(-1, LoopType.Incremental);
	}

    private void OverlayClickHandler()
    {
        StopEffect();
    }

    public void SetPos(Vector3 pos)
    {
        this.transform.position = pos;
    }

    public void SetParams(Vector3 pos, tk2dSpriteData icon, string amountText) {
        
        this.transform.position = pos;
        this.iconSprite.SetSprite(icon);
        this.multiplyNo.SetText(amountText, true); 
    }

    public void SetDelay(float delay)
    {
        this.delay = delay; 
    }

    public string GetMultiplyFormat(int num)
    {
        // Formats a count as an amount label; for example, 5 gives "x5".
        return String.Format("x{0}", num);
    }

    public override void PlayEffect(Action onCompleteHandler, Action onTriggerHandler)
	{
        base.PlayEffect(onCompleteHandler, onTriggerHandler);
		this.glowEffectContainer.localScale = Vector3.zero;
		this.iconContainer.localScale = Vector3.zero;
        this.multiplyNo.SetAlpha(0f);
		// The overlay and back button stay off while the item pops in, so it can't be dismissed
		// halfway.
		this.overlay.enabled = false;
		UIManager.Instance.IsBackButtonEnabled = false;
		
		var sequence = DOTween.Sequence(); 
        // The delay goes at the very front of the sequence. For example, with a delay of 0.5 the
        // pop-in runs from 0.5s to 0.9s.
        if(delay > 0)
        {
            sequence.PrependInterval(delay);
        }

        // The glow only grows to 0.4 scale. The joined steps end when the longest one does, after
        // 0.4s of text fade, and only then does the overlay accept taps.
        sequence.Append(this.glowEffectContainer.DOScale(0.4f, 0.3f))
        .Join(this.iconContainer.DOScale(1f, 0.3f))
        .Join(DOTweenUtils.DOToAlpha(this.multiplyNo, 1f, 0.4f))
        .AppendCallback(() => 
        {
            this.overlay.enabled = true;
        });

        this.gameObject.SetActive(true);
		// The sound plays at once and doesn't wait for any delay.
		MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.ARTIFACT_BOUGHT, false, 1f);
	}

	public override void StopEffect()
	{
        base.StopEffect(); 
		// Disabling the overlay first stops further taps from starting the shrink again.
		this.overlay.enabled = false;
		// Shrinks and fades over 0.3s. Only then is the back button turned back on and the
		// complete event fired.
		DOTween.Sequence().Append(this.glowEffectContainer.DOScale(0f, 0.3f)).Join(this.iconContainer.DOScale(0f, 0.3f)).Join(DOTweenUtils.DOToAlpha(this.multiplyNo, 0f, 0.3f)).OnComplete(delegate
		{
			base.gameObject.SetActive(false);
			UIManager.Instance.IsBackButtonEnabled = true;
            InvokeCompleteEvent(); 
		});
	}

	private void OnDestroy()
	{
		// Kills the endless rotation tween, which would otherwise keep targeting this transform.
		this.glowEffectContainer.DOKill(false);
	}
}
