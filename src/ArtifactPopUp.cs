/*
 * Artifact details: SetArtifact must be called before ShowPopUp. Each showing writes the icon,
 * name, description, level and stats, and the relic prices of upgrading and selling. Upgrading
 * pays the next level's relic cost; selling returns the relics the artifact manager regains and
 * closes the pop-up.
 */
using UnityEngine;

public class ArtifactPopUp : PopUp
{
    public tk2dBaseSprite iconSprite;
    public tk2dBaseSprite frameSprite;
    public tk2dBaseSprite nameFrameSprite;
    public tk2dTextMesh nameText;
    public tk2dTextMesh descriptionText;
    public tk2dTextMesh levelText;
    public tk2dTextMesh[] statsText;

    public ToggleSpriteButton upgradeButton;
    public IconText upgradeCostText;
    public SpriteButton sellButton;
    public IconText sellValueText;

    /// <summary>
    /// Set by SetArtifact. UpdateUpgradeButton checks it for null because the relics event is
    /// subscribed in Init and can fire before any artifact is set.
    /// </summary>
    Artifact currentArtifact;

    public void SetArtifact(Artifact artifact)
    {
        currentArtifact = artifact;
    }

    public override bool Init()
    {
        if (base.Init())
        {
            upgradeButton.OnClick += UpgradeButtonClickHandler;
            sellButton.OnClick += SellButtonClickHandler;
            // The displayed relics can change while the pop-up is open, so the button checks
            // affordability again on each change.
            PlayerSystem.Instance.OnDisplayedRelicsUpdated += UpdateUpgradeButton;
            return true;
        }
        return false;
    }

    int UpgradeCost
    {
        // Recomputed on every read from the current level and the artifact's two cost factors, so
        // it always prices the next level.
        get { return FormulaCalculations.CalculateUpgradeArtifactCost(currentArtifact.Level, currentArtifact.CostFactorX, currentArtifact.CostFactorY); }
    }

    protected override void PrepareBeforeShowPopUp()
    {
        base.PrepareBeforeShowPopUp();

        ArtifactSetData.ArtifactFamily family = currentArtifact.parentSet.data.family;
        iconSprite.SetSprite(currentArtifact.Icon);
        frameSprite.SetSprite(MonoSingleton<SpriteSettingManager>.Instance.GetArtifactItemBackgroundSprite(family));
        nameFrameSprite.SetSprite(MonoSingleton<SpriteSettingManager>.Instance.GetArtifactNameFrameSprite(family));
        nameText.SetText(currentArtifact.Name);
        descriptionText.SetText(currentArtifact.Description);
        levelText.SetText(string.Format(Language.Get("ui_textformat_level_colored", "Game"), (int)currentArtifact.Level, MonoSingleton<ColorSettingManager>.Instance.uiStatHighlightColor.ToTk2dTextColorCode(), Color.white.ToTk2dTextColorCode()));

        // Stats beyond the text slots are not shown, and slots beyond the stats are hidden.
        Stat[] stats = currentArtifact.GetStats(true);
        for (int i = 0; i < statsText.Length; i++)
        {
            statsText[i].gameObject.SetActive(stats.HasIndex(i));
            if (stats.HasIndex(i))
            {
                statsText[i].SetText(stats[i].GetDescription(true));
            }
        }

        // The sell value is read fresh from ArtifactManager on each showing, so it reflects the
        // current level.
        sellValueText.SetText(MonoSingleton<ArtifactManager>.Instance.CalculateSellArtifactRelicRegained(currentArtifact).ToString());
        UpdateUpgradeButton();
    }

    /// <summary>
    /// A maxed artifact hides the price and keeps the button disabled.
    /// </summary>
    void UpdateUpgradeButton()
    {
        if (currentArtifact != null)
        {
            upgradeCostText.gameObject.SetActiveWithCheck(!currentArtifact.IsLevelMaxed);
            upgradeCostText.SetText(UpgradeCost.ToString());
            // Affordability is judged against the displayed relics, the count the player sees.
            upgradeButton.IsEnabled = !currentArtifact.IsLevelMaxed && PlayerSystem.Instance.DisplayedRelics >= UpgradeCost;
        }
    }

    void UpgradeButtonClickHandler()
    {
        // The cost is read before upgrading, because UpgradeCost would give the following level's
        // price once the level rises.
        int cost = UpgradeCost;
        // Both the displayed and the real relic counts must cover the cost. For example, a cost of
        // 50 with 60 displayed but 40 real does nothing.
        if (!currentArtifact.IsLevelMaxed && PlayerSystem.Instance.DisplayedRelics >= cost && PlayerSystem.Instance.Relics >= cost)
        {
            // Both counts drop by the same cost so that they stay in step.
            PlayerSystem.Instance.AddRelics(-cost);
            PlayerSystem.Instance.AddDisplayedRelics(-cost);
            MonoSingleton<ArtifactManager>.Instance.UpgradeArtifact(currentArtifact, cost);
            // Running the preparation again redraws the level, stats, sell value and the new
            // upgrade price.
            PrepareBeforeShowPopUp();
        }
    }

    void SellButtonClickHandler()
    {
        // SellArtifact returns the relics to give back; they are added to both counts before the
        // pop-up closes.
        int relics = MonoSingleton<ArtifactManager>.Instance.SellArtifact(currentArtifact);
        PlayerSystem.Instance.AddRelics(relics);
        PlayerSystem.Instance.AddDisplayedRelics(relics);
        HidePopUp();
    }
}
