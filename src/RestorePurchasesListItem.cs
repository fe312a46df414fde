/*
 * Shop row that restores purchases on click. The callback passed to RestorePurchases resyncs the
 * displayed gems, shows the restore-success pop-up, then calls GameManager's promotion check.
 */
using DG.Tweening;
using UnityEngine;

public class RestorePurchasesListItem : MonoBehaviour {
    public SpriteButton restoreButton;

    void Start() {
        restoreButton.OnClick += RestoreButtonClickHandler;
    }

    void RestoreButtonClickHandler() {
        ShopManager.Instance.RestorePurchases(() => {
            PlayerSystem.Instance.SyncDisplayedGems();
            PopUpManager.Instance.ShowPopUp(PopUpManager.PopUpType.RESTORE_SUCCESSFUL);
            GameManager.Instance.CheckEvmevanPackPromotion();
        });
    }
}
