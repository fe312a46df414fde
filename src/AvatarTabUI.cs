using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Avatar tab of a pop-up. It holds a fixed 7x3 grid of part cells for the selected slot, the
/// selected part's info, the creature's stats, and new-part alert icons.
/// </summary>
public class AvatarTabUI : MonoBehaviour
{
	#region Constant
	private const float PARTS_UI_CONTAINER_WIDTH = 994;
	private const float PARTS_UI_CONTAINER_HEIGHT = 440;
	private const float PARTS_UI_SIZE = 128;

	private const float PARTS_UI_MARGIN_X = 13;
	private const float PARTS_UI_MARGIN_Y = 16;
	private const float PARTS_UI_PADDING = 12;

	/// <summary>
	/// The grid has 21 cells, so parts past index 20 in a slot's list are not shown.
	/// </summary>
	private const int PARTS_UI_COLUMN = 7;
	private const int PARTS_UI_ROW = 3;
	#endregion
	#region Variable
	[Header("AvatarTab")]
	[Space(1.0f)]
	public		Transform			customCreaturePartsUiContainer;
	public		GameObject			customCreaturePartsUiPrefab;
	public		Transform			selectionFrameTransform;
	public 		GameObject			lockedOverlay;

	[Header("ButtonReference")]
	public		MenuTabButton[]		tabButtons;
	public		AlertIcon			bodyAlertIcon;
	public		AlertIcon			legsAlertIcon;
	public		AlertIcon			lclawAlertIcon;
	public		AlertIcon			rclawAlertIcon;
	public		AlertIcon			buttonAlertIcon;

	[Header("Custom Creature Info")]
	public		CustomCreatureUI	customCreatureUI;
	public		tk2dTextMesh		damageText;
	public		tk2dTextMesh		totalPartsOwnedText;
	public		tk2dTextMesh		critRateText;
	public		tk2dTextMesh		critDamageText;
	public		tk2dTextMesh		dodgeText;
	public		tk2dTextMesh		speedText;
	public		tk2dTextMesh		expText;
	public		tk2dTextMesh		allyExpText;

	[Header("Selected Part Info")]
	public		tk2dBaseSprite		partInfoSprite;
	public		tk2dBaseSprite		partInfoRaritySprite;
	public		tk2dTextMesh		partInfoNameText;
	public		tk2dTextMesh		partInfoLevelText;
	public		tk2dTextMesh[]		partInfoStatTextList;
	public		SpriteButton		duplicateButton;

	private		List<CustomCreaturePartUI>		customCreaturePartsUiList = new List<CustomCreaturePartUI>();

	private		CustomCreaturePartSettings.Slot	selectedSlotTab;
	#endregion

	public bool HasTabOpen
	{
		get;
		set;
	}

	#region Main
	/// <summary>
	/// Call this once. Each call adds the tab and new-parts handlers again and appends another 21
	/// cells to customCreaturePartsUiList.
	/// </summary>
	public void Init()
	{
		InitPartsUI();

		for ( int i = 0; i < tabButtons.Length; ++i )
		{
			tabButtons[i].OnClickUIItem += TabButtonClickHandler;
		}
		// Selects the first tab, which sets the slot to Body and fills the grid. tabButtons must
		// be non-empty, and its order must match the switch in TabButtonClickHandler.
		TabButtonClickHandler(tabButtons[0].GetUIItem());

		// buttonAlertIcon is added as a child to both the main UI alert and the co-op pop-up
		// alert.
		MonoSingleton<UIManager>.Instance.newCreaturePartAlertIcon.AddChild(buttonAlertIcon);
		CoopMainPopUp coopMainPopUp = MonoSingleton<PopUpManager>.Instance.GetPopUp(PopUpManager.PopUpType.COOP_MAIN) as CoopMainPopUp;
		coopMainPopUp.newCreaturePartAlertIcon.AddChild(buttonAlertIcon);

		UpdateAlertIcons();
		MonoSingleton<CustomCreatureManager>.Instance.OnNewPartsAcquired += NewPartsAcquiredHandler;
	}

