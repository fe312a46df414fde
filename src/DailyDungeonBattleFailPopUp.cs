/// <summary>
/// Shown after losing the daily boss fight. Offers a revive for a watched video ad, or leaving the
/// dungeon.
/// </summary>
public class DailyDungeonBattleFailPopUp : PopUp {

    public tk2dTextMesh infoText1;
    public tk2dTextMesh infoText2;
    public tk2dTextMesh infoText3;
    public SpriteButton leaveButton;
    public SpriteButton fightAgainButton;

    private BigNumber hpRemaining;
    private int lightningBugTapped;
    private int goldenLightningBugTapped;

    public override bool Init() {
        if (base.Init()) {
            leaveButton.OnClick += LeaveButtonClickHandler;
            fightAgainButton.OnClick += FightAgainButtonClickHandler;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Call before showing. PrepareBeforeShowPopUp reads these values into the texts.
    /// </summary>
    public void Setup(BigNumber hpRemaining, int lightningBugTapped, int goldenLightningBugTapped) {
        this.hpRemaining = hpRemaining;
        this.lightningBugTapped = lightningBugTapped;
        this.goldenLightningBugTapped = goldenLightningBugTapped;
    }

    protected override void PrepareBeforeShowPopUp() {
        base.PrepareBeforeShowPopUp();
        infoText1.SetLanguageFormatText("ui_textformat_hpremaining", "Game", NumberUtils.ToGameDisplayString(hpRemaining));
        infoText2.SetLanguageFormatText("ui_textformat_firefliestapped", "Game", lightningBugTapped);
        infoText3.SetLanguageFormatText("ui_textformat_goldenfirefliestapped", "Game", goldenLightningBugTapped);
        fightAgainButton.IsEnabled = true;
        leaveButton.IsEnabled = true;
    }

    private void FightAgainButtonClickHandler() {
        // A revive records a server start time, so it is refused until server time is synced.
        if (!TimeManager.Instance.IsServerTimeSync) {
            PopUpManager.Instance.ShowPopUp(PopUpManager.PopUpType.INTERNET_REQUIRED);
            return;
        }
        // Both buttons stay off while the ad plays so a second ad or a leave can't start. The
        // callback turns them back on whatever the result.
        fightAgainButton.IsEnabled = false;
        leaveButton.IsEnabled = false;
        // Taken before the ad, so the recorded start is the moment of the tap, not when the ad
        // finished.
        var startTime = TimeManager.Instance.ServerUtcTime;
        AdManager.Instance.ShowVideoAds("dungeoncooldown", result => {
            if (result == AdManager.VideoAdResult.SUCCESS) {
                DailyDungeonManager.Instance.RecordStartTime(startTime);
                DailyDungeonGameManager.Instance.TriggerRevive();
                HidePopUp(false);
            } else {
                PopUpManager.Instance.ShowPopUp(PopUpManager.PopUpType.ERROR);
            }
            fightAgainButton.IsEnabled = true;
            leaveButton.IsEnabled = true;
        });
    }

    private void LeaveButtonClickHandler() {
        fightAgainButton.IsEnabled = false;
        leaveButton.IsEnabled = false;
        HidePopUp(false);
        DailyDungeonGameManager.Instance.LeaveDailyDungeon();
    }
}
