using UnityEngine;

public class ResetMonthlySkillTreePopUp : OptionPopUp
{
	public tk2dTextMesh descriptionText;

	public BuyButton resetButton;

	protected override void PrepareBeforeShowPopUp()
	{
		base.PrepareBeforeShowPopUp ();
	}

	protected override void YesButtonClickHandler()
	{
		base.YesButtonClickHandler ();

		// Costs 5 gems per spent skill point; for example, 12 points cost 60 gems.
		int resetSkillTreeCost = MonoSingleton<SkillManager>.Instance.SkillPointsSpent * 5;
		
		if (PlayerSystem.Instance.Gems >= resetSkillTreeCost)
		{
			PlayerSystem.Instance.AddGems(-resetSkillTreeCost);
			PlayerSystem.Instance.AddDisplayedGems(-resetSkillTreeCost);
			
            HidePopUp();
        }
        else
		{
			MonoSingleton<MonthlyGeneTreeManager>.Instance.ShowNotEnoughGemPopUp(resetSkillTreeCost);
            // Turns the yes button back on so it can be pressed again after the not-enough-gems
            // pop-up.
            yesButton.IsEnabled = true;
        }
	}
}
