using UnityEngine;

public class SpecialCreatureUpgradeListItem : MonoBehaviour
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

	public tk2dTextMesh statPanelText1;

	public tk2dTextMesh statPanelText2;

	public AlertIcon alertIcon;

	public ToggleSprite[] premiumToggleSpriteList;

	private SpecialCreatureSlot ownerSlot;

	private bool isCreatureStatInfoRequireUpdate;

	private bool isCreatureDisplayInfoRequireUpdate;

	private void Awake()
	{
		listItem.OnClickUIItem += ListItemClickHandler;
		// Registers this row's alert icon under the tab alert icon. The row's own icon stays
		// hidden until a skin is unlocked.
		MonoSingleton<UIManager>.Instance.crabTabAlertIcon.AddChild(alertIcon);
		MonoSingleton<UIManager>.Instance.crabTabAlertIcon.SetActive(true);
		alertIcon.SetActive(false);
	}

	private void Start()
	{
	}

	private void OnDestroy()
	{
		if (ownerSlot != null)
		{
			ownerSlot.OnStatsRecalculated -= OwnerSlotStatsRecalculatedHandler;
			ownerSlot.OnCreatureChanged -= OwnerSlotCreatureChangedHandler;
			ownerSlot.OnSkinUnlocked -= OwnerSlotSkinUnlockedHandler;
		}
	}

	/// <summary>
	/// Slot events only set flags, so any number of recalculations in one frame cause a single
	/// refresh here.
	/// </summary>
	private void LateUpdate()
	{
		if (isCreatureStatInfoRequireUpdate)
		{
			UpdateCreatureStatInfo();
		}
		if (isCreatureDisplayInfoRequireUpdate)
		{
			UpdateCreatureDisplayInfo();
		}
	}

	/// <summary>
	/// Unsubscribes from the previous slot first, so its events stop marking this row dirty. The
	/// slot must not be null, because it is subscribed to right away. The row is then refreshed at
	/// once instead of waiting for LateUpdate.
	/// </summary>
	public void AssignCreatureSlot(SpecialCreatureSlot slot)
	{
		if (ownerSlot != null)
		{
			ownerSlot.OnStatsRecalculated -= OwnerSlotStatsRecalculatedHandler;
			ownerSlot.OnCreatureChanged -= OwnerSlotCreatureChangedHandler;
			ownerSlot.OnSkinUnlocked -= OwnerSlotSkinUnlockedHandler;
		}
		ownerSlot = slot;
		ownerSlot.OnStatsRecalculated += OwnerSlotStatsRecalculatedHandler;
		ownerSlot.OnCreatureChanged += OwnerSlotCreatureChangedHandler;
		ownerSlot.OnSkinUnlocked += OwnerSlotSkinUnlockedHandler;
		UpdateCreatureStatInfo();
		UpdateCreatureDisplayInfo();
	}

	private void ListItemClickHandler(tk2dUIItem uiItem)
	{
		MonoSingleton<UIManager>.Instance.ShowSpecialCreatureDetailsPopUp(ownerSlot);
		// Opening the details popup counts as seeing the skin unlock, so the alert is cleared.
		alertIcon.SetActive(false);
	}

	private void OwnerSlotStatsRecalculatedHandler(CreatureSlot slot)
	{
		isCreatureStatInfoRequireUpdate = true;
	}

	private void OwnerSlotCreatureChangedHandler(CreatureSlot slot)
	{
		isCreatureDisplayInfoRequireUpdate = true;
	}

	private void OwnerSlotSkinUnlockedHandler()
	{
		alertIcon.SetActive(true);
	}

	public void UpdateCreatureStatInfo()
	{
		UpdateLevelText((int)ownerSlot.Level);
		UpdateDamageText(ownerSlot.FinalDamage);
		UpdateStatsText(ownerSlot);
		UpdateSpawnInterval();
		// Clearing the flag here means a direct call also cancels a refresh already queued for
		// LateUpdate.
		isCreatureStatInfoRequireUpdate = false;
	}

	public void UpdateCreatureDisplayInfo()
	{
		UpdateNameText(ownerSlot.CreatureName);
		UpdateCreatureThumbnail(ownerSlot.CreatureThumbnailSprite);
		for (int i = 0; i < premiumToggleSpriteList.Length; i++)
		{
			premiumToggleSpriteList[i].IsEnabled = ownerSlot.IsPremium;
		}
		isCreatureDisplayInfoRequireUpdate = false;
	}

	public void UpdateNameText(string name)
	{
		nameText.SetText(name, true);
	}

	public void UpdateLevelText(int level)
	{
		levelText.SetText(level.ToString(), true);
	}

	public void UpdateDamageText(BigNumber damage)
	{
		damageText.SetText(string.Format(Language.Get("ui_textformat_damage_colored"), NumberUtils.ToGameDisplayString(damage), MonoSingleton<ColorSettingManager>.Instance.uiQueenDPSToDmgColor.ToTk2dTextColorCode(), UnityEngine.Color.white.ToTk2dTextColorCode()), true);
	}

	public void UpdateStatsText(CreatureSlot slot)
	{
		// Crit rate and dodge share this format and print the raw value, e.g. 12.5 becomes
		// "12.5%".
		string format = "{0}%";
		critRateText.SetText(string.Format(format, slot.FinalCriticalChance), true);
		critDamageText.SetText(string.Format("x{0}", slot.FinalCriticalDamageMultiplier), true);
		dodgeText.SetText(string.Format(format, slot.FinalDodgeChance), true);
		// Mathf.RoundToInt rounds halves to even, so 2.5 shows as "2" and 3.5 as "4".
		speedText.SetText(Mathf.RoundToInt(slot.FinalSpeed).ToString(), true);
	}

	public void UpdateCreatureThumbnail(tk2dSpriteData spriteData)
	{
		creatureThumbnailSprite.SetSprite(spriteData);
	}

	public void UpdateSpawnInterval()
	{
		// Always shows one decimal, e.g. 3 becomes "3.0".
		statPanelText2.SetText(string.Format(Language.Get("ui_textformat_seconds"), ownerSlot.FinalSpawnInterval.ToString("0.0")), true);
	}
}
