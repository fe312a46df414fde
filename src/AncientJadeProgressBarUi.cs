using UnityEngine;

/// <summary>
/// Jade page progress bar: the monthly level's experience as a bar and as "exp/required", and a
/// badge with the levels gained since they were last collected.
/// </summary>
public class AncientJadeProgressBarUi : MonoBehaviour
{
    public tk2dUIProgressBar progressBar;
    public tk2dTextMesh expText;
    public GameObject newLevelObject;
    public tk2dTextMesh newLevelText;

    public void InitProgressBar()
    {
        MonthlyLevelManager.Instance.OnExpChanged += UpdateProgressBar;
        MonthlyLevelManager.Instance.OnLevelCountChanged += UpdateNewLevels;
        UpdateProgressBar();
        UpdateNewLevels();
    }

    private void OnDestroy()
    {
        if (MonthlyLevelManager.isInstanceReady)
        {
            MonthlyLevelManager.Instance.OnExpChanged -= UpdateProgressBar;
            MonthlyLevelManager.Instance.OnLevelCountChanged -= UpdateNewLevels;
        }
    }

    /// <summary>
    /// Collecting the new levels empties the badge through the manager's count event.
    /// </summary>
    public void ClearNewLevels()
    {
        MonthlyLevelManager.Instance.ClearNewLevelCount();
    }

    private void UpdateProgressBar()
    {
        progressBar.Value = MonthlyLevelManager.Instance.GetExpFraction();
        expText.SetText(string.Format("{0}/{1}", MonthlyLevelManager.Instance.CurrentExp, MonthlyLevelManager.Instance.RequiredExpForNextLevel));
    }

    private void UpdateNewLevels()
    {
        int newLevels = MonthlyLevelManager.Instance.NewLevelCount;
        newLevelObject.SetActiveWithCheck(newLevels > 0);
        newLevelText.SetText(string.Format("+{0}", newLevels));
    }
}
