/*
 * A clickable skill tree node that forwards clicks to listeners, finds its skill by skillNodeId,
 * and colours itself and its lines from that skill's learned state and its neighbours'. A node is
 * learnable only when an adjacent skill is learned, which is why SkillTreeManager redraws
 * neighbours after each change.
 */
using UnityEngine;
using System.Collections.Generic;

public class SkillTreeNodeItem : MonoBehaviour
{
	public event System.Action<SkillTreeNodeItem> OnClick;

	public int skillNodeId;
	public bool isBaseNode;

	public tk2dBaseSprite iconSprite;
	public tk2dBaseSprite frameSprite;
	public tk2dBaseSprite iconOverlaySprite;

	public CircleCollider2D circleCollider;
	public tk2dUIItem uiItem;
	public List<SkillTreeNodeItem> adjacentItems;
	public List<SkillTreeLine> connectedLines;

	/// <summary>
	/// Cached after the first lookup by skillNodeId; while the lookup returns null, every read
	/// tries again.
	/// </summary>
	protected SkillManager.Skill _skill;

	public virtual SkillManager.Skill Skill
	{
		get
		{
			if(_skill == null)
				_skill = MonoSingleton<SkillManager>.Instance.FindSkillByID(skillNodeId);

			return _skill;
		}
	}

	/// <summary>
	/// True if any adjacent skill is learned; a null or empty list gives false, so a node with no
	/// neighbours can never be learned.
	/// </summary>
	public virtual bool CanBeLearned
	{
		get
		{
			if(adjacentItems != null)
			{
				for(int i = 0; i < adjacentItems.Count; ++i)
				{
					if(adjacentItems[i].Skill.learned)
						return true;
				}
			}

			return false;
		}
	}

	public virtual bool IsLearned { get { return Skill.learned; } }

	protected virtual void Start()
	{
		uiItem.OnClick += UiItemClickHandler;
	}

	protected virtual void UiItemClickHandler()
	{
		if(OnClick != null)
			OnClick(this);
	}

	/// <summary>
	/// Unlearned icons are dimmed to 0.3 grey and the frame colour tells learnable from not;
	/// learned nodes get a white icon. Connected lines are recoloured after the node.
	/// </summary>
	public virtual void UpdateNode()
	{
		if(!Skill.learned)
		{
			if(CanBeLearned)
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
		
		for(int i = 0; i < connectedLines.Count; ++i)
			connectedLines[i].UpdateLineColor();
	}

	/// <summary>
	/// Without settings only the icon scale is set, to 1.5, and the sprites and collider radius
	/// stay as they are.
	/// </summary>
	public virtual void UpdateNodeSettings(SkillManager.Skill skill)
	{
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

		for(int i = 0; i < connectedLines.Count; ++i)
			connectedLines[i].UpdateLine();
	}

	/// <summary>
	/// Restores only the unlearnable look and leaves Skill.learned unchanged. The base node is left
	/// alone.
	/// </summary>
	public void ResetNode()
	{
		if(!isBaseNode)
		{
			iconSprite.color = new Color(0.3f, 0.3f, 0.3f);
			frameSprite.color = MonoSingleton<ColorSettingManager>.Instance.uiSkillTreeCannotLearnColor;

			for(int i = 0; i < connectedLines.Count; ++i)
				connectedLines[i].ResetLine();
		}
	}
}
