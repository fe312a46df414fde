using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Shows a grid of 21 cells, 7 rows by 3 columns. Cell i shows set i of the manager's set list.
/// Cells past the end of the list get an empty creature.
/// </summary>
public class CollectionTabUI : MonoBehaviour
{

	#region constants
	/// <summary>
	/// The placement in InitPartsUI uses the literals 310 and 170. 310 equals SIZE plus MARGIN (280
	/// + 30), and 170 equals half of SIZE plus PADDING (140 + 30).
	/// </summary>
	private const float PARTS_UI_CONTAINER_WIDTH = 994.0f;
	private const float PARTS_UI_CONTAINER_HEIGHT = 1168.0f;

	private const float PARTS_UI_SIZE = 280.0f;
	private const float PARTS_UI_MARGIN_X = 30.0f;
	private const float PARTS_UI_MARGIN_Y = 30.0f;
	private const float PARTS_UI_PADDING = 30.0f;

	private const int PARTS_UI_COLUMN = 3;
	private const int PARTS_UI_ROW = 7;
	#endregion
	[Space(1)]
	public Transform customCreaturePartsUiContainer;
	public GameObject customCreaturePartsUiPrefab;

	[Header("UI Ref")]
	public tk2dTextMesh titleText;
	public tk2dTextMesh commonBonusDescText;
	public tk2dTextMesh rareBonusDescText;
	public tk2dTextMesh legendBonusDescText;


	public SpriteButton duplicateButton;

	[Header("Alerts")]
	public AlertIcon buttonAlertIcon;

	#region fields
	private List<CollectionItemUI> collectionItemUIList = new List<CollectionItemUI>();
	private CollectionItemUI selectedUI = null;
	private Dictionary<string, CollectionItemUI> itemUIDict = new Dictionary<string, CollectionItemUI>();

	[Header("ColorSettings")]
	public Color commonColor;
	public Color rareColor;
	public Color legendColor;
	#endregion fields

	public bool HasTabOpen
	{
		get;
		set;
	}

	/// <summary>
	/// Each call adds another OnNewSetAcquired subscription and another alert child, and adds cells
	/// to collectionItemUIList.
	/// </summary>
	public void Init()
	{
		InitPartsUI();

		UpdateAlertIcons();

		// The tab's alert icon is registered with two parent alert icons, one in the UI manager
		// and one in the coop pop-up.
		MonoSingleton<UIManager>.Instance.newCreaturePartAlertIcon.AddChild(buttonAlertIcon);
		// The COOP_MAIN pop-up must be a CoopMainPopUp. Otherwise the cast gives null and the next
		// line throws.
		CoopMainPopUp mainPopUp = MonoSingleton<PopUpManager>.Instance.GetPopUp(PopUpManager.PopUpType.COOP_MAIN) as CoopMainPopUp;
		mainPopUp.newCreaturePartAlertIcon.AddChild(buttonAlertIcon);
		// A newly acquired set only turns the tab button alert on. Per-cell alerts wait for
		// UpdateAlertIcons.
		MonoSingleton<CustomCreatureManager>.Instance.OnNewSetAcquired += UpdateMainAlertIcon;

		if(duplicateButton != null)
		{
			duplicateButton.gameObject.SetActiveWithCheck(false);
		}
	}

	/// <summary>
	/// Prepares the before showing pop up.
	/// </summary>
	public void PrepareBeforeShowPopUp()
	{
		UpdatePartsUI();
		UpdatePlayerCustomCreatureUI();
		UpdateAlertIcons();
	}

	public void HidePopUp()
	{
		// The new-set flags are cleared only if the tab was opened. After this the flag is false,
		// so a second call does nothing.
		if(HasTabOpen)
		{
			// The flags are cleared before the refresh so that every alert turns off.
			MonoSingleton<CustomCreatureManager>.Instance.ClearAllSetDataIsNew();
			UpdateAlertIcons();

			HasTabOpen = false;
		}
	}

	private void InitPartsUI()
	{
		// The bonus value is wrapped in a highlight color code. The percent sign follows the
		// formatted text, and white is restored after it.
		titleText.SetText(string.Format(Language.Get("ui_test_collection_swarmdmg"), MonoSingleton<ColorSettingManager>.Instance.uiStatHighlightColor2.ToTk2dTextColorCode() + "+" + MonoSingleton<CustomCreatureManager>.Instance.CurrentBonusSetDmg) + "%" + Color.white.ToTk2dTextColorCode());

		// The per-rarity bonuses are fixed at 1, 3 and 10 percent, shown as "+1%" and so on.
		commonBonusDescText.SetText(string.Format(Language.Get("ui_text_collection_common"), "+" + 1)  + "%", false);
		rareBonusDescText.SetText(string.Format(Language.Get("ui_text_collection_rare"), "+" + 3)  + "%");
		legendBonusDescText.SetText(string.Format(Language.Get("ui_text_collection_legendary"), "+" + 10)  + "%");

		customCreaturePartsUiContainer.ClearChildren();

		for(int y = 0; y < PARTS_UI_ROW; y++)
		{
			for(int x= 0; x < PARTS_UI_COLUMN; x++)
			{
				GameObject partUIObj = Instantiate(customCreaturePartsUiPrefab) as GameObject;
				partUIObj.transform.SetParent(customCreaturePartsUiContainer);

				// Column 0 gives 0 + 170 - 497 = -327, and column 2 gives 620 + 170 - 497 = 293.
				// Row 0 gives -170 + 584 = 414, and each later row is 310 lower.
				float xPos = (x * 310.0f) + 170f - (PARTS_UI_CONTAINER_WIDTH * 0.5f);
				float yPos= -(y * 310.0f) - 170f + (PARTS_UI_CONTAINER_HEIGHT * 0.5f);
				partUIObj.transform.localPosition = new Vector3(xPos, yPos, 0.0f);

				CollectionItemUI collectionItemUi = partUIObj.GetComponent<CollectionItemUI>();
				// A click on any cell is handled by SelectButtonClickHandler.
				collectionItemUi.button.OnClickUIItem += SelectButtonClickHandler;
				collectionItemUi.Init();

				// Adding to a list to track later on
				collectionItemUIList.Add(collectionItemUi);
			}
		}
		InitSpriteUI();
		UpdateAlertIcons();
	}

