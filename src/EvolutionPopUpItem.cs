/*
 * Shows one creature's evolution entry in a list: icon, name, evolution count, gild level and a
 * new-evolution alert, all read from the evolution manager by shortKey. Init binds the entry to
 * the player's creature slot and to its own click, then redraws. The slot's change event and
 * OnEnable redraw it again, so the entry follows the saved data. Clicks reach listeners only once
 * the creature has evolved at least once. ClearNewEvolution clears the stored new flag together
 * with the alert.
 */
using UnityEngine;
public class EvolutionPopUpItem : MonoBehaviour {
	public string shortKey;
	public tk2dBaseSprite iconSprite;
	public tk2dTextMesh nameText;
	public tk2dTextMesh countText;
	public AlertIcon alertIcon;
	public tk2dTextMesh gildLevelText;
	public GameObject gildLevelIconObject;

	public event System.Action<EvolutionData> OnEvolutionItemClicked;

	public tk2dUIItem uiItem;
	PlayerCreatureSlot currentCreatureSlot;

	/// <summary>
	/// shortKey must be set before Init. Detaching from the previously bound slot first stops a
	/// repeated Init from leaving the old slot's change event pointed at this entry.
	/// </summary>
	public void Init() {
		if (this.currentCreatureSlot != null) {
			this.currentCreatureSlot.OnCreatureChanged -= CreatureSlotCreatureChangedHandler;
		}
		EvolutionCreatureInfo creatureInfo = MonoSingleton<EvolutionManager>.Instance.GetEvolutionCreatureInfo(this.shortKey);
		currentCreatureSlot = PlayerCreatureSystem.Instance.CreatureSlots[creatureInfo.slotIndex] as PlayerCreatureSlot;
		this.currentCreatureSlot.OnCreatureChanged += CreatureSlotCreatureChangedHandler;
		this.uiItem = this.GetComponent<tk2dUIItem>();
		if (this.uiItem != null) {
			this.uiItem.OnClickUIItem += ItemClickedHandler;
		}
		this.UpdateDisplay();
	}

	private void CreatureSlotCreatureChangedHandler(CreatureSlot slot) {
		// The slot raises this for any creature change, so only a change to this entry's own
		// creature triggers a redraw.
		if (slot.CreatureData.shortKey == this.shortKey) {
			this.UpdateDisplay();
		}
	}

	private void ItemClickedHandler(tk2dUIItem uiItem) {
		EvolutionCreatureInfo creatureInfo = MonoSingleton<EvolutionManager>.Instance.GetEvolutionCreatureInfo(this.shortKey);
		// Entries with zero evolutions show as unknown and raise no event, but the UI item still
		// exits either way.
		if (creatureInfo.evolutionCount > 0 && this.OnEvolutionItemClicked != null) {
			this.OnEvolutionItemClicked(MonoSingleton<EvolutionManager>.Instance.GetEvolutionData(this.shortKey));
		}
		uiItem.Exit();
	}

	private void OnEnable() {
		this.UpdateDisplay();
	}

	public void UpdateDisplay() {
		EvolutionCreatureInfo creatureInfo = MonoSingleton<EvolutionManager>.Instance.GetEvolutionCreatureInfo(this.shortKey);
		int evolutionCount = creatureInfo.evolutionCount;
		// A count of zero shows the family's unknown sprite and "???" with no gild or alert; any
		// positive count shows the real thumbnail and name.
		if (evolutionCount > 0) {
			this.iconSprite.SetSprite(creatureInfo.creatureData.upgradeThumbnail);
			this.nameText.SetText(creatureInfo.CreatureName);
			this.countText.SetText(evolutionCount.ToString());
			int gildLevel = creatureInfo.gildLevel;
			// The gild text and icon are optional references; both are hidden when the gild level
			// is zero.
			if (gildLevel > 0) {
				if (this.gildLevelText != null) {
					this.gildLevelText.SetText(gildLevel.ToString());
					this.gildLevelText.gameObject.SetActiveWithCheck(true);
				}
				if (this.gildLevelIconObject != null) {
					this.gildLevelIconObject.SetActiveWithCheck(true);
				}
			} else {
				if (this.gildLevelText != null) {
					this.gildLevelText.gameObject.SetActiveWithCheck(false);
				}
				if (this.gildLevelIconObject != null) {
					this.gildLevelIconObject.SetActiveWithCheck(false);
				}
			}
			this.alertIcon.SetActive(creatureInfo.isNewEvolution);
		}
		else {
			this.iconSprite.SetSprite(MonoSingleton<SpriteSettingManager>.Instance.GetUnknownCrabSprite(CreatureSettings.Instance.PlayerCreatures[creatureInfo.slotIndex].family));
			this.nameText.SetText("???");
			this.countText.SetText(evolutionCount.ToString());
			if (this.gildLevelText != null) {
				this.gildLevelText.gameObject.SetActiveWithCheck(false);
			}
			if (this.gildLevelIconObject != null) {
				this.gildLevelIconObject.SetActiveWithCheck(false);
			}
			this.alertIcon.SetActive(false);
		}
	}

	public void ClearNewEvolution() {
		EvolutionCreatureInfo creatureInfo = MonoSingleton<EvolutionManager>.Instance.GetEvolutionCreatureInfo(this.shortKey);
		creatureInfo.isNewEvolution = false;
		this.alertIcon.SetActive(false);
	}
}