	/// <summary>
	/// Refreshes the grid, stats and alerts, because parts may change while the tab is hidden.
	/// </summary>
	public void PrepareBeforeShowPopUp()
	{
		UpdatePartsUI();
		UpdatePlayerCustomCreatureUI();
		UpdateAlertIcons();
	}

	/// <summary>
	/// New-part flags are cleared only if HasTabOpen was set. Closing without opening the tab keeps
	/// the alerts lit.
	/// </summary>
	public void HidePopUp()
	{
		if (HasTabOpen)
		{
			MonoSingleton<CustomCreatureManager>.Instance.ClearAllPartDataIsNew();
			UpdateAlertIcons();
			HasTabOpen = false;
		}
	}

	private void NewPartsAcquiredHandler()
	{
		UpdateAlertIcons();
	}
	#endregion

	#region UI
	private void InitPartsUI()
	{
		customCreaturePartsUiContainer.ClearChildren();
		for ( int rowIndex = 0; rowIndex < PARTS_UI_ROW; ++rowIndex )
		{
			for ( int columnIndex = 0; columnIndex < PARTS_UI_COLUMN; ++columnIndex )
			{
				var gameObject = Instantiate(customCreaturePartsUiPrefab);
				gameObject.transform.SetParent(customCreaturePartsUiContainer);

				// Cells are centred on the container origin. Column 0 gives x = 13 + 64 - 497 =
				// -420, and each column adds 140, up to 420. Row 0 gives y = -16 - 64 + 220 = 140,
				// and each row subtracts 140, down to -140.
				float x = (PARTS_UI_MARGIN_X + (PARTS_UI_SIZE / 2.0f)) + (columnIndex * (PARTS_UI_SIZE+PARTS_UI_PADDING)) - PARTS_UI_CONTAINER_WIDTH/2.0f;
				float y = -PARTS_UI_MARGIN_Y - (PARTS_UI_SIZE / 2.0f) - (rowIndex * (PARTS_UI_SIZE+PARTS_UI_PADDING)) + PARTS_UI_CONTAINER_HEIGHT/2.0f;
				gameObject.transform.localPosition = new Vector3( x, y, 0 );

				var customCreaturePartUi = gameObject.GetComponent<CustomCreaturePartUI>();
				customCreaturePartUi.OnClick += PartUiClickHandler;
				customCreaturePartsUiList.Add(customCreaturePartUi);
			}
		}
	}

	/// <summary>
	/// Fills the cells in list order and empties the cells past the end of the list. A cell whose
	/// part matches the equipped settings for the slot gets the frame and the info panel.
	/// </summary>
	private void UpdatePartsUI()
	{
		var customCreaturePartsList	= MonoSingleton<CustomCreatureManager>.Instance.GetCustomCreaturePartsListBySlot(selectedSlotTab);
		CustomCreaturePartSettings	availablePartSettings;
		if (MonoSingleton<CustomCreatureManager>.Instance.PlayerCustomCreatureData != null)
		{
			availablePartSettings = MonoSingleton<CustomCreatureManager>.Instance.PlayerCustomCreatureData.GetPartSettingsBySlot(selectedSlotTab);
		}
		else
		{
			// Clears the frame and info here, because the loop below changes them only when it
			// finds a match.
			UpdateSelectedPartUI(null);
			UpdateSelectedPartInfo(null);
			availablePartSettings = null;
		}

		for ( int index = 0; index < customCreaturePartsUiList.Count; ++index )
		{
			var customCreaturePartUi = customCreaturePartsUiList[index];
			if ( customCreaturePartsList.HasIndex(index) )
			{
				customCreaturePartUi.AssignPartData(customCreaturePartsList[index]);
				if ( customCreaturePartsList[index].PartSettings == availablePartSettings )
				{
					UpdateSelectedPartUI( customCreaturePartUi );
					UpdateSelectedPartInfo(customCreaturePartsList[index]);
				}
			}
			else
			{
				customCreaturePartUi.AssignPartData(null);
			}
		}
	}
	#endregion

