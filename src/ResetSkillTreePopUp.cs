using UnityEngine;

public class ResetSkillTreePopUp : OptionPopUp
{
	public tk2dTextMesh descriptionText;

	public BuyButton resetButton;

	protected override void PrepareBeforeShowPopUp()
	{
		base.PrepareBeforeShowPopUp ();
		
		int skillPointsSpent = MonoSingleton<SkillManager>.Instance.SkillPointsSpent;
		int resetSkillTreeCost = FormulaCalculations.CalculateResetSkillTreeCost (skillPointsSpent);
		
		// A free reset makes the shown cost 0.
		if (MonoSingleton<SkillManager>.Instance.HasFreeReset)
		{
			resetSkillTreeCost = 0;
		}
		
		resetButton.UpdateCostText(resetSkillTreeCost);
		
		descriptionText.SetText(string.Format(Language.Get("ui_popup_resetskilltree_description"), skillPointsSpent));
	}

	protected override void YesButtonClickHandler()
	{
		base.YesButtonClickHandler ();
		
		// Charged at 5 gems per spent point, so 12 points cost 60. It is 0 when a free reset is
		// available.
		int resetSkillTreeCost = MonoSingleton<SkillManager>.Instance.SkillPointsSpent * 5;
		
		if (MonoSingleton<SkillManager>.Instance.HasFreeReset)
		{
			resetSkillTreeCost = 0;
		}

        // Read before ResetAllSkills runs, so ResetTree gets the count from before the reset.
        int skillPointCount = MonoSingleton<SkillManager>.Instance.SkillPointsSpent;

        if (PlayerSystem.Instance.Gems >= resetSkillTreeCost)
		{
			PlayerSystem.Instance.AddGems(-resetSkillTreeCost);
			PlayerSystem.Instance.AddDisplayedGems(-resetSkillTreeCost);
			
			MonoSingleton<SkillManager>.Instance.ResetAllSkills();

            MonoSingleton<SkillTreeManager>.Instance.ResetTree(skillPointCount);

            // The free reset is used up only here. A paid reset is logged as a Pearl sink instead.
            if (MonoSingleton<SkillManager>.Instance.HasFreeReset)
			{
				MonoSingleton<SkillManager>.Instance.RemoveFreeReset();
			}
			else
			{
				AnalyticsManager.SendResourceEvent(AnalyticsManager.ResourceFlowType.Sink, "Pearl", resetSkillTreeCost, "ResetSkillTree", "ResetSkillTree");
			}

            HidePopUp();
        }
        else
		{
			MonoSingleton<SkillTreeManager>.Instance.ShowNotEnoughGemPopUp(resetSkillTreeCost);
            // Lets the yes button be pressed again after the not-enough-gems pop-up.
            yesButton.IsEnabled = true;
        }
	}
}
