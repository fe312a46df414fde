using System;

using UnityEngine;


public class EvolutionPopUp : PopUp
{
	public MenuTabButton[] tabButtons;
	public Transform[] tabs;
	
	public tk2dTextMesh[] familyCountText;
	public tk2dTextMesh[] familyBonusDamageText;
	
	public SpriteButton facebookShareButton;
	
	public EvolutionPopUpItem[] items;
	
	public AlertIcon amethystAlertIcon;
	public AlertIcon emeraldAlertIcon;
	public AlertIcon garnetAlertIcon;
	
	public EvolutionPopUpItem[] amethystItems;
	public EvolutionPopUpItem[] emeraldItems;
	public EvolutionPopUpItem[] garnetItems;
	
	public GameObject evolutionDataInfoObject;
	public tk2dUIItem evolutionDataInfoUiItem;
	public tk2dBaseSprite evolutionDataInfoSprite;
	public tk2dTextMesh evolutionDataInfoNameText;
	public tk2dTextMesh[] evolutionDataInfoStatsText;
	
	public tk2dTextMesh evolutionDataInfoGildLevelText;
	public GameObject evolutionDataInfoGildLevelIconObject;

	public tk2dUIScrollableArea[] scrollableAreas;
	
	private bool isShowingEvolutionDataInfo;

	#region Init
	public override bool Init()
	{
		if (base.Init()) 
		{
			for (int i = 0; i < tabButtons.Length; i++)
				tabButtons[i].OnClickUIItem += TabButtonClickHandler;

			facebookShareButton.OnClick += FacebookShareClickHandler;

			// Alert icons form a chain: each item's icon feeds its family icon, which feeds the
			// evolution button icon on the menu popup.
			MenuPopUp menuPopUp = (MenuPopUp)MonoSingleton<PopUpManager>.Instance.GetPopUp(PopUpManager.PopUpType.MENU);
			menuPopUp.evolutionButtonAlertIcon.AddChild(amethystAlertIcon);
			menuPopUp.evolutionButtonAlertIcon.AddChild(emeraldAlertIcon);
			menuPopUp.evolutionButtonAlertIcon.AddChild(garnetAlertIcon);

			for (int i = 0; i < amethystItems.Length; i++)
			{
				amethystItems[i].Init();
				amethystAlertIcon.AddChild(amethystItems[i].alertIcon);
				
				amethystItems[i].OnEvolutionItemClicked += EvolutionItemClickedHandler;
			}
			
			for (int i = 0; i < emeraldItems.Length; i++)
			{
				emeraldItems[i].Init();
				emeraldAlertIcon.AddChild(emeraldItems[i].alertIcon);
				
				emeraldItems[i].OnEvolutionItemClicked += EvolutionItemClickedHandler;
			}

			for (int i = 0; i < garnetItems.Length; i++)
			{
				garnetItems[i].Init();
				garnetAlertIcon.AddChild(garnetItems[i].alertIcon);
				
				garnetItems[i].OnEvolutionItemClicked += EvolutionItemClickedHandler;
			}

			gameObject.SetActive(true);
			// enable everything to show first page
			for (int i = 0; i < tabs.Length; i++)
				tabs[i].gameObject.SetActive(true);
			
			// The popup is left inactive after this, so it stays hidden until it is shown.
			gameObject.SetActive(false);

			// set up to first tab page
			TabButtonClickHandler(tabButtons[0].GetUIItem());
			
			evolutionDataInfoUiItem.OnClick += EvolutionDataInfoUiItemClickHandler;

			for (int i = 0; i < scrollableAreas.Length; i++) 
			{
				scrollableAreas[i].OnScroll += ScrollableAreaScrolledHandler;
			}

			return true;
		}
		
		return false;
	}

	public override void HidePopUp(bool isSilent = false)
	{
		base.HidePopUp(isSilent);
		
		// New-evolution markers on every item are cleared once the popup is closed.
		for (int i = 0; i < amethystItems.Length; i++)
			amethystItems[i].ClearNewEvolution();
			
		for (int i = 0; i < emeraldItems.Length; i++)
			emeraldItems[i].ClearNewEvolution();
			
		for (int i = 0; i < garnetItems.Length; i++)
			garnetItems[i].ClearNewEvolution();
	}
	#endregion

	#region GUI Events
	private void ScrollableAreaScrolledHandler(tk2dUIScrollableArea scrollableArea) 
	{
		// Non-forced, so a scroll during the tap that opened the panel does not close it.
		HideEvolutionDataInfo(false);	
	}

	private void TabButtonClickHandler(tk2dUIItem uiItem)
	{
		MenuTabButton tabButton = uiItem.GetComponent<MenuTabButton>();
		
		// tabs must be ordered to match tabButtons. A button not in the array gives -1 and the
		// tabs lookup then throws.
		int currentTabIndex = Array.IndexOf(tabButtons, tabButton);
		
		for (int i = 0; i < tabButtons.Length; i++)
			tabButtons[i].IsEnabled = true;
			
		for (int i = 0; i < tabs.Length; i++)
			tabs[i].gameObject.SetActive(false);
			
		tabButton.IsEnabled = false;
		tabs[currentTabIndex].gameObject.SetActive(true);

		// Forced, so a tab change always closes the panel even while the flag is set.
		HideEvolutionDataInfo(true);
	}

