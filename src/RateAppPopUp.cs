using UnityEngine;

/// <summary>
/// Two-stage pop-up. First the player answers yes or no; after yes, a collect button plays the
/// reward effect.
/// </summary>
public class RateAppPopUp : OptionPopUp
{
	public SpriteButton collectButton;

    public IconText rewardText;
    public IconText collectRewardText;

    public override bool Init()
    {
        if (base.Init())
        {
            collectButton.OnClick += CollectButtonClickHandler;
            return true;
        }

        return false;
    }

    protected override void PrepareBeforeShowPopUp()
	{
		base.PrepareBeforeShowPopUp ();

        rewardText.SetText(Language.Get("ui_text_reward") + " " + MonoSingleton<RewardManager>.Instance.RateAppReward.GetRewardAmount());
        collectRewardText.SetText(Language.Get("ui_text_collectreward") + " " + MonoSingleton<RewardManager>.Instance.RateAppReward.GetRewardAmount());

        // Goes back to the first stage every time the pop-up is shown.
        yesButton.gameObject.SetActive(true);
        noButton.gameObject.SetActive(true);
        collectButton.gameObject.SetActive(false);
	}

    private void CollectButtonClickHandler()
    {
        // Only plays the effect. The reward itself is granted in YesButtonClickHandler.
        MonoSingleton<UIManager>.Instance.ShowGemExplosionEffect(MonoSingleton<RewardManager>.Instance.RateAppReward.GetRewardAmount(), 10, null, -40f);
        HidePopUp();
    }

	protected override void YesButtonClickHandler()
	{
		base.YesButtonClickHandler ();

		// Either answer marks the player as asked.
		MonoSingleton<RewardManager>.Instance.HasAskedForRating = true;
        MonoSingleton<RewardManager>.Instance.GiveRateAppReward();

        MonoSingleton<UIManager>.Instance.OpenRateAppUrl();
        
        yesButton.gameObject.SetActive(false);
        noButton.gameObject.SetActive(false);
        collectButton.gameObject.SetActive(true);
    }

	protected override void NoButtonClickHandler()
	{
		base.NoButtonClickHandler ();

		MonoSingleton<RewardManager>.Instance.HasAskedForRating = true;
    }
}