	#region Handler
	private void TabButtonClickHandler( tk2dUIItem uiItem )
	{
		var menuTabButton = uiItem.GetComponent<MenuTabButton>();
		// The tab index is the button's position in tabButtons. An index above 3 leaves
		// selectedSlotTab unchanged.
		int tabIndex = Array.IndexOf( tabButtons, menuTabButton );

		for ( int i = 0; i < tabButtons.Length; ++i )
		{
			// Re-enables every tab, then disables the clicked one so the current tab can't be
			// clicked again.
			tabButtons[i].IsEnabled = true;
		}
		menuTabButton.IsEnabled = false;

		switch ( tabIndex )
		{
		case 0:
			selectedSlotTab = CustomCreaturePartSettings.Slot.Body;
			break;
		case 1:
			selectedSlotTab = CustomCreaturePartSettings.Slot.ClawLeft;
			break;
		case 2:
			selectedSlotTab = CustomCreaturePartSettings.Slot.ClawRight;
			break;
		case 3:
			selectedSlotTab = CustomCreaturePartSettings.Slot.Legs;
			break;
		}
		UpdatePartsUI();
	}

	/// <summary>
	/// Equips the part before refreshing the info and stats, so the stat panel reads the new
	/// equipped state.
	/// </summary>
	private void PartUiClickHandler( CustomCreaturePartUI partUi )
	{
		UpdateSelectedPartUI(partUi);
		MonoSingleton<CustomCreatureManager>.Instance.EquipPart(partUi.AssignedCustomCreaturePartData);
		UpdateSelectedPartInfo(partUi.AssignedCustomCreaturePartData);
		UpdatePlayerCustomCreatureUI();
	}
	#endregion

	#region UI Update
	/// <summary>
	/// A null cell hides the frame. Otherwise the frame moves to the cell in world space and keeps
	/// its own z.
	/// </summary>
	private void UpdateSelectedPartUI( CustomCreaturePartUI partUi )
	{
		if ( partUi != null )
		{
			selectionFrameTransform.position = new Vector3(partUi.transform.position.x, partUi.transform.position.y, selectionFrameTransform.position.z);
			selectionFrameTransform.gameObject.SetActiveWithCheck(true);
		}
		else
		{
			selectionFrameTransform.gameObject.SetActiveWithCheck(false);
		}
	}

	private void UpdateSelectedPartInfo( CustomCreaturePartData partData )
	{
		if (partData != null)
		{
			partInfoSprite.SetSprite(partData.PartSettings.uiIconSprite);
			partInfoRaritySprite.SetSprite(MonoSingleton<SpriteSettingManager>.Instance.GetCustomCreaturePartRaritySprite(partData.PartSettings.rarity));
			partInfoNameText.SetText(partData.PartSettings.Name);
			partInfoLevelText.SetText(string.Format(Language.Get("ui_textformat_customcreature_partlevel_colored", "Game"), partData.Level, MonoSingleton<ColorSettingManager>.Instance.uiStatHighlightColor.ToTk2dTextColorCode(), Color.white.ToTk2dTextColorCode()));

			// One stat line per text slot. Unused slots are hidden, and bonuses beyond the slot
			// count are not shown.
			for (int i = 0; i < partInfoStatTextList.Length; ++i)
			{
				if (partData.StatBonus.HasIndex(i))
				{
					partInfoStatTextList[i].SetText(partData.StatBonus[i].GetDescription(true, true));
					partInfoStatTextList[i].gameObject.SetActiveWithCheck(true);
				}
				else
				{
					partInfoStatTextList[i].gameObject.SetActiveWithCheck(false);
				}
			}
			partInfoSprite.gameObject.SetActiveWithCheck(true);
			partInfoRaritySprite.gameObject.SetActiveWithCheck(true);
		}
		else
		{
			partInfoSprite.gameObject.SetActiveWithCheck(false);
			partInfoRaritySprite.gameObject.SetActiveWithCheck(false);
			partInfoNameText.SetText(string.Empty);
			partInfoLevelText.SetText(string.Empty);

			// Only clears the stat texts; their objects keep their current active state.
			for (int i = 0; i < partInfoStatTextList.Length; ++i)
			{
				partInfoStatTextList[i].SetText(string.Empty);
			}
		}
	}

