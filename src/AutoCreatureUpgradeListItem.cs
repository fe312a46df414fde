/*
 * Init wires the clicks and the displayed-gold event once, from Awake or from AssignCreatureSlot,
 * whichever runs first. AssignCreatureSlot moves the stat and creature-change subscriptions onto
 * the new slot, so those changes redraw the whole row through UpdateCreatureInfo, while gold
 * changes only re-price the upgrade button. Clicks act on the slot through UpgradeSystem,
 * CreatureSpawnManager and AutoCreatureSystem. They then learn every skill the new level or
 * evolution has reached, and redraw the row.
 */
using UnityEngine;

/// <summary>
/// Row of the queen list. The upgrade button buys its levels; a queen bought from level 0 starts
/// spawning, skills are learned as their level is reached, and the evolve button evolves a queen
/// that meets its evolve level.
/// </summary>
public class AutoCreatureUpgradeListItem : MonoBehaviour
{
	public AutoCreatureUpgradeList parentList;

	public tk2dUILayout uiLayout;

	public tk2dUIItem listItem;

	public tk2dTextMesh nameText;

	public tk2dTextMesh levelText;

	public tk2dTextMesh damageText;

	public tk2dTextMesh statPanelText1;

	public tk2dTextMesh statPanelText2;

	public tk2dSprite creatureThumbnailSprite;

	public UpgradeButton upgradeButton;

	public SpriteButton evolveButton;

	private AutoCreatureSlot ownerSlot;

	/// <summary>
	/// Keeps the handlers from being added twice, since both Awake and AssignCreatureSlot call
	/// Init.
	/// </summary>
	private bool isInit;

	private void Awake()
	{
		Init();
	}

	private void Init()
	{
		if (!isInit)
		{
			listItem.OnClickUIItem += ListItemClickHandler;
			upgradeButton.OnClickUIItem += UpgradeButtonClickHandler;
			evolveButton.OnClickUIItem += EvolveButtonClickHandler;
			// Gold changes can arrive before a slot is assigned; UpdateUpgradeButton returns early
			// in that case.
			PlayerSystem.Instance.OnDisplayedGoldUpdated += UpdateUpgradeButton;
			isInit = true;
		}
	}

	private void OnDestroy()
	{
		PlayerSystem.Instance.OnDisplayedGoldUpdated -= UpdateUpgradeButton;
		if (ownerSlot != null)
		{
			ownerSlot.OnStatsRecalculated -= OwnerSlotChangedHandler;
			ownerSlot.OnCreatureChanged -= OwnerSlotChangedHandler;
		}
	}

	public void AssignCreatureSlot(AutoCreatureSlot slot)
	{
		Init();
		if (ownerSlot != null)
		{
			// Unsubscribing the old slot keeps a reused row from redrawing for a slot it no longer
			// shows.
			ownerSlot.OnStatsRecalculated -= OwnerSlotChangedHandler;
			ownerSlot.OnCreatureChanged -= OwnerSlotChangedHandler;
		}
		ownerSlot = slot;
		ownerSlot.OnStatsRecalculated += OwnerSlotChangedHandler;
		ownerSlot.OnCreatureChanged += OwnerSlotChangedHandler;
		UpdateCreatureInfo();
	}

	private void OwnerSlotChangedHandler(CreatureSlot slot)
	{
		UpdateCreatureInfo();
	}

	public void UpdateCreatureInfo()
	{
		nameText.SetText(ownerSlot.CreatureName, true);
		creatureThumbnailSprite.SetSprite(ownerSlot.CreatureThumbnailSprite);
		levelText.SetText(string.Format(Language.Get("ui_textformat_level_colored"), (int)ownerSlot.Level, MonoSingleton<ColorSettingManager>.Instance.uiStatHighlightColor.ToTk2dTextColorCode(), Color.white.ToTk2dTextColorCode()), true);
		damageText.SetText(string.Format(Language.Get("ui_textformat_damage_colored"), NumberUtils.ToGameDisplayString(ownerSlot.FinalDPS), MonoSingleton<ColorSettingManager>.Instance.uiQueenDPSToDmgColor.ToTk2dTextColorCode(), Color.white.ToTk2dTextColorCode()), true);
		// The next skill and the level that unlocks it; empty once every skill is learned.
		statPanelText1.SetText(ownerSlot.NextCreatureSkill != null ? ownerSlot.NextCreatureSkill.Name + " " + string.Format(Language.Get("ui_textformat_unlockbylevel_2lines"), ownerSlot.NextCreatureSkillLevelRequirement) : string.Empty, true);
		statPanelText2.SetText(string.Format(Language.Get("ui_textformat_seconds"), ownerSlot.FinalSpawnInterval.ToString("0.0")), true);
		evolveButton.gameObject.SetActiveWithCheck(ownerSlot.IsEvolveRequirementMet);
		UpdateUpgradeButton();
	}

	public void UpdateUpgradeButton()
	{
		if (ownerSlot == null)
		{
			return;
		}
		// The price sums the per-level cost of each level the button buys, starting at the current
		// level and rounding after every step. For example, buying 10 levels at level 5 adds the
		// costs for levels 5 to 14.
		BigNumber cost = new BigNumber();
		for (int i = 0; i < upgradeButton.upgradeLevels; i++)
		{
			cost = BigNumber.Round(cost + FormulaCalculations.CalculateCreatureUpgradeCost(ownerSlot, (int)ownerSlot.Level + i));
		}
		upgradeButton.UpdateGoldText(cost);
		// Affordability is judged against the displayed gold, the amount on screen.
		upgradeButton.IsEnabled = PlayerSystem.Instance.DisplayedGold >= cost;
		// A queen at level 0 has not been bought yet, so the button reads as an unlock.
		if (ownerSlot.Level == 0)
		{
			upgradeButton.unlockText.SetText(Language.Get("ui_text_unlock"));
			upgradeButton.ShowUnlockText();
		}
		else
		{
			upgradeButton.ShowUpgradeText();
		}
	}

	private void ListItemClickHandler(tk2dUIItem uiItem)
	{
		MonoSingleton<UIManager>.Instance.ShowAutoCreatureDetailsPopUp(ownerSlot);
	}

	private void UpgradeButtonClickHandler(tk2dUIItem uiItem)
	{
		// Recorded before the upgrade so that a first purchase can be told apart from later ones.
		bool wasLocked = ownerSlot.Level == 0;
		UpgradeSystem.UpgradeCreature(ownerSlot, upgradeButton.upgradeLevels);
		// Spawning is unlocked only on the move from level 0 to a higher level, and only if the
		// upgrade actually raised the level.
		if (wasLocked && ownerSlot.Level > 0)
		{
			MonoSingleton<CreatureSpawnManager>.Instance.UnlockAutoCreatureSpawn(ownerSlot);
		}
		LearnReachedSkills();
		UpdateCreatureInfo();
	}

	private void EvolveButtonClickHandler(tk2dUIItem uiItem)
	{
		if (ownerSlot.IsEvolveRequirementMet)
		{
			ownerSlot.Evolve();
			LearnReachedSkills();
			UpdateCreatureInfo();
		}
	}

	private void LearnReachedSkills()
	{
		// Loops so that several skills reached by one multi-level purchase or one evolution are
		// all learned. It stops once the next skill's requirement is not met.
		while (ownerSlot.IsNextSkillRequirementMet)
		{
			AutoCreatureSystem.Instance.LearnNextSkill(ownerSlot);
		}
	}
}
