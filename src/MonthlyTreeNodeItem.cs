using UnityEngine;
using System;

/// <summary>
/// Tree node whose skill may be chosen from several candidates. Clicks are forwarded to listeners
/// of OnClick with this node.
/// </summary>
public class MonthlyTreeNodeItem : SkillTreeNodeItem
{
    public event Action<MonthlyTreeNodeItem> OnClick;

    [Tooltip("If assigned it will use one of the skill during Update in MonthlyGeneTreeManager")]
    [HideInInspector]
    public PossibleSkillSettings possibleSkillData;
    string fileName = "SkillDataSet";

    public override SkillManager.Skill Skill
    {
        get
        {
            return _skill;
        }

    }

    /// <summary>
    /// A node becomes learnable once any adjacent node's skill is learned. A null or empty adjacent
    /// list means it is never learnable.
    /// </summary>
    public override bool CanBeLearned
    {
        get
        {
            if (adjacentItems != null)
            {
                for (int i = 0; i < adjacentItems.Count; i++)
                {
                    if (adjacentItems[i].Skill.learned)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }

    public override bool IsLearned { get { return Skill.learned; } }



    public override void UpdateNode()
    {
        // Unlearned icons are dimmed to 0.3 grey in both cases; only the frame colour tells
        // learnable nodes from locked ones.
        if (!Skill.learned)
        {
            if (CanBeLearned)
            {
                iconSprite.color = new Color(0.3f, 0.3f, 0.3f);
                frameSprite.color = MonoSingleton<ColorSettingManager>.Instance.uiSkillTreeCanLearnColor;
            }
            else
            {
                iconSprite.color = new Color(0.3f, 0.3f, 0.3f);
                frameSprite.color = MonoSingleton<ColorSettingManager>.Instance.uiSkillTreeCannotLearnColor;
            }
        }
        else
        {
            iconSprite.color = Color.white;
            frameSprite.color = MonoSingleton<ColorSettingManager>.Instance.uiSkillTreeHasLearnedColor;
        }

        // Lines are recoloured after the node so they read its new state.
        for (int i = 0; i < connectedLines.Count; i++)
        {
            connectedLines[i].UpdateLineColor();
        }
    }

    public override void UpdateNodeSettings(SkillManager.Skill skill)
    {
        // Without settings, only the icon scale is set, to 1.5. The sprites and collider radius
        // keep their earlier values.
        if(skill.settings != null)
        {
            iconSprite.SetSprite(skill.settings.icon);
            iconSprite.scale = Vector3.one * skill.settings.GetSize();
            frameSprite.SetSprite(skill.settings.GetFrameSprite());

            circleCollider.radius = skill.settings.GetColliderRadius();
        }
		else
		{
            iconSprite.scale = Vector3.one * 1.5f;
        }

		for (int i = 0; i < connectedLines.Count; i++)
        {
            connectedLines[i].UpdateLine();
        }
    }

    protected override void UiItemClickHandler()
    {
        if (OnClick != null)
        {
            OnClick(this);
        }
    }

    protected override void Start()
    {
        uiItem.OnClick += UiItemClickHandler;
    }
}