	/// <summary>
	/// Clicking the selected cell again turns its highlight off and clears the selection. Clicking
	/// another cell moves the highlight to it. Items without a CollectionItemUI are ignored.
	/// </summary>
	public void SelectButtonClickHandler(tk2dUIItem item)
	{
		if(item.GetComponent<CollectionItemUI>() != null)
		{
			CollectionItemUI tmp = item.GetComponent<CollectionItemUI>();

			if(tmp == selectedUI)
			{
				selectedUI.selectedUIContainer.SetActiveWithCheck(!selectedUI.selectedUIContainer.activeSelf);
				selectedUI = null;

			}
			else
			{
				if(selectedUI != null)
				{
					selectedUI.selectedUIContainer.SetActiveWithCheck(false);
				}

				tmp.selectedUIContainer.SetActiveWithCheck(true);

				selectedUI = tmp;
			}
		}
	}

	/// <summary>
	/// This is the full setup: creature model, title color, rarity icon and counts. It also maps
	/// each set's shortKey to its cell, keeping the first cell if a key repeats.
	/// </summary>
	private void InitSpriteUI()
	{
		titleText.SetText(string.Format(Language.Get("ui_test_collection_swarmdmg"), MonoSingleton<ColorSettingManager>.Instance.uiStatHighlightColor2.ToTk2dTextColorCode() + "+" + MonoSingleton<CustomCreatureManager>.Instance.CurrentBonusSetDmg) + "%" + Color.white.ToTk2dTextColorCode());


		List<CreatureSet> setList = MonoSingleton<CustomCreatureManager>.Instance.setData.creatureSetList;

		for(int i = 0; i < collectionItemUIList.Count; i++)
		{
			if(setList.HasIndex(i) == true)
			{
				CollectionItemUI ciu = collectionItemUIList[i];
				CreatureSet creatureSet = setList[i];
				// Raritys
				CustomCreaturePartSettings.Rarity rarity = setList[i].creatureData.bodyPartSettings.rarity;

				ciu.creatureUI.AssembleCustomCreatureUI(setList[i].creatureData);

				// Stays white if the rarity is not one of the three handled cases.
				Color highlightColor = Color.white;
				switch(rarity)
				{
				case CustomCreaturePartSettings.Rarity.Common:
					highlightColor = commonColor;
					break;
				case CustomCreaturePartSettings.Rarity.Rare:
					highlightColor = rareColor;
					break;
				case CustomCreaturePartSettings.Rarity.Legendary:
					highlightColor = legendColor;
					break;
				}

				ciu.titleText.SetText(Language.Get(creatureSet.shortKey, "CustomCreatures"));
				ciu.titleText.color = highlightColor;

				ciu.rarityIconSprite.SetSprite(MonoSingleton<SpriteSettingManager>.Instance.GetCustomCreaturePartRaritySprite(rarity));

				int[] amounts = GetPartsAmountFromSet(creatureSet);

				ciu.coreAmountText.SetText(amounts[0].ToString());
				ciu.leftAmountText.SetText(amounts[1].ToString());
				ciu.rightAmountText.SetText(amounts[2].ToString());
				ciu.legsAmountText.SetText(amounts[3].ToString());

				// get the count of set that user can make
				int setAmount = amounts[0];
				// The number of full sets is the smallest of the four part counts. For example,
				// {3, 2, 5, 1} gives 1. Any missing part gives 0 and the disabled color.
				for(int j = 0; j < amounts.Length; j ++)
				{
					if(amounts[j] < setAmount)
					{
						setAmount = amounts[j];
					}
				}
				ciu.setAmountText.SetText(string.Format("x{0}", setAmount.ToString()));

				if(setAmount < 1)
				{
					ciu.creatureUI.SetColorAll(ciu.disabledColor);
				}
				else
				{
					ciu.creatureUI.SetColorAll(ciu.enabledColor);
				}

				if(itemUIDict.ContainsKey(creatureSet.shortKey) == false)
				{
					itemUIDict.Add(creatureSet.shortKey, ciu);
				}
			}
			else
			{
				collectionItemUIList[i].creatureUI.AssembleCustomCreatureUI(null);
			}
		}
	}

