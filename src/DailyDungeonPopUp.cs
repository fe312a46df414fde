using UnityEngine;

/// <summary>
/// Daily boss pop-up: a strip of day rewards, the boss health, and a bottom area that switches
/// between available, cooldown, next-day and connection-error states.
/// </summary>
public class DailyDungeonPopUp : PopUp {

    public tk2dTextMesh tomorrowTimeText;
    public tk2dTextMesh cooldownTimeText;
    public SpriteButton fightButton;
    public SpriteButton watchAdButton;
    public DailyDungeonPopUpDayItem[] items;

    public GameObject cooldownGroupObject;
    public GameObject tomorrowGroupObject;
    public GameObject availableGroupObject;
    public GameObject connectionErrorGroupObject;
    public tk2dUIProgressBar monsterHealthBar;
    public tk2dTextMesh monsterHealthText;

    private float cooldownTimeRemaining;
    private float tomorrowTimeRemaining;

    public override bool Init() {
        if (base.Init()) {
            // Item i shows day i + 1, and rewards are looked up by that same 1-based day.
            for (int i = 0; i < items.Length; i++) {
                var reward = DailyDungeonManager.Instance.GetReward(i + 1);
                items[i].UpdateDayText(i + 1);
                items[i].UpdateRewardSprite(SpriteSettingManager.Instance.GetSpriteByDailyDungeonRewardType(reward.type));
                items[i].UpdateRewardAmountText("x" + reward.amount);
            }
            fightButton.OnClick += FightButtonClickHandler;
            watchAdButton.OnClick += WatchAdButtonClickHandler;
            return true;
        }
        return false;
    }

    protected override void PrepareBeforeShowPopUp() {
        base.PrepareBeforeShowPopUp();
        // Times come from server UTC, but "tomorrow" means the player's local midnight, so the
        // local offset is applied.
        var localOffset = System.TimeZone.CurrentTimeZone.GetUtcOffset(System.DateTime.Now);
        // The cooldown ends 1800 s after LastFightDate. Example: last fight 10:00, server now
        // 10:20, gives 600 s. It is negative once the cooldown has passed.
        cooldownTimeRemaining = System.Convert.ToSingle(DailyDungeonManager.Instance.LastFightDate.AddSeconds(DailyDungeonManager.BATTLE_COOLDOWN).Subtract(TimeManager.Instance.ServerUtcTime).TotalSeconds);
        // Seconds until the next local midnight: shift server UTC to local time, take the next
        // day's start, subtract the shifted time. Local 22:30 gives 5400 s.
        tomorrowTimeRemaining = System.Convert.ToSingle(TimeManager.Instance.ServerUtcTime.Add(localOffset).Date.AddDays(1).Subtract(TimeManager.Instance.ServerUtcTime.Add(localOffset)).TotalSeconds);
        var monsterHealth = DailyDungeonManager.Instance.BossCurrentHealth;
        // Fraction of full health, where full health is computed for day CurrentDay + 1.
        monsterHealthBar.Value = (monsterHealth / FormulaCalculations.CalculateMonsterHealth(DailyDungeonManager.Instance.CurrentDay + 1, Monster.Type.DailyBoss)).ToFloat();
        monsterHealthText.SetText(string.Format(Language.Get("ui_textformat_hp", "Game"), NumberUtils.ToGameDisplayString(monsterHealth)), false);

        var completedIndex = DailyDungeonManager.Instance.CurrentDay;
        // Day 0 with the boss defeated is treated as a finished week, so all seven days show as
        // completed.
        if (completedIndex == 0 && DailyDungeonManager.Instance.IsBossDefeated) {
            completedIndex = 7;
        }
        for (int i = 0; i < items.Length; i++) {
            if (i < completedIndex) {
                items[i].SetActive(DailyDungeonPopUpDayItem.Mode.Completed);
            } else if (i == completedIndex && !DailyDungeonManager.Instance.IsBossDefeated) {
                items[i].SetActive(DailyDungeonPopUpDayItem.Mode.Current);
            } else {
                items[i].SetActive(DailyDungeonPopUpDayItem.Mode.Incomplete);
            }
        }
        UpdateBottomView();
    }

