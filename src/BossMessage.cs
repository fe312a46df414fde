using DG.Tweening;
using UnityEngine;

public class BossMessage : MonoBehaviour
{
	public	tk2dBaseSprite 		background;
	public	Transform 			bossMessageSpriteTransform;
	
	public void Show()
	{
		// Completes any running sequence first, and its OnComplete deactivates the object.
		// SetActive(true) must come after this, or a repeated Show would leave the banner hidden.
		DOTween.Complete(this);
		background.SetAlpha(0.0f);
		bossMessageSpriteTransform.SetPositionX(1500);
		gameObject.SetActive(true);
		// Runs 2.2 s in total: 0.2 fade-in, 0.4 slide-in, 1.0 hold, 0.4 slide-out and 0.2
		// fade-out. The moves use world X.
		DOTween.Sequence()
				.Append(background.DOToAlpha(0.4f, 0.2f))
				.Append(bossMessageSpriteTransform.DOMoveX(0.0f, 0.4f).SetEase(Ease.InCubic))
				.AppendInterval(1.0f)
				.Append(bossMessageSpriteTransform.DOMoveX(-1500, 0.4f).SetEase(Ease.OutCubic))
				.Append(background.DOToAlpha(0.0f, 0.2f))
				.OnComplete(() => 
				{
					gameObject.SetActive( false );
				})
				.SetId(this);
	}
}
