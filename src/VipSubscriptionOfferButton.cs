using DG.Tweening;
using UnityEngine;

public class VipSubscriptionOfferButton : SpriteButton
{
    public Transform particleSystemContainer;
    public tk2dBaseSprite buttonSprite;
    public tk2dSpriteData normalSpriteData;
    public tk2dSpriteData promotionSpriteData;
    
    protected override void Start()
    {
        base.Start();

        // Relative and incremental, so each loop adds a further -270 degrees per second. Linear
        // ease keeps the speed even, and -1 loops forever.
        particleSystemContainer.DOLocalRotate(new Vector3(0.0f, 0.0f, -270.0f), 1.0f, RotateMode.FastBeyond360).SetRelative().SetEase(Ease.Linear).SetLoops(-1, LoopType.Incremental).SetRecyclable(true);
    }

    private void OnDestroy()
    {
        // The loop never ends by itself, so it must be killed with the button.
        particleSystemContainer.DOKill();
    }

    /// <summary>
    /// Not called from Start, so the sprite changes only when this is called.
    /// </summary>
    public void RefreshSprite()
    {
        if (MonoSingleton<PromotionManager>.Instance.GetIsVIPPackPromoActive())
        {
            buttonSprite.SetSprite(promotionSpriteData);
        }
        else
        {
            buttonSprite.SetSprite(normalSpriteData);
        }
    }
}
