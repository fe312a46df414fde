/*
 * Tutorial overlay of the skill trees with two pages: how the tree works and how skill points are
 * earned. Each Show method opens the pop-up on its own page; the close button ends either.
 */
using UnityEngine;

public class SkillTreeTutorialPopUp : PopUp
{
    public GameObject skillTreeTutorialObject;
    public GameObject skillPointTutorialObject;

    public void ShowSkillTreeTutorialPopUp()
    {
        ShowPage(true);
    }

    public void ShowSkillPointTutorialPopUp()
    {
        ShowPage(false);
    }

    void ShowPage(bool isSkillTreePage)
    {
        skillTreeTutorialObject.SetActiveWithCheck(isSkillTreePage);
        skillPointTutorialObject.SetActiveWithCheck(!isSkillTreePage);
        ShowPopUp();
    }
}
