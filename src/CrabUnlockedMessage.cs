using UnityEngine;
using DG.Tweening;

public class CrabUnlockedMessage : MonoBehaviour {

    public tk2dTextMesh messageText;
    public tk2dBaseSprite background;
    public Transform messageTransform;
    public tk2dBaseSprite crabSprite;
    public AnimationCurve easingCurve;

    public void Show(string message, tk2dSpriteData crab)
    {
        this.messageText.SetText(message);
        this.crabSprite.SetSprite(crab);

        // The start state is reset on every call, so each showing begins with the background clear
        // and the message off to the right.
        this.background.SetAlpha(0f);
        this.messageTransform.SetPositionX(2500);
        this.gameObject.SetActive(true);

        // Timeline: the background fades to 0.4 in 0.2 s, and the message slides from x 2500 to
        // -2500 over 3 s. The background then fades out, and the object is hidden after 3.4 s in
        // all.
        DOTween.Sequence()
            .Append(DOTweenUtils.DOToAlpha(this.background, 0.4f, 0.2f))
            .Append(this.messageTransform.DOMoveX(-2500, 3f).SetEase(this.easingCurve))
            .Append(DOTweenUtils.DOToAlpha(this.background, 0f, 0.2f))
            .OnComplete(() => this.gameObject.SetActive(false));
    }

}
