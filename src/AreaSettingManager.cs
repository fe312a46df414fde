using System.Collections;
using UnityEngine;


public class AreaSettingManager : MonoSingleton<AreaSettingManager>
{
    public AreaSetting[] startingAreaSettings;
    public AreaSetting[] allAreaSettings;

    public AreaSetting CurrentAreaSetting
    {
        get
        {
            return currentAreaSetting;
        }
    }

    private AreaSetting previousAreaSetting;
    private AreaSetting currentAreaSetting;
    private AreaSetting nextAreaSetting;

    /// <summary>
    /// Shifts current to previous and sets the preload area as next, just like LoadAreaSetting.
    /// </summary>
    public IEnumerator LoadAsyncCoroutine(AreaSetting areaSetting, AreaSetting preloadAreaSetting = null)
    {
        Debug.Log("Loading AreaSettingManager...");

        this.previousAreaSetting = this.currentAreaSetting;
        this.currentAreaSetting = areaSetting;
        this.nextAreaSetting = preloadAreaSetting;

        yield return StartCoroutine(MonsterSystem.Instance.LoadAreaMonsterAsyncCoroutine(this, areaSetting, preloadAreaSetting));

        if (MonoSingleton<BackgroundManager>.isInstanceReady)
        {
            yield return StartCoroutine(MonoSingleton<BackgroundManager>.Instance.LoadAsyncCoroutine(areaSetting.background));
        }
    }

    public AreaSetting LoadNextArea()
    {
        AreaSetting nextArea = null;
        if (nextAreaSetting != null)
        {
            nextArea = nextAreaSetting;
        }
        else
        {
            // Rerolls until the area differs from both the current and the previous one. saveIndex
            // stores the random pick so it can be restored on load.
            do
            {
                nextArea = GetAreaSettingByProgress((int)PlayerSystem.Instance.Progress + 1, true, false);
            } while (nextArea == currentAreaSetting || nextArea == previousAreaSetting);
        }

        // Preloads the area for 51 m ahead. It must differ from the current area and the one being
        // loaded, and it never overwrites the saved index.
        do
        {
            nextAreaSetting = GetAreaSettingByProgress((int)PlayerSystem.Instance.Progress + 51, false, false);
        } while (nextAreaSetting == currentAreaSetting || nextAreaSetting == nextArea);

        LoadAreaSetting(nextArea, nextAreaSetting);
        return nextArea;
    }

    public void LoadAreaSetting(AreaSetting areaSetting, AreaSetting preloadAreaSetting = null)
    {
        this.previousAreaSetting = this.currentAreaSetting;
        this.currentAreaSetting = areaSetting;
        this.nextAreaSetting = preloadAreaSetting;

        MonsterSystem.Instance.LoadAreaMonster(this, areaSetting, preloadAreaSetting);

        if (MonoSingleton<BackgroundManager>.isInstanceReady)
        {
            MonoSingleton<BackgroundManager>.Instance.LoadBackground(areaSetting.background);
        }
    }

    public AreaSetting GetAreaSettingByProgress(int progress, bool saveIndex = false, bool isLoading = false)
    {
        // Starting areas cover 50 m each. With 4 of them, progress 1-50 uses index 0, 51-100 uses
        // 1, and 151-200 uses 3. Progress 0 or below uses 0.
        if (progress <= this.startingAreaSettings.Length * 50)
        {
            return this.startingAreaSettings[Mathf.Max(progress - 1, 0) / 50];
        }
        else
        {
            // When loading, the saved random index is reused only if HasIndex accepts it for
            // allAreaSettings.
            if (isLoading && this.allAreaSettings.HasIndex(PlayerSystem.Instance.SavedAreaSettingIndex))
            {
                return this.allAreaSettings[PlayerSystem.Instance.SavedAreaSettingIndex];
            }
            
            int areaSettingIndex = UnityEngine.Random.Range(0, this.allAreaSettings.Length);

            if (saveIndex)
            {
                PlayerSystem.Instance.SavedAreaSettingIndex = areaSettingIndex;
            }

            return this.allAreaSettings[areaSettingIndex];
        }
    }

    public void ResetPreviousAreaSetting()
    {
        this.previousAreaSetting = null;
    }

    public void PrestigeReset()
    {
        this.previousAreaSetting = null;
        this.currentAreaSetting = null;
        this.nextAreaSetting = null;
    }
}
