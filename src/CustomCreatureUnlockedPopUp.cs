using DG.Tweening;
using UnityEngine;

/// <summary>
/// Reveal pop-up for the player's custom creature. Closing plays a one-second animation that moves
/// the creature to animationEndPosition before the pop-up hides.
/// </summary>
public class CustomCreatureUnlockedPopUp : PopUp {

    public tk2dBaseSprite blackOverlaySprite;
    public Transform animationEndPosition;
    public CustomCreatureUI customCreatureUI;
    public GameObject[] objectsToHide;

    private Vector3 animationStartPosition;
    private bool isClosing;

    public override bool Init() {
        if (base.Init()) {
            // Captured once here so that every show can put the creature back where the scene
            // placed it, undoing the move made by the close animation.
            animationStartPosition = customCreatureUI.transform.localPosition;
            return true;
        }
        return false;
    }

    protected override void CloseButtonClickHandler() {
        // Ignores repeated close taps during the one-second sequence, which would otherwise start
        // overlapping tweens on the same transform.
        if (isClosing) {
            return;
        }
        isClosing = true;
        for (int i = 0; i < objectsToHide.Length; i++) {
            objectsToHide[i].SetActiveWithCheck(false);
        }
        // First 0.5 s: grow to 5x while fading out. The position jump happens while the creature
        // is invisible. Second 0.5 s: shrink to 1x at the end position while fading in, the
        // overlay fades and a 0.4 s shake runs.
        DOTween.Sequence()
            .Append(this.customCreatureUI.transform.DOScale(new Vector3(5, 5, 1), 0.5f).SetEase(Ease.InQuart))
            .Join(this.customCreatureUI.GetAlphaTween(0, 0.5f).SetEase(Ease.InQuart))
            .AppendCallback(() => this.customCreatureUI.transform.localPosition = this.animationEndPosition.localPosition)
            .Append(this.customCreatureUI.transform.DOScale(Vector3.one, 0.5f).SetEase(Ease.InQuart))
            .Join(this.customCreatureUI.GetAlphaTween(1, 0.5f).SetEase(Ease.InQuart))
            .Join(this.blackOverlaySprite.DOToAlpha(0, 0.5f).SetEase(Ease.InQuart))
            .Join(this.customCreatureUI.transform.DOShakePosition(0.4f, new Vector3(10, 10, 0), 10, 90, false))
            .OnComplete(() => HidePopUp(true));
    }

    protected override void PrepareBeforeShowPopUp() {
        base.PrepareBeforeShowPopUp();
        isClosing = false;
        for (int i = 0; i < objectsToHide.Length; i++) {
            objectsToHide[i].SetActiveWithCheck(true);
        }
        // Without data the creature is not rebuilt, so it keeps whatever it showed before.
        if (CustomCreatureManager.Instance.PlayerCustomCreatureData != null) {
            customCreatureUI.AssembleCustomCreatureUI(CustomCreatureManager.Instance.PlayerCustomCreatureData);
        }
        customCreatureUI.transform.localPosition = animationStartPosition;
        blackOverlaySprite.SetAlpha(0.8f);
    }

    public override void DisableButtons() {
        base.DisableButtons();
        // The close button is hidden, not just disabled, while buttons are off.
        closeButton.gameObject.SetActiveWithCheck(false);
    }

    public override void EnableButtons() {
        base.EnableButtons();
        closeButton.gameObject.SetActiveWithCheck(true);
    }
}
