	/*
	 * Holds the 2D Toolkit sprite assets assigned in the Unity inspector and maps game enums to
	 * them, so UI code asks this singleton for art instead of holding its own references. Each
	 * getter is a switch over an enum that returns the matching field and falls back to a fixed
	 * default for any value it does not list. Creature families map Krill to the A sprites, Crab
	 * to B and Lobster to C. Artifact families A, B and C map directly, and every other value gets
	 * the general set. The fields are only read here, so an unassigned field is returned as it is.
	 */
	using UnityEngine;

	public class SpriteSettingManager : MonoSingleton<SpriteSettingManager>
	{
		/// <summary>
		/// Shared by the daily dungeon lookup and the shop lookup, and also the fallback for both.
		/// </summary>
		public tk2dSpriteData uiGemSprite;
		public tk2dSpriteData uiCrystalSprite;

		/// <summary>
		/// Chosen by creature family in GetUnknownCrabSprite: A for Krill, B for Crab, C for
		/// Lobster.
		/// </summary>
		public tk2dSpriteData uiUnknownCrabA;
		public tk2dSpriteData uiUnknownCrabB;
		public tk2dSpriteData uiUnknownCrabC;

		public tk2dSpriteData uiQueenEvolutionSprite;
		public tk2dSpriteData uiQueenDiggingAvailableSprite;
		public tk2dSpriteData uiQueenDiggingProgressSprite;
		public tk2dSpriteData uiQueenDiggingCompleteSprite;

		/// <summary>
		/// Each artifact group from here on has one sprite per family A, B and C, plus a general
		/// sprite that the matching getter returns for any other family.
		/// </summary>
		public tk2dSpriteData familyASetBackgroundSprite;
		public tk2dSpriteData familyBSetBackgroundSprite;
		public tk2dSpriteData familyCSetBackgroundSprite;
		public tk2dSpriteData generalSetBackgroundSprite;

		public tk2dSpriteData familyASetRightBackgroundSprite;
		public tk2dSpriteData familyBSetRightBackgroundSprite;
		public tk2dSpriteData familyCSetRightBackgroundSprite;
		public tk2dSpriteData generalSetRightBackgroundSprite;

		public tk2dSpriteData familyASetIndicatorOffSprite;
		public tk2dSpriteData familyBSetIndicatorOffSprite;
		public tk2dSpriteData familyCSetIndicatorOffSprite;
		public tk2dSpriteData generalSetIndicatorOffSprite;

		public tk2dSpriteData familyAItemBackgroundSprite;
		public tk2dSpriteData familyBItemBackgroundSprite;
		public tk2dSpriteData familyCItemBackgroundSprite;
		public tk2dSpriteData generalItemBackgroundSprite;

		public tk2dSpriteData familyAItemFrameSprite;
		public tk2dSpriteData familyBItemFrameSprite;
		public tk2dSpriteData familyCItemFrameSprite;
		public tk2dSpriteData generalItemFrameSprite;

		public tk2dSpriteData familyAGlowSprite;
		public tk2dSpriteData familyBGlowSprite;
		public tk2dSpriteData familyCGlowSprite;
		public tk2dSpriteData generalGlowSprite;

		public tk2dSpriteData familyANameFrameSprite;
		public tk2dSpriteData familyBNameFrameSprite;
		public tk2dSpriteData familyCNameFrameSprite;
		public tk2dSpriteData generalNameFrameSprite;

		public tk2dSpriteData internetRequiredSprite;

		public tk2dSpriteData skillTreeNodeFrameLarge;
		public tk2dSpriteData skillTreeNodeFrameMedium;
		public tk2dSpriteData skillTreeNodeFrameSmall;

		public tk2dSpriteData powerupGoldCreatureBodyNormal;
		public tk2dSpriteData powerupGoldCreatureBodyEnhanced;

		/// <summary>
		/// Header shows the fields below under a labeled group in the inspector.
		/// </summary>
		[Header("Custom Creature")]
		public tk2dSpriteData familyACustomCreaturePartBackgroundSprite;
		public tk2dSpriteData familyBCustomCreaturePartBackgroundSprite;
		public tk2dSpriteData familyCCustomCreaturePartBackgroundSprite;
		public tk2dSpriteData lockedCustomCreatureBodyPartSprite;
		public tk2dSpriteData lockedCustomCreatureLeftClawPartSprite;
		public tk2dSpriteData lockedCustomCreatureRightClawPartSprite;
		public tk2dSpriteData lockedCustomCreatureLegsPartSprite;

		/// <summary>
		/// One badge per rarity; GetCustomCreaturePartRaritySprite falls back to the common badge.
		/// </summary>
		public tk2dSpriteData commonCustomCreaturePartRaritySprite;
		public tk2dSpriteData rareCustomCreaturePartRaritySprite;
		public tk2dSpriteData legendaryCustomCreaturePartRaritySprite;

		//CoopReptile
		public tk2dSpriteData[] coopReptileLevelSpriteList;

		/// <summary>
		/// Gem and Crystal map to their own icons; every other reward type also gets the gem icon.
		/// </summary>
		public tk2dSpriteData GetSpriteByDailyDungeonRewardType(DailyDungeonManager.RewardType type)
		{
			switch (type)
			{
				case DailyDungeonManager.RewardType.Gem:
					return uiGemSprite;
				case DailyDungeonManager.RewardType.Crystal:
					return uiCrystalSprite;
			}

			return uiGemSprite;
		}

		/// <summary>
		/// Only Gems and Crystals have their own icons; every other shop item type, including
		/// bundles and chests, also returns the gem icon.
		/// </summary>
		public tk2dSpriteData GetSpriteByShopItemType(ShopItem.ItemType type)
		{
			switch (type)
			{
				case ShopItem.ItemType.Gems:
					return uiGemSprite;
				case ShopItem.ItemType.Crystals:
					return uiCrystalSprite;
			}

			return uiGemSprite;
		}

		/// <summary>
		/// Unlike the other family getters, this one has no fallback sprite: any family other than
		/// Krill, Crab and Lobster gets default(tk2dSpriteData).
		/// </summary>
		public tk2dSpriteData GetUnknownCrabSprite(Creature.Family family)
		{
			switch (family)
			{
				case Creature.Family.Krill:
					return uiUnknownCrabA;
				case Creature.Family.Crab:
					return uiUnknownCrabB;
				case Creature.Family.Lobster:
					return uiUnknownCrabC;
			}

			return default(tk2dSpriteData);
		}

		/// <summary>
		/// FamilyB returns familyBSetBackgroundSprite, while any value outside A to C returns
		/// generalSetBackgroundSprite; the artifact getters below all follow this pattern.
		/// </summary>
		public tk2dSpriteData GetArtifactSetBackgroundSprite(ArtifactSetData.ArtifactFamily family)
		{
			switch (family)
			{
				case ArtifactSetData.ArtifactFamily.FamilyA:
					return familyASetBackgroundSprite;
				case ArtifactSetData.ArtifactFamily.FamilyB:
					return familyBSetBackgroundSprite;
				case ArtifactSetData.ArtifactFamily.FamilyC:
					return familyCSetBackgroundSprite;
			}

			return generalSetBackgroundSprite;
		}

		/// <summary>
		/// Same family-to-field mapping as the set background, applied to the right-hand background
		/// group.
		/// </summary>
		public tk2dSpriteData GetArtifactSetRightBackgroundSprite(ArtifactSetData.ArtifactFamily family)
		{
			switch (family)
			{
				case ArtifactSetData.ArtifactFamily.FamilyA:
					return familyASetRightBackgroundSprite;
				case ArtifactSetData.ArtifactFamily.FamilyB:
					return familyBSetRightBackgroundSprite;
				case ArtifactSetData.ArtifactFamily.FamilyC:
					return familyCSetRightBackgroundSprite;
			}

			return generalSetRightBackgroundSprite;
		}

		/// <summary>
		/// Returns the indicator sprite for the off state, chosen by family with the general sprite
		/// as the fallback.
		/// </summary>
		public tk2dSpriteData GetArtifactSetIndicatorOffSprite(ArtifactSetData.ArtifactFamily family)
		{
			switch (family)
			{
				case ArtifactSetData.ArtifactFamily.FamilyA:
					return familyASetIndicatorOffSprite;
				case ArtifactSetData.ArtifactFamily.FamilyB:
					return familyBSetIndicatorOffSprite;
				case ArtifactSetData.ArtifactFamily.FamilyC:
					return familyCSetIndicatorOffSprite;
			}

			return generalSetIndicatorOffSprite;
		}

		/// <summary>
		/// Picks the background drawn behind a single artifact item; unlisted families get the
		/// general background.
		/// </summary>
		public tk2dSpriteData GetArtifactItemBackgroundSprite(ArtifactSetData.ArtifactFamily family)
		{
			switch (family)
			{
				case ArtifactSetData.ArtifactFamily.FamilyA:
					return familyAItemBackgroundSprite;
				case ArtifactSetData.ArtifactFamily.FamilyB:
					return familyBItemBackgroundSprite;
				case ArtifactSetData.ArtifactFamily.FamilyC:
					return familyCItemBackgroundSprite;
			}

			return generalItemBackgroundSprite;
		}

		/// <summary>
		/// Picks the item frame by family; unlisted families get the general frame.
		/// </summary>
		public tk2dSpriteData GetArtifactItemFrameSprite(ArtifactSetData.ArtifactFamily family)
		{
			switch (family)
			{
				case ArtifactSetData.ArtifactFamily.FamilyA:
					return familyAItemFrameSprite;
				case ArtifactSetData.ArtifactFamily.FamilyB:
					return familyBItemFrameSprite;
				case ArtifactSetData.ArtifactFamily.FamilyC:
					return familyCItemFrameSprite;
			}

			return generalItemFrameSprite;
		}

		/// <summary>
		/// Picks the glow by family; unlisted families get the general glow.
		/// </summary>
		public tk2dSpriteData GetArtifactGlowSprite(ArtifactSetData.ArtifactFamily family)
		{
			switch (family)
			{
				case ArtifactSetData.ArtifactFamily.FamilyA:
					return familyAGlowSprite;
				case ArtifactSetData.ArtifactFamily.FamilyB:
					return familyBGlowSprite;
				case ArtifactSetData.ArtifactFamily.FamilyC:
					return familyCGlowSprite;
			}

			return generalGlowSprite;
		}

		/// <summary>
		/// Picks the name frame by family; unlisted families get the general name frame.
		/// </summary>
		public tk2dSpriteData GetArtifactNameFrameSprite(ArtifactSetData.ArtifactFamily family)
		{
			switch (family)
			{
				case ArtifactSetData.ArtifactFamily.FamilyA:
					return familyANameFrameSprite;
				case ArtifactSetData.ArtifactFamily.FamilyB:
					return familyBNameFrameSprite;
				case ArtifactSetData.ArtifactFamily.FamilyC:
					return familyCNameFrameSprite;
			}

			return generalNameFrameSprite;
		}
		
		/// <summary>
		/// This getter and the two after it read through SpriteSettingManager.Instance rather than
		/// this object's fields. Families it does not list fall back to the family A background.
		/// </summary>
		public tk2dSpriteData GetCustomCreaturePartBackgroundSprite(Creature.Family family)
		{
			switch (family)
			{
				case Creature.Family.Krill:
					return SpriteSettingManager.Instance.familyACustomCreaturePartBackgroundSprite;
				case Creature.Family.Crab:
					return SpriteSettingManager.Instance.familyBCustomCreaturePartBackgroundSprite;
				case Creature.Family.Lobster:
					return SpriteSettingManager.Instance.familyCCustomCreaturePartBackgroundSprite;
			}
			return SpriteSettingManager.Instance.familyACustomCreaturePartBackgroundSprite;
		}

		/// <summary>
		/// Rarities it does not list fall back to the common badge.
		/// </summary>
		public tk2dSpriteData GetCustomCreaturePartRaritySprite(CustomCreaturePartSettings.Rarity rarity)
		{
			switch (rarity)
			{
				case CustomCreaturePartSettings.Rarity.Common:
					return SpriteSettingManager.Instance.commonCustomCreaturePartRaritySprite;
				case CustomCreaturePartSettings.Rarity.Rare:
					return SpriteSettingManager.Instance.rareCustomCreaturePartRaritySprite;
				case CustomCreaturePartSettings.Rarity.Legendary:
					return SpriteSettingManager.Instance.legendaryCustomCreaturePartRaritySprite;
			}
			
			return SpriteSettingManager.Instance.commonCustomCreaturePartRaritySprite;
		}
		
		/// <summary>
		/// Maps each slot to its locked placeholder; any slot it does not list gets the body
		/// placeholder.
		/// </summary>
		public tk2dSpriteData GetLockedCustomCreatureBodyPartSprite(CustomCreaturePartSettings.Slot slot)
		{
			switch (slot)
			{
				case CustomCreaturePartSettings.Slot.Body:
					return SpriteSettingManager.Instance.lockedCustomCreatureBodyPartSprite;
				case CustomCreaturePartSettings.Slot.ClawLeft:
					return SpriteSettingManager.Instance.lockedCustomCreatureLeftClawPartSprite;
				case CustomCreaturePartSettings.Slot.ClawRight:
					return SpriteSettingManager.Instance.lockedCustomCreatureRightClawPartSprite;
				case CustomCreaturePartSettings.Slot.Legs:
					return SpriteSettingManager.Instance.lockedCustomCreatureLegsPartSprite;
			}
			
			return SpriteSettingManager.Instance.lockedCustomCreatureBodyPartSprite;
		}
	}
