using UnityEngine;

/// <summary>
/// One day cell in the daily reward strip.
/// </summary>
public class DailyDungeonPopUpDayItem : MonoBehaviour {

    public tk2dBaseSprite backgroundSprite;
    public tk2dBaseSprite currentSprite;
    public tk2dBaseSprite rewardSprite;
    public tk2dBaseSprite completedSprite;
    public tk2dTextMesh dayText;
    public tk2dTextMesh rewardAmountText;

    public enum Mode {
        Incomplete,
        Completed,
        Current
    }

    /// <summary>
    /// Completed days are dimmed to 60% alpha. The current-day highlight is shown only in Current
    /// mode and is hidden through alpha, not deactivation.
    /// </summary>
    public void SetActive(Mode mode) {
        switch (mode) {
            case Mode.Incomplete:
            case Mode.Current:
                backgroundSprite.SetAlpha(1);
                rewardSprite.SetAlpha(1);
                dayText.SetAlpha(1);
                rewardAmountText.SetAlpha(1);
                break;
            case Mode.Completed:
                backgroundSprite.SetAlpha(0.6f);
                rewardSprite.SetAlpha(0.6f);
                dayText.SetAlpha(0.6f);
                rewardAmountText.SetAlpha(0.6f);
                break;
        }

        if (mode == Mode.Current) {
            currentSprite.SetAlpha(1);
        } else {
            currentSprite.SetAlpha(0);
        }
    }

    public void UpdateRewardSprite(tk2dSpriteData spriteData) {
        rewardSprite.SetSprite(spriteData);
    }

    public void UpdateRewardAmountText(string amountText) {
        rewardAmountText.SetText(amountText, true);
    }

    public void UpdateDayText(int day) {
        // The day number is inserted into the localized "ui_textformat_day" format.
        dayText.SetText(string.Format(Language.Get("ui_textformat_day", "Game"), day), true);
    }
}
