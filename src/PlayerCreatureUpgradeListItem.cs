/*
 * Row for one player crab: name, level, stats, an upgrade button that buys levels for all crabs
 * (they share one level), and an evolve button that opens the next tier's evolution choices.
 */
using UnityEngine;

public class PlayerCreatureUpgradeListItem : MonoBehaviour
{
	public tk2dUILayout uiLayout;

	public tk2dUIItem listItem;

	public tk2dTextMesh nameText;

	public tk2dTextMesh levelText;

	public tk2dTextMesh damageText;

	public tk2dTextMesh critRateText;

	public tk2dTextMesh critDamageText;

	public tk2dTextMesh dodgeText;

	public tk2dTextMesh speedText;

	public tk2dSprite creatureThumbnailSprite;

	public UpgradeButton upgradeButton;

	public EvolveButton evolveButton;

	public PlayerCreatureEvolutionChoiceItem[] evolutionChoices;

	/// <summary>
	/// Null until AssignCreatureSlot runs. The gold and level handlers can fire before then, so
	/// both update methods return early on null.
	/// </summary>
	private PlayerCreatureSlot ownerSlot;

	private int slotIndex;

	/// <summary>
	/// Awake and AssignCreatureSlot both call Init, and this flag keeps every handler from being
	/// attached twice.
	/// </summary>
	private bool isInit;

	private void Awake()
	{
		Init();
	}

	public void Init()
	{
		if (!isInit)
		{
			listItem.OnClickUIItem += ListItemClickHandler;
			upgradeButton.OnClickUIItem += UpgradeButtonClickHandler;
			evolveButton.OnClickUIItem += EvolveButtonClickHandler;
			for (int i = 0; i < evolutionChoices.Length; i++)
			{
				evolutionChoices[i].uiItem.OnClickUIItem += EvolutionChoiceClickHandler;
			}
			// These singleton subscriptions are removed in OnDestroy, so rows destroyed by a list
			// reset stop receiving gold and level events.
			PlayerSystem.Instance.OnDisplayedGoldUpdated += UpdateUpgradeButton;
			PlayerCreatureSystem.Instance.OnCreatureLevelUpgraded += UpdateEvolveButton;
			isInit = true;
		}
	}

	private void OnDestroy()
	{
		PlayerSystem.Instance.OnDisplayedGoldUpdated -= UpdateUpgradeButton;
		PlayerCreatureSystem.Instance.OnCreatureLevelUpgraded -= UpdateEvolveButton;
		// Slot handlers exist only after a slot is assigned.
		if (ownerSlot != null)
		{
			ownerSlot.OnStatsRecalculated -= OwnerSlotChangedHandler;
			ownerSlot.OnCreatureChanged -= OwnerSlotChangedHandler;
			ownerSlot.OnUnlocked -= OwnerSlotChangedHandler;
		}
	}

	public void AssignCreatureSlot(PlayerCreatureSlot slot, int index)
	{
		Init();
		ownerSlot = slot;
		slotIndex = index;
		// All three slot events lead to the same full refresh of the row.
		ownerSlot.OnStatsRecalculated += OwnerSlotChangedHandler;
		ownerSlot.OnCreatureChanged += OwnerSlotChangedHandler;
		ownerSlot.OnUnlocked += OwnerSlotChangedHandler;
		// Any open evolution cards are closed when a slot is assigned.
		ShowEvolutionChoices(null);
		UpdateCreatureInfo();
	}

	private void OwnerSlotChangedHandler(CreatureSlot slot)
	{
		UpdateCreatureInfo();
	}

	public void UpdateCreatureInfo()
	{
		nameText.SetText(ownerSlot.CreatureName);
		creatureThumbnailSprite.SetSprite(ownerSlot.CreatureThumbnailSprite);
		// The format receives the level as an integer, then the highlight colour code, then white
		// to end the highlight.
		levelText.SetText(string.Format(Language.Get("ui_textformat_level_colored"), (int)ownerSlot.Level, MonoSingleton<ColorSettingManager>.Instance.uiStatHighlightColor.ToTk2dTextColorCode(), Color.white.ToTk2dTextColorCode()));
		damageText.SetText(string.Format(Language.Get("ui_textformat_damage_colored"), NumberUtils.ToGameDisplayString(ownerSlot.FinalDamage), MonoSingleton<ColorSettingManager>.Instance.uiStatHighlightColor2.ToTk2dTextColorCode(), Color.white.ToTk2dTextColorCode()));
		critRateText.SetText(string.Format("{0}%", ownerSlot.FinalCriticalChance));
		critDamageText.SetText(string.Format("x{0}", ownerSlot.FinalCriticalDamageMultiplier));
		dodgeText.SetText(string.Format("{0}%", ownerSlot.FinalDodgeChance));
		speedText.SetText(Mathf.RoundToInt(ownerSlot.FinalSpeed).ToString());
		UpdateUpgradeButton();
		UpdateEvolveButton();
	}

