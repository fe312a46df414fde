using UnityEngine;

/// <summary>
/// One achievement row. Claiming pays NextReward through AddGems; analytics reports it as "Pearl".
/// </summary>
public class AchievementListItem : MonoBehaviour
{
    public tk2dUILayout uiLayout;
    public tk2dTextMesh nameText;
    public tk2dTextMesh descriptionText;
    public ToggleSprite[] starSprites;
    public tk2dUIProgressBar progressBar;
    public tk2dTextMesh progressBarText;
    public SpriteButton claimButton;
    public tk2dTextMesh rewardText;
    public GameObject incompleteGroup;
    public GameObject completedGroup;

    public AlertIcon alertIcon;

    private Achievement currentAchievement;

    private bool isInit;

    void Awake()
    {
        this.Init();
    }

    public void Init()
    {
        if (this.isInit)
        {
            return;
        }

        // This must run at most once, or the click handler would be added twice and one click
        // would pay twice.
        this.claimButton.OnClick += this.ClaimButtonClickHandler;

        MenuPopUp menuPopUp = (MenuPopUp)MonoSingleton<PopUpManager>.Instance.GetPopUp(PopUpManager.PopUpType.MENU);
        // Making this row's badge a child of the menu's achievement badge lights that badge while
        // any row is claimable. The menu popup must already exist when this row wakes.
        menuPopUp.achievementButtonAlertIcon.AddChild(this.alertIcon);

        this.isInit = true;
    }

    void ClaimButtonClickHandler()
    {
        this.Init();

        // Rechecked here because the button state is only refreshed by UpdateProgress.
        if (this.currentAchievement != null && this.currentAchievement.ProgressPercentage >= 1)
        {
            PlayerSystem.Instance.AddGems(this.currentAchievement.NextReward);

            ClaimAchievementGemEffect gemEffect = MonoSingleton<EffectsManager>.Instance.GetSceneEffect(EffectsManager.Effects.Achievement_CollectGem).GetComponent<ClaimAchievementGemEffect>();
            gemEffect.gemAmount = this.currentAchievement.NextReward;
            gemEffect.gemCount = 10;
            MonoSingleton<EffectsManager>.Instance.PlayEffect(EffectsManager.Effects.Achievement_CollectGem, this.claimButton.transform.position + new Vector3(177, -37, -50));
            // CurrentLevel is read before IncreaseLevel, so this is the star about to be lit;
            // UpdateStars lights indices below the level. The level must stay below
            // starSprites.Length.
            MonoSingleton<EffectsManager>.Instance.PlayEffect(EffectsManager.Effects.Achievement_CollectStar, starSprites[this.currentAchievement.CurrentLevel].transform.position);
            MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.COLLECT_ACHIEVEMENT);
            AnalyticsManager.SendResourceEvent(AnalyticsManager.ResourceFlowType.Source, "Pearl", this.currentAchievement.NextReward, "Achievements", this.currentAchievement.ShortKey);

            // Raised only after the reward, effects and analytics, because those read NextReward
            // and CurrentLevel of the level being claimed.
            this.currentAchievement.IncreaseLevel();
            this.UpdateDisplayInfo();
            this.UpdateProgress();
        }
    }

    public void AssignAchievement(Achievement achievement)
    {
        this.Init();

        this.currentAchievement = achievement;
        this.currentAchievement.OnTargetReached += this.AchievementTargetReachedHandler;

        this.UpdateDisplayInfo();
        this.UpdateProgress();
    }

    void AchievementTargetReachedHandler(Achievement achievement)
    {
        this.Init();

        this.UpdateProgress();
    }

    public void UpdateDisplayInfo()
    {
        if (this.currentAchievement != null)
        {
            this.UpdateNameText(this.currentAchievement.Name);
            this.UpdateStars(this.currentAchievement.CurrentLevel);

            // At the last level there is no next target, so the previous one is shown, the
            // completed group replaces the claim UI, and the reward text is left as it was.
            if (this.currentAchievement.HasNextLevel)
            {
                this.UpdateDescriptionText(string.Format(this.currentAchievement.DescriptionFormat, this.currentAchievement.NextTarget.ToGameDisplayString()));
                this.UpdateRewardText(this.currentAchievement.NextReward);
                this.incompleteGroup.SetActive(true);
                this.completedGroup.SetActive(false);
            }
            else
            {
                this.UpdateDescriptionText(string.Format(this.currentAchievement.DescriptionFormat, this.currentAchievement.PreviousTarget.ToGameDisplayString()));

                this.incompleteGroup.SetActive(false);
                this.completedGroup.SetActive(true);
            }
        }
    }

    public void UpdateProgress()
    {
        this.Init();

        if (this.currentAchievement != null)
        {
            float percentage = this.currentAchievement.ProgressPercentage;
            if (percentage < 1)
            {
                this.claimButton.IsEnabled = false;
                this.UpdateProgressBar(this.currentAchievement.ProgressPercentage);
                this.UpdateProgressBarText(string.Format("{0} / {1}", this.currentAchievement.CurrentProgress.ToGameDisplayString(), this.currentAchievement.NextTarget.ToGameDisplayString()));
                this.alertIcon.SetActive(false);
            }
            else
            {
                this.claimButton.IsEnabled = true;
                this.UpdateProgressBar(1);
                this.UpdateProgressBarText(Language.Get("ui_popup_achievements_claim"));
                this.alertIcon.SetActive(true);
            }
        }
    }

    public void UpdateNameText(string name)
    {
        this.nameText.SetText(name);
    }

    public void UpdateDescriptionText(string description)
    {
        this.descriptionText.SetText(description);
    }

    /// <summary>
    /// Lights the first `level` stars: level 2 lights indices 0 and 1; level 0 lights none.
    /// </summary>
    public void UpdateStars(int level)
    {
        for (int i = 0; i < this.starSprites.Length; i++)
        {
            if (level > i)
            {
                this.starSprites[i].IsEnabled = true;
            }
            else
            {
                this.starSprites[i].IsEnabled = false;
            }
        }
    }

    public void UpdateProgressBar(float value)
    {
        this.progressBar.Value = value;
    }

    public void UpdateProgressBarText(string progressText)
    {
        this.progressBarText.SetText(progressText);
    }

    public void UpdateRewardText(int reward)
    {
        this.rewardText.SetText(reward.ToString());
    }
}
