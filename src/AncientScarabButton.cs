/*
 * Side button of the monthly Ancient Scarab event. Its alert badge shows the monthly skill points
 * waiting to be spent, and hides while there are none.
 */
using UnityEngine;

public class AncientScarabButton : SpriteButton
{
    public GameObject alertObject;
    public tk2dTextMesh alertText;

    private bool isInit;

    public void Init()
    {
        if (!isInit)
        {
            MonthlySkillManager.Instance.OnSkillPointsUpdated += UpdateAlertText;
            isInit = true;
        }
        UpdateAlertText();
    }

    public void UpdateAlertText()
    {
        int skillPoints = MonthlySkillManager.Instance.SkillPoints;
        alertObject.SetActiveWithCheck(skillPoints > 0);
        alertText.SetText(skillPoints.ToString());
    }
}
