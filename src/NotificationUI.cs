/*
 * Notification settings row that mirrors the notification manager's tournament notification flag.
 * Init builds the on and off labels, subscribes to the button click and syncs the toggle. Each
 * click flips the stored flag and then redraws the toggle and the toggle sprite from that flag.
 */
using UnityEngine;

public class NotificationUI : MonoBehaviour
{
    public tk2dTextMesh onText;
    public tk2dTextMesh offText;
    public tk2dUIToggleButton tk2dToggle;
    public SpriteButton button;
    public ToggleSprite toggleSprite;

    bool on;

    readonly string format = "{0}    {1}";
    readonly string titleKey = "ui_text_notifications";

    #region Init
    public void Init()
    {
        InitLocalText();
        button.OnClick += OnClickButtonHandler;

        // The toggle takes the stored setting only when a manager instance exists. Otherwise it
        // keeps its scene value until UpdateUI runs.
        if (MonoSingleton<NotificationManager>.Instance != null)
        {
            tk2dToggle.IsOn = MonoSingleton<NotificationManager>.Instance.IsTournamentNotificationEnabled;
        }

        UpdateUI();
    }

    public void InitLocalText()
    {
        // Each label is the localized title, four spaces, and then the localized "on" or "off"
        // word.
        string title = Language.Get(this.titleKey, "Game");
        if (onText != null)
            onText.text = string.Format(format, title, Language.Get("ui_text_on", "Game"));
        if (offText != null)
            offText.text = string.Format(format, title, Language.Get("ui_text_off", "Game"));
    }
    #endregion

    #region Core
    public void OnClickButtonHandler()
    {
        // Flips the stored setting first, so UpdateUI reads the new value.
        MonoSingleton<NotificationManager>.Instance.IsTournamentNotificationEnabled = !MonoSingleton<NotificationManager>.Instance.IsTournamentNotificationEnabled;
        UpdateUI();
    }

    public void UpdateUI()
    {
        on = MonoSingleton<NotificationManager>.Instance.IsTournamentNotificationEnabled;
        // Assigns IsOn only when it differs, which avoids setting the toggle again to the value it
        // already has.
        if (tk2dToggle.IsOn != on)
            tk2dToggle.IsOn = on;
        ToggleSprite(on);
    }
    #endregion

    #region Toggle
    void ToggleSprite(bool value)
    {
        toggleSprite.IsEnabled = value;
    }
    #endregion
}