    private void FightButtonClickHandler() {
        if (!TimeManager.Instance.IsServerTimeSync) {
            UpdateBottomView(); //returning player need to reset their state
            PopUpManager.Instance.ShowPopUp(PopUpManager.PopUpType.INTERNET_REQUIRED);
            return;
        }

        // Availability is checked again at tap time, because the shown view can be stale between
        // refreshes.
        if (DailyDungeonManager.Instance.IsAvailable) {
            DailyDungeonManager.Instance.RecordStartTime(TimeManager.Instance.ServerUtcTime);            
            GameManager.Instance.FightDailyDungeon();
            HidePopUp(false);
        } else {
            UpdateBottomView();
            PopUpManager.Instance.ShowPopUp(PopUpManager.PopUpType.ERROR);
        }
    }

    private void WatchAdButtonClickHandler() {
        if (!TimeManager.Instance.IsServerTimeSync) {
            UpdateBottomView(); //returning player need to reset their state
            PopUpManager.Instance.ShowPopUp(PopUpManager.PopUpType.INTERNET_REQUIRED);
            return;
        }

        watchAdButton.IsEnabled = false;
        var startTime = TimeManager.Instance.ServerUtcTime;
        AdManager.Instance.ShowVideoAds("dungeoncooldown", result => {
            if (result == AdManager.VideoAdResult.SUCCESS) {
                DailyDungeonManager.Instance.RecordStartTime(startTime);
                GameManager.Instance.FightDailyDungeon();
                HidePopUp(false);
            } else {
                PopUpManager.Instance.ShowPopUp(PopUpManager.PopUpType.ERROR);
            }
            watchAdButton.IsEnabled = true;
        });
    }

    /// <summary>
    /// Both timers count down locally by frame time, and the server is not asked again. Once either
    /// timer reaches zero, the bottom view is refreshed on every following frame.
    /// </summary>
    private void Update() {
        cooldownTimeText.SetText(DateTimeEx.SecondsToHourMinutesString(cooldownTimeRemaining), true);
        tomorrowTimeText.SetText(DateTimeEx.SecondsToHourMinutesString(tomorrowTimeRemaining), true);
        if (cooldownTimeRemaining <= 0 || tomorrowTimeRemaining <= 0) {
            UpdateBottomView();
        }
        cooldownTimeRemaining -= Time.deltaTime;
        tomorrowTimeRemaining -= Time.deltaTime;
    }

    /// <summary>
    /// Exactly one group is active, chosen in this order: no server sync, available, boss defeated
    /// (wait for tomorrow), otherwise cooldown with the ad offer.
    /// </summary>
    private void UpdateBottomView() {
        if (!TimeManager.Instance.IsServerTimeSync) {
            connectionErrorGroupObject.SetActiveWithCheck(true);
            availableGroupObject.SetActiveWithCheck(false);
            cooldownGroupObject.SetActiveWithCheck(false);
            tomorrowGroupObject.SetActiveWithCheck(false);
            fightButton.gameObject.SetActiveWithCheck(true);
            watchAdButton.gameObject.SetActiveWithCheck(false); //cannot watch ad when got internet error, for next time if they got internet
            monsterHealthBar.gameObject.SetActiveWithCheck(false);
        } else if (DailyDungeonManager.Instance.IsAvailable) {
            availableGroupObject.SetActiveWithCheck(true);
            cooldownGroupObject.SetActiveWithCheck(false);
            tomorrowGroupObject.SetActiveWithCheck(false);
            connectionErrorGroupObject.SetActiveWithCheck(false);
            fightButton.gameObject.SetActiveWithCheck(true);
            watchAdButton.gameObject.SetActiveWithCheck(false); //cooldown 0 but still cannot watch ad, safety check
            monsterHealthBar.gameObject.SetActiveWithCheck(true);
        } else if (DailyDungeonManager.Instance.IsBossDefeated) {
            tomorrowGroupObject.SetActiveWithCheck(true);
            availableGroupObject.SetActiveWithCheck(false);
            cooldownGroupObject.SetActiveWithCheck(false);
            connectionErrorGroupObject.SetActiveWithCheck(false);
            fightButton.gameObject.SetActiveWithCheck(false);
            watchAdButton.gameObject.SetActiveWithCheck(false);
            monsterHealthBar.gameObject.SetActiveWithCheck(false);
        } else {
            cooldownGroupObject.SetActiveWithCheck(true);
            tomorrowGroupObject.SetActiveWithCheck(false);
            availableGroupObject.SetActiveWithCheck(false);
            connectionErrorGroupObject.SetActiveWithCheck(false);
            fightButton.gameObject.SetActiveWithCheck(false);
            watchAdButton.gameObject.SetActiveWithCheck(true);
            monsterHealthBar.gameObject.SetActiveWithCheck(true);
        }
    }
}
