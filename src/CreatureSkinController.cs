using UnityEngine;

public class CreatureSkinController : MonoBehaviour
{
	[System.Serializable]
	public class SkinData
	{
		public string name;

		public tk2dSpriteData spriteData;

		public string animationClipName;

		public VisualEffect effect;
	}

	public Creature creature;

	public tk2dBaseSprite sprite;

	public tk2dSpriteAnimator animator;

	private CreatureSkinData currentSkinData;

	private void Start()
	{
		// Subscribes so the skin follows later selections. OriginCreatureSlot must be set before
		// Start.
		if (creature != null)
		{
			ApplySkinFromCreatureSlot(creature.OriginCreatureSlot);
			creature.OriginCreatureSlot.OnCreatureChanged += CreatureSlotCreatureChangedHandler;
		}
	}

	private void OnDestroy()
	{
		if (creature != null)
		{
			creature.OriginCreatureSlot.OnCreatureChanged -= CreatureSlotCreatureChangedHandler;
		}
	}

	private void CreatureSlotCreatureChangedHandler(CreatureSlot creatureSlot)
	{
		ApplySkinFromCreatureSlot(creatureSlot);
	}

	private void ApplySkinFromCreatureSlot(CreatureSlot creatureSlot)
	{
		string name = creatureSlot.SelectedSkin;
		ApplySkin(name);
	}

	public void ApplySkin(string name)
	{
		CreatureSkinData skinData = creature.OriginCreatureSlot.GetSkinData(name);
		// An unknown skin name leaves the current skin unchanged.
		if (skinData == null)
		{
			return;
		}
		// With an animator only the clip changes, and no sprite is set. An empty clip name keeps
		// the current animation.
		if (animator != null)
		{
			if (skinData.animationClipName != string.Empty)
			{
				animator.Play(skinData.animationClipName);
			}
		}
		else if (sprite != null)
		{
			sprite.SetSprite(skinData.unlockedSpriteData);
		}
		currentSkinData = skinData;
	}
}