	/// <summary>
	/// Prices the button's levels from the shared crab level, as UpgradeSystem buys them.
	/// </summary>
	public void UpdateUpgradeButton()
	{
		if (ownerSlot == null)
		{
			return;
		}
		// The cost sums one price per level the button buys, rounding after each addition. For
		// example, with upgradeLevels 10 at level 5, the costs for levels 5 through 14 are added.
		BigNumber cost = new BigNumber();
		for (int i = 0; i < upgradeButton.upgradeLevels; i++)
		{
			cost = BigNumber.Round(cost + FormulaCalculations.CalculatePlayerCreatureUpgradeCost(ownerSlot, (int)ownerSlot.Level + i));
		}
		upgradeButton.UpdateGoldText(cost);
		upgradeButton.UpdateButtonText2(string.Format("+{0}", upgradeButton.upgradeLevels));
		// The check compares against DisplayedGold, the amount reported by the event this method
		// handles, not the real Gold.
		upgradeButton.IsEnabled = !ownerSlot.IsLocked && PlayerSystem.Instance.DisplayedGold >= cost;
	}

	public void UpdateEvolveButton()
	{
		if (ownerSlot == null)
		{
			return;
		}
		// The enabled state and the label are set separately. A locked slot shows its unlock
		// requirement, and a slot with no next tier shows the max text.
		evolveButton.IsEnabled = !ownerSlot.IsLocked && ownerSlot.IsNextEvolutionLevelRequirementMet;
		if (ownerSlot.IsLocked)
		{
			evolveButton.UpdateUnlockLevelText(ownerSlot.UnlockProgressRequirement);
		}
		else if (ownerSlot.NextEvolutionTierData == null)
		{
			evolveButton.UpdateMaxEvolutionText();
		}
		else
		{
			evolveButton.UpdateEvolveLevelText(ownerSlot.NextEvolutionTierData.levelRequirement);
		}
	}

	private void ListItemClickHandler(tk2dUIItem uiItem)
	{
		MonoSingleton<UIManager>.Instance.ShowPlayerCreatureDetailsPopUp(ownerSlot);
	}

	private void UpgradeButtonClickHandler(tk2dUIItem uiItem)
	{
		UpgradeSystem.UpdatePlayerCreatures(upgradeButton.upgradeLevels);
	}

	/// <summary>
	/// Shows one card per choice of the next tier; a second click closes them.
	/// </summary>
	private void EvolveButtonClickHandler(tk2dUIItem uiItem)
	{
		// If any card is active, the choices count as open, so this click closes them.
		bool isShown = System.Array.Exists(evolutionChoices, c => c.gameObject.activeSelf);
		ShowEvolutionChoices(isShown ? null : ownerSlot.NextEvolutionTierData);
	}

	private void ShowEvolutionChoices(EvolutionTierData tier)
	{
		for (int i = 0; i < evolutionChoices.Length; i++)
		{
			// Cards beyond the tier's list are hidden. For example, with 3 cards and a tier of 2
			// choices, cards 0 and 1 show and card 2 hides.
			bool hasChoice = tier != null && tier.evolutionChoices.HasIndex(i);
			evolutionChoices[i].gameObject.SetActive(hasChoice);
			if (hasChoice)
			{
				evolutionChoices[i].UpdateEvolutionData(tier.evolutionChoices[i]);
			}
		}
	}

	/// <summary>
	/// Takes the chosen evolution: its stats and the auto-damage bonus are added as a save load
	/// replays them, and the slot switches to the evolved creature.
	/// </summary>
	private void EvolutionChoiceClickHandler(tk2dUIItem uiItem)
	{
		// The choice is the index of the clicked card, which lines up with the tier's
		// evolutionChoices list.
		int choice = System.Array.FindIndex(evolutionChoices, c => c.uiItem == uiItem);
		// The requirement is checked again at click time. A card index outside the tier's choices
		// changes nothing.
		if (!ownerSlot.IsNextEvolutionLevelRequirementMet || !ownerSlot.NextEvolutionTierData.evolutionChoices.HasIndex(choice))
		{
			return;
		}
		// The selection is added before CurrentEvolutionData is read, and the stats and creature
		// below are taken from that property.
		ownerSlot.EvolutionSelections.Add(choice);
		EvolutionData evolutionData = ownerSlot.CurrentEvolutionData;
		foreach (Stat stat in evolutionData.statBonus)
		{
			ownerSlot.AddStat(stat);
		}
		// One global stat is added per evolution, so the auto-damage bonus builds up across
		// evolutions.
		GlobalStatSystem.Instance.AddStat(new Stat(Stat.Type.AllPlayerCreatureBonusFromAutoDamage, evolutionData.dpsToDamageIncrease));
		MonoSingleton<EvolutionManager>.Instance.RecordEvolution(slotIndex, evolutionData);
		ShowEvolutionChoices(null);
		// The creature data is swapped before TriggerCreatureChanged, so its listeners see the
		// evolved creature.
		ownerSlot.ChangeCreatureData(evolutionData.creatureData);
		ownerSlot.TriggerCreatureChanged();
	}
}
