using UnityEngine;
using System;
using DG.Tweening;

/// <summary>
/// Row for the watch-ad mission. Claiming grants its rewards and launches one particle per crystal.
/// </summary>
public class AdsAchievementListItem : MonoBehaviour
{
    public tk2dUIProgressBar progressBar;
    public tk2dTextMesh progressBarText;
    public SpriteButton claimButton;
    public AlertIcon alertIcon;

    private bool isInit;
    private float explosionForce = 1300;
    private float explosionForceVariance = 400;
    private float startAngle = -60;
    private float endAngle = 60;

    /// <summary>
    /// No Unity callback calls this. It first runs on the first UpdateProgress or click.
    /// </summary>
    public void Init()
    {
        if (this.isInit)
        {
            return;
        }

        this.claimButton.OnClick += this.ClaimButtonClickHandler;

        MenuPopUp menuPopUp = (MenuPopUp)MonoSingleton<PopUpManager>.Instance.GetPopUp(PopUpManager.PopUpType.MENU);
        menuPopUp.achievementButtonAlertIcon.AddChild(this.alertIcon);

        MonoSingleton<MissionManager>.Instance.WatchAdMission.OnTargetComplete += this.MissionManagerWatchAdTargetCompleteHandler;

        // Set before UpdateProgress, because UpdateProgress calls Init again and would otherwise
        // recurse.
        this.isInit = true;

        this.UpdateProgress();
    }

    void MissionManagerWatchAdTargetCompleteHandler()
    {
        this.UpdateProgress();
    }

    void ClaimButtonClickHandler()
    {
        this.Init();

        if (MonoSingleton<MissionManager>.Instance.WatchAdMission.IsTargetComplete)
        {
            // Starts empty, so no particles are launched when no reward is a crystal.
            CrystalData[] crystalRewards = new CrystalData[0];

            for (int i = 0; i < MonoSingleton<MissionManager>.Instance.WatchAdMission.Rewards.Length; i++)
            {
                RewardData rewardData = MonoSingleton<RewardManager>.Instance.GiveReward(MonoSingleton<MissionManager>.Instance.WatchAdMission.Rewards[i]);
                if (rewardData.type == RewardItemData.RewardType.Crystal)
                {
                    // Replaced rather than appended, so if several rewards are crystals only the
                    // last one's list gets particles.
                    crystalRewards = (rewardData as CrystalRewardData).crystalDataList;
                }
            }

            for (int i = 0; i < crystalRewards.Length; i++)
            {
                GameObject currentCrystalDropGameObject = MonoSingleton<ObjectPoolManager>.Instance.GetPool("CrystalParticle").RequestObject();
                CrystalParticle crystalParticle = currentCrystalDropGameObject.GetComponent<CrystalParticle>();
                ExplosionParticle particle = crystalParticle.explosionParticle;

                crystalParticle.SetCrystal(crystalRewards[i]);
                particle.transform.position = this.progressBarText.transform.position;
                particle.transform.SetPositionZ(-300f);
                particle.SetTarget(MonoSingleton<UIManager>.Instance.settingsMenuButton.transform);

                // Random direction within 60 degrees either side of straight up.
                Quaternion quaternion = Quaternion.AngleAxis(UnityEngine.Random.Range(startAngle, endAngle), Vector3.forward);
                Vector3 direction = quaternion * Vector3.up;
                // Force is 1300 / 2 = 650, plus or minus 400 / 2 = 200, so between 450 and 850.
                particle.SetExplosion(direction, explosionForce / 2f + UnityEngine.Random.Range(-explosionForceVariance / 2f, explosionForceVariance / 2f));

                currentCrystalDropGameObject.SetActive(true);
            }

            // The mission completes only after every reward is granted; UpdateProgress then shows
            // the new state.
            MonoSingleton<MissionManager>.Instance.WatchAdMission.Complete();

            this.UpdateProgress();
        }
    }

    public void UpdateProgress()
    {
        this.Init();

        float percentage = MonoSingleton<MissionManager>.Instance.WatchAdMission.ProgressRatio;
        if (percentage < 1)
        {
            this.claimButton.IsEnabled = false;
            this.UpdateProgressBar(percentage);
            // Raw counts here, not ToGameDisplayString as in achievement rows.
            this.UpdateProgressBarText(string.Format("{0} / {1}", MonoSingleton<MissionManager>.Instance.WatchAdMission.CurrentProgress, MonoSingleton<MissionManager>.Instance.WatchAdMission.Target));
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

    public void UpdateProgressBar(float value)
    {
        this.progressBar.Value = value;
    }

    public void UpdateProgressBarText(string progressText)
    {
        this.progressBarText.SetText(progressText);
    }
}
