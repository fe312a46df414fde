/*
 * Button for the monster gold boost power-up. It shows an inactive group and stays pressable while
 * the boost is off. While the boost is on, it shows an active group with a live countdown,
 * disables itself, and adds a special group at level 2. Power-up activation and deactivation
 * events refresh the state.
 */
using UnityEngine;

public class MonsterGoldBoostButton : SpriteButton
{
    public MonsterGoldBoostSpecialPowerUp powerUp;

    public GameObject activeGroup;
    public GameObject inactiveGroup;

    public tk2dTextMesh timeText;

    public GameObject specialGroup;
    
    protected override void Awake()
    {
        base.Awake();

        // Both groups start hidden, and UpdateButton then shows only the group that matches the
        // power-up's current state.
        activeGroup.SetActive(false);
        inactiveGroup.SetActive(false);
        UpdateButton();

        powerUp.OnActivated += PowerUpActivatedHandler;
        powerUp.OnDeactivated += PowerUpDeactivatedHandler;
    }

    private void Update()
    {
        if (powerUp.IsActive)
        {
            // 3600 seconds is one hour. At or below that the time uses the minutes format, and
            // above it the hour-minutes format. For example, 5400 seconds uses the hour-minutes
            // format.
            if (powerUp.DurationRemaining <= 3600f)
            {
                timeText.SetText(DateTimeEx.SecondsToMinutesString(powerUp.DurationRemaining), false);
            }
            else
            {
                timeText.SetText(DateTimeEx.SecondsToHourMinutesString(powerUp.DurationRemaining), false);
            }
        }
    }

    void PowerUpActivatedHandler()
    {
        UpdateButton();
    }

    void PowerUpDeactivatedHandler()
    {
        UpdateButton();
    }

    void UpdateButton()
    {
        if (powerUp.IsActive)
        {
            activeGroup.SetActive(true);
            inactiveGroup.SetActive(false);
            // Disabled while the boost runs, so the player cannot press it again until
            // deactivation re-enables it.
            IsEnabled = false;
            if (powerUp.level == 2)
            {
                specialGroup.SetActive(true);
            }
            else
            {
                specialGroup.SetActive(false);
            }
        }
        else
        {
            activeGroup.SetActive(false);
            inactiveGroup.SetActive(true);
            IsEnabled = true;
            specialGroup.SetActive(false);
        }
    }
}