	/// <summary>
	/// Refreshes only the title, counts and tint. Models, titles of cells and rarity icons stay as
	/// InitSpriteUI set them.
	/// </summary>
	private void UpdatePartsUI()
	{
		titleText.SetText(string.Format(Language.Get("ui_test_collection_swarmdmg"), MonoSingleton<ColorSettingManager>.Instance.uiStatHighlightColor2.ToTk2dTextColorCode() + "+" + MonoSingleton<CustomCreatureManager>.Instance.CurrentBonusSetDmg) + "%" + Color.white.ToTk2dTextColorCode());

		List<CreatureSet> setList = MonoSingleton<CustomCreatureManager>.Instance.setData.creatureSetList;

		for(int i = 0; i < collectionItemUIList.Count; i++)
		{
			if(setList.HasIndex(i))
			{
				CollectionItemUI ciu = collectionItemUIList[i];
				CreatureSet creatureSet = setList[i];

				int[] amounts = GetPartsAmountFromSet(creatureSet);


				ciu.coreAmountText.SetText(amounts[0].ToString());
				ciu.leftAmountText.SetText(amounts[1].ToString());
				ciu.rightAmountText.SetText(amounts[2].ToString());
				ciu.legsAmountText.SetText(amounts[3].ToString());

				// get the count of set that user can make
				int setAmount = amounts[0];
				for(int j = 0; j < amounts.Length; j ++)
				{
					if(amounts[j] < setAmount)
					{
						setAmount = amounts[j];
					}
				}
				ciu.setAmountText.SetText(string.Format("x{0}", setAmount.ToString()));

				if(setAmount < 1)
				{
					ciu.creatureUI.SetColorAll(ciu.disabledColor);
				}
				else
				{
					ciu.creatureUI.SetColorAll(ciu.enabledColor);
				}
			}
			else
			{
				collectionItemUIList[i].creatureUI.AssembleCustomCreatureUI(null);
			}
		}
	}

	/// <summary>
	/// Returns the counts in the order core, left claw, right claw, legs. A part's Level is used as
	/// its owned count. A part that is missing or has Level 0 or less counts as 0.
	/// </summary>
	private int[] GetPartsAmountFromSet(CreatureSet creatureSet)
	{
		// get all parts list here
		Dictionary<string, CustomCreaturePartData> partsDict = MonoSingleton<CustomCreatureManager>.Instance.GetAllPartsDictionary();

		// The array starts at zero, so any skipped part stays 0.
		int[] amounts = new int[4];
		
		// get core part amount
		string shortKey = creatureSet.creatureData.bodyPartSettings.shortKey;
		if(partsDict.ContainsKey(shortKey))
		{
			if(partsDict[shortKey].Level > 0)
			{
				amounts[0] = partsDict[shortKey].Level;
			}
		}
		
		// get left part amount
		shortKey = creatureSet.creatureData.leftClawPartSettings.shortKey;
		if(partsDict.ContainsKey(shortKey))
		{
			if(partsDict[shortKey].Level > 0)
			{
				amounts[1] = partsDict[shortKey].Level;
			}
			
		}
		
		// get right part amount
		shortKey = creatureSet.creatureData.rightClawPartSettings.shortKey;
		if(partsDict.ContainsKey(shortKey))
		{
			if(partsDict[shortKey].Level > 0)
			{
				amounts[2] = partsDict[shortKey].Level;
			}
		}
		
		// get legs part amount
		shortKey = creatureSet.creatureData.legsPartSettings.shortKey;
		if(partsDict.ContainsKey(shortKey))
		{
			if(partsDict[shortKey].Level > 0)
			{
				amounts[3] = partsDict[shortKey].Level;
			}
		}

		return amounts;
	}

	private void UpdatePlayerCustomCreatureUI()
	{
	}

	public void UpdateMainAlertIcon()
	{
		buttonAlertIcon.SetActive(true);
	}

	/// <summary>
	/// This method will compare new set data from persistent data AND current instance set data.
	/// Only true new data will have alert.
	/// </summary>
	private void UpdateAlertIcons()
	{
		Dictionary<string, CreatureSetData> setDataDict = MonoSingleton<CustomCreatureManager>.Instance.GetCreatureSetNoDict();
		List<CreatureSet> setList = MonoSingleton<CustomCreatureManager>.Instance.setData.creatureSetList;

		bool mainIconHasAlert = false;

		for(int i = 0; i < setList.Count; i++)
		{
			if(i < collectionItemUIList.Count && collectionItemUIList[i] != null)
			{
				if(setDataDict.ContainsKey(setList[i].shortKey))
				{
					if(setDataDict[setList[i].shortKey].isNew == true)
					{
						mainIconHasAlert = true;
					}

					collectionItemUIList[i].itemAlertIcon.SetActive(setDataDict[setList[i].shortKey].isNew);
				}
			}
		}

		buttonAlertIcon.SetActive(mainIconHasAlert);
	}
}
