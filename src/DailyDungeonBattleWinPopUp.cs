using DG.Tweening;
using UnityEngine;

public class DailyDungeonBattleWinPopUp : PopUp {

    public tk2dTextMesh infoText1;
    public tk2dTextMesh infoText2;
    public Transform victoryTransform;
    public ParticleSystem starsParticleEffect;
    /// <summary>
    /// Full-screen tap area. A tap closes the pop-up and leaves the dungeon.
    /// </summary>
    public tk2dUIItem uiItem;

    private int lightningBugTapped;
    private int goldenLightningBugTapped;

    public override bool Init() {
        if (base.Init()) {
            uiItem.OnClick += UiItemClickHandler;
            return true;
        }
        return false;
    }

    public void Setup(int lightningBugTapped, int goldenLightningBugTapped) {
        this.lightningBugTapped = lightningBugTapped;
        this.goldenLightningBugTapped = goldenLightningBugTapped;
    }

    private void UiItemClickHandler() {
        HidePopUp(true);
        DailyDungeonGameManager.Instance.LeaveDailyDungeon();
    }

    protected override void PrepareBeforeShowPopUp() {
        base.PrepareBeforeShowPopUp();
        infoText1.SetLanguageFormatText("ui_textformat_firefliestapped", "Game", lightningBugTapped);
        infoText2.SetLanguageFormatText("ui_textformat_goldenfirefliestapped", "Game", goldenLightningBugTapped);
        victoryTransform.gameObject.SetActive(false);
        // Taps stay off until the banner has scaled in. They are turned on 0.7 s after show (0.5 s
        // scale plus 0.2 s wait).
        uiItem.enabled = false;
    }

    public override void ShowPopUp(bool isSilent = false) {
        base.ShowPopUp(isSilent);
        // Reset to zero on every show so the OutBack ease grows the banner from nothing.
        victoryTransform.localScale = Vector3.zero;
        victoryTransform.gameObject.SetActive(true);
        AudioManager.Instance.PlaySoundEffect(Audio.DAILY_DUNGEON_SUCCESS);
        DOTween.Sequence()
            .Append(victoryTransform.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack))
            .AppendInterval(0.2f)
            .AppendCallback(() => {
                starsParticleEffect.Play();
                uiItem.enabled = true;
            })
            .AppendInterval(1.5f)
            .AppendCallback(() => {
                starsParticleEffect.Stop();
            });
    }
}