	private void UpdatePlayerCustomCreatureUI()
	{
		// These zero defaults are what is shown when no creature is unlocked or no creature data
		// exists.
		BigNumber finalDamage = BigNumber.ZERO;
		int totalPartLevels = 0;
		int criticalChance = 0;
		float criticalDamageMultiplier = 0;
		int dodgeChance = 0;
		int speed = 0;
		float expGainMultiplier = 0;
		float allyExpGainMultiplier = 0;

		if (MonoSingleton<CustomCreatureManager>.Instance.HasUnlockedCustomCreature && MonoSingleton<CustomCreatureManager>.Instance.PlayerCustomCreatureData != null)
		{
			customCreatureUI.SetActive(true);
			customCreatureUI.AssembleCustomCreatureUI(MonoSingleton<CustomCreatureManager>.Instance.PlayerCustomCreatureData);

			var customCreatureSlot	= MonoSingleton<CustomCreatureManager>.Instance.PlayerCustomCreatureSlot;
			finalDamage				= customCreatureSlot.FinalDamage;
			totalPartLevels			= MonoSingleton<CustomCreatureManager>.Instance.TotalPartLevels;
			criticalChance			= customCreatureSlot.FinalCriticalChance;
			criticalDamageMultiplier = customCreatureSlot.FinalCriticalDamageMultiplier;
			dodgeChance				= customCreatureSlot.FinalDodgeChance;
			// Speed is rounded for display, for example 3.6 shows as 4.
			speed					= Mathf.RoundToInt(customCreatureSlot.FinalSpeed);
			// Both multipliers are divided by 100 before formatting, for example 250 shows as
			// "+2.5%".
			expGainMultiplier		= MonoSingleton<GlobalStatSystem>.Instance.CoopEXPMultiplier / 100f;
			allyExpGainMultiplier	= MonoSingleton<GlobalStatSystem>.Instance.CoopAllyEXPMultiplier / 100f;
		}
		else
		{
			customCreatureUI.SetActive(false);
		}
		
		damageText.SetLanguageFormatText("ui_textformat_damage_colored", "Game"
				, finalDamage.ToGameDisplayString()
				, MonoSingleton<ColorSettingManager>.Instance.uiStatHighlightColor2
				, Color.white);
		totalPartsOwnedText.SetLanguageFormatText("ui_popup_customcreature_text_totalpartsowned", "Game"
				, totalPartLevels
				, MonoSingleton<ColorSettingManager>.Instance.uiStatHighlightColor
				, Color.white);

		string statPercentageTextFormat	= "{0}%";
		critRateText.SetText(string.Format(statPercentageTextFormat, criticalChance));
		critDamageText.SetText(string.Format("x{0}", criticalDamageMultiplier));
		dodgeText.SetText(string.Format(statPercentageTextFormat, dodgeChance));
		speedText.SetText(speed.ToString());

		string statPercentageAddTextFormat = "+{0}%";
		expText.SetText(string.Format(statPercentageAddTextFormat, expGainMultiplier));
		allyExpText.SetText(string.Format(statPercentageAddTextFormat, allyExpGainMultiplier));
	}
	#endregion

	#region Alert Icon
	/// <summary>
	/// The tab button's icon is lit if any slot has new parts.
	/// </summary>
	private void UpdateAlertIcons()
	{
		bodyAlertIcon.SetActive( MonoSingleton<CustomCreatureManager>.Instance.HasNewBodyParts );
		legsAlertIcon.SetActive( MonoSingleton<CustomCreatureManager>.Instance.HasNewLegParts );
		lclawAlertIcon.SetActive( MonoSingleton<CustomCreatureManager>.Instance.HasNewLClawParts );
		rclawAlertIcon.SetActive( MonoSingleton<CustomCreatureManager>.Instance.HasNewRClawParts );
		buttonAlertIcon.SetActive(MonoSingleton<CustomCreatureManager>.Instance.HasNewBodyParts
														|| MonoSingleton<CustomCreatureManager>.Instance.HasNewLegParts
														|| MonoSingleton<CustomCreatureManager>.Instance.HasNewLClawParts
														|| MonoSingleton<CustomCreatureManager>.Instance.HasNewRClawParts);
	}
	#endregion
}
