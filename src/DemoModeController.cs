using UnityEngine;
using UnityEngine.SceneManagement;

public class DemoModeController : MonoBehaviour
{

    private const int TRIGGER_ON_COUNT = 8;

    public tk2dUIItem trigger;
    public ShopMenuList shopMenuList;

    public bool forceTurnOnDemoMode;

    private float lastTriggerClickTime;
    private int triggerClickCount;

    public static bool IsDemoMode
    {
        get
        {
            // The flag is stored in PlayerPrefs, so it persists between sessions, and only the
            // value 1 counts.
            return PlayerPrefs.GetInt("DEMO_MODE_ON", 0) == 1;
        }
    }

    void Awake()
    {
        Destroy(gameObject);
        
        if (forceTurnOnDemoMode)
        {
            TurnOnDemoMode();
        }

        if (trigger != null)
        {
            trigger.OnClick += TriggerClickHandler;
        }
    }

    void Update()
    {
        // The count resets when more than 1 s passes after the last tap, so each of the 8 taps
        // must follow the previous one within a second.
        if (lastTriggerClickTime + 1.0f < Time.time)
        {
            triggerClickCount = 0;
        }
    }

    private void TriggerClickHandler()
    {
        triggerClickCount++;
        lastTriggerClickTime = Time.time;

        // Taps beyond the eighth set the flag again.
        if (triggerClickCount >= TRIGGER_ON_COUNT)
        {
            TurnOnDemoMode();
        }
    }

    private void TurnOnDemoMode()
    {
        PlayerPrefs.SetInt("DEMO_MODE_ON", 1);
    }

    public void TurnOffDemoMode()
    {
        PlayerPrefs.SetInt("DEMO_MODE_ON", 0);

        SceneManager.LoadScene("Blank");
    }
}