	protected override void PrepareBeforeShowPopUp()
	{
		base.PrepareBeforeShowPopUp();
		
		// Index i selects CreatureSlots, the evolution counts and familyBonusDamageText. Each must
		// have at least as many entries as familyCountText.
		for (int i = 0; i < familyCountText.Length; i++) 
		{
			PlayerCreatureSlot slot = PlayerCreatureSystem.Instance.CreatureSlots[i];
			int count = EvolutionManager.Instance.GetSlotEvolutionCount(i);
			int totalCount = EvolutionManager.Instance.GetSlotTotalEvolutionCount(i);
			int nextCount = EvolutionManager.Instance.GetNextCount(count);
			
			familyCountText[i].SetText(string.Format(Language.Get("ui_popup_evolution_textformat_count", "Game"), 
			                                         slot.CreatureFamilyName, count, totalCount, 
			                                         ColorSettingManager.Instance.uiStatHighlightColor.ToTk2dTextColorCode(), Color.white.ToTk2dTextColorCode()), true);
			
			string bonusLine1 = string.Format(Language.Get("ui_popup_evolution_textformat_damagebonus", "Game"), 
			                                  EvolutionManager.Instance.GetStatAmount(count), 
			                                  ColorSettingManager.Instance.uiStatHighlightColor2.ToTk2dTextColorCode(), Color.white.ToTk2dTextColorCode());
			
			string bonusLine2 = string.Empty;
			// Until a family is complete, the second line shows the next threshold and its bonus.
			// Once complete, a fixed completed text replaces it.
			if (count < totalCount) 
			{
				bonusLine2 = string.Format(Language.Get("ui_popup_evolution_textformat_damagebonus_incompleted", "Game"), 
				                           nextCount, EvolutionManager.Instance.GetStatAmount(nextCount),
				                           ColorSettingManager.Instance.uiStatHighlightColor.ToTk2dTextColorCode(), 
				                           ColorSettingManager.Instance.uiStatHighlightColor2.ToTk2dTextColorCode(), Color.white.ToTk2dTextColorCode());
			}
			else 
			{
				bonusLine2 = Language.Get("ui_popup_evolution_text_damagebonus_completed", "Game");
			}
			
			string bonus = string.Format(Language.Get("ui_popup_evolution_textformat_count_line2", "Game"), bonusLine1, bonusLine2);
			familyBonusDamageText[i].SetText(bonus, true);			
		}

		for (int i = 0; i < scrollableAreas.Length; i++) 
		{
			// Each show scrolls every list back to the top.
			scrollableAreas[i].Value = 0f;
		}

		evolutionDataInfoObject.SetActiveWithCheck(false);
	}

	private void FacebookShareClickHandler()
	{
		GameManager.Instance.ShareFacebookStats();
	}
	
	private void EvolutionDataInfoUiItemClickHandler() 
	{
		HideEvolutionDataInfo(false);
	}

	private void EvolutionItemClickedHandler(EvolutionData evolutionData) 
	{
		// While the panel is visible, item taps are ignored instead of swapping its content.
		if(!evolutionDataInfoObject.activeSelf)
		{
			ShowEvolutionDataInfo(evolutionData);
			// Set after showing, so the next non-forced hide is ignored once.
			isShowingEvolutionDataInfo = true;
		}
	}
	
	private void ShowEvolutionDataInfo(EvolutionData evolutionData) 
	{
		evolutionDataInfoSprite.SetSprite(evolutionData.creatureData.upgradeThumbnail);
		
		evolutionDataInfoNameText.SetText(evolutionData.CreatureName, true);
		
		for (int i = 0; i < evolutionDataInfoStatsText.Length; i++) 
		{
			// Stat rows beyond the number of bonuses are hidden.
			if (evolutionData.statBonus.Length > i) 
			{
				evolutionDataInfoStatsText[i].gameObject.SetActive(true);
				evolutionDataInfoStatsText[i].SetText(evolutionData.statBonus[i].GetDescription(), true);
			}
			else 
			{
				evolutionDataInfoStatsText[i].gameObject.SetActive(false);
			}
		}
		
		int gildLevel = EvolutionManager.Instance.GetEvolutionCreatureInfo(evolutionData.creatureData.shortKey).gildLevel;
		// A gild level of 0 or less hides both the number and its icon.
		if (gildLevel > 0) 
		{
			evolutionDataInfoGildLevelText.SetText(gildLevel.ToString(), true);
			evolutionDataInfoGildLevelText.gameObject.SetActiveWithCheck(true);
			evolutionDataInfoGildLevelIconObject.SetActiveWithCheck(true);
		}
		else 
		{
			evolutionDataInfoGildLevelText.gameObject.SetActiveWithCheck(false);
			evolutionDataInfoGildLevelIconObject.SetActiveWithCheck(false);
		}

		evolutionDataInfoObject.SetActiveWithCheck(true);
	}
	
	/// <summary>
	/// While isShowingEvolutionDataInfo is set, the first non-forced call only clears the flag and
	/// keeps the panel visible. This lets the panel survive a hide triggered by the same tap that
	/// opened it. Sequence: item tap shows it, the next tap clears the flag, a further tap hides
	/// it.
	/// </summary>
	private void HideEvolutionDataInfo(bool force) 
	{
		if (force || !isShowingEvolutionDataInfo) 
		{
			if (evolutionDataInfoObject.activeSelf) 
			{
				evolutionDataInfoObject.SetActiveWithCheck(false);
			}
		}
		else 
		{
			isShowingEvolutionDataInfo = false;
		}
	}
	#endregion
}
