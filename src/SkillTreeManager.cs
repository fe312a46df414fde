/*
 * Drives the upgrade screen, which has two tabs: a tree of nodes whose skills are learned with
 * points, and a lab of one-off shop items and levelled upgrades. Both tabs pay from SkillManager's
 * point balance. Start wires node, button, camera and popup events, and binds lab upgrade items to
 * SkillManager's list by index. Load binds shop items and readies popups, and Show refreshes texts
 * and lock panels and fits the UI to the camera once. Handlers spend points through SkillManager,
 * then redraw the affected nodes, the points text and the lab upgrade button, mostly reading the
 * selected node and the selected lab upgrade index.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class SkillTreeManager : MonoSingleton<SkillTreeManager>
{
	/// <summary>
	/// Added above the viewport bottom when Show places the upgrade panel.
	/// </summary>
	private const float UPGRADE_UI_HEIGHT = 186f;

	public event System.Action OnShown;
	public event System.Action OnHidden;

	public GameObject skillTreeObject;

	[Header("Nodes")]
	public SkillTreeNodeItem skillNodePrefab;
	public Transform skillNodesContainer;
	public SkillTreeNodeItem baseNode;
	public List<SkillTreeNodeItem> skillNodes;
	public Transform skillTreeLinesContainer;

	[Header("UI")]
	public Camera uiCamera;
	public tk2dUILayout skillTreeUiLayout;
	public IconText skillPointsText;
	public SpriteButton closeButton;
	public SpriteButton treeButton;
	public SpriteButton labButton;
	public tk2dTextMesh skillTreeTitleText;
	
	[Header("Skill Tree UI")]
	public tk2dUIItem deselectUiItem;
	public Transform selectedHighlight;
	public GameObject skillTreeTabObject;
	public Transform uiTopBarTransform;

	[Header("Skill Lab UI")]
	public GameObject skillLabTabObject;
	public SkillShopItem[] skillLabShopItems;
	public SkillLabUpgradeItem[] skillLabUpgradeItems;
	public SkillLabUpgradeUI skillLabUpgradeUI;

	[Header("Upgrade UI")]
	public tk2dBaseSprite upgradeSpriteIcon;
	public tk2dTextMesh upgradeNameText;
	public tk2dTextMesh upgradeDescriptionText;
	public BuyButton upgradeButton;
	public Transform upgradeUiTransform;
	public GameObject learnedPanel;
	public BuyButton resetButton;

	[Header("Other UI")]
	public ResetSkillTreePopUp resetPopUp;
	public NotEnoughGemPopUp notEnoughGemPopUp;
	public SkillTreeTutorialPopUp skillTreeTutorialPopUp;
	public GeneralMessagePopUp lockedPopUp;
	public ResetSkillTreeEffect resetSkillTreeEffect;
	public GeneralMessagePopUp skillLabLockedPopUp;
	public GeneralMessagePopUp skillLabUnlockedPopUp;
	public Transform tutorialArrowTransform;

	[Header("Camera")]
	public SkillTreeCamera skillTreeCamera;
	public Vector2 cameraTargetAspectRatio;

	[Header("Background")]
	public SpriteRenderer[] backgroundSprites;
	public SpriteRenderer shadow;
	public Vector3 shadowSmallScale;
	public Vector3 shadowBigScale;

	/// <summary>
	/// Index into skillLabUpgradeItems; it starts at 0, so the array must hold at least one item,
	/// and Start selects that item.
	/// </summary>
	private int selectedSkillUpgradeItemIndex = 0;
	/// <summary>
	/// Null until the first node click; UpgradeButtonClickHandler checks it, and ResetTree passes
	/// it on.
	/// </summary>
	private SkillTreeNodeItem selectedSkillNodeItem;
	private bool isCameraInit;
	/// <summary>
	/// Computed once in Show and reused by ToggleUpgradeUI; until Show runs it stays 0.
	/// </summary>
	private float upgradeUiTransformVisiblePosition;
	/// <summary>
	/// Value the points label shows; the count-up tween in UpdateSkillPointsText moves it between
	/// the old and new totals.
	/// </summary>
	private int currentSkillPoints;

	public bool IsSkillTreeActive
	{
		get
		{
			return skillTreeObject.activeSelf;
		}
	}

	void Start()
	{
		// Each node is painted from its skill state before subscribing, so the tree is right on
		// first display.
		for(int i = 0; i < skillNodes.Count; ++i)
		{
			skillNodes[i].UpdateNode();
			skillNodes[i].OnClick += SkillNodeClickHandler;
		}

		closeButton.OnClick += CloseButtonClickHandler;
		treeButton.OnClick += TreeButtonClickHandler;
		labButton.OnClick += LabButtonClickHandler;
		upgradeButton.OnClick += UpgradeButtonClickHandler;
		resetButton.OnClick += ResetButtonClickHandler;
		deselectUiItem.OnClick += DeselectUiItemClickHandler;
		skillTreeCamera.OnZoomAdjusted += SkillTreeCameraZoomAdjustedHandler;

		for(int i = 0; i < notEnoughGemPopUp.items.Length; ++i)
			notEnoughGemPopUp.items[i].OnItemPurchased += NotEnoughGemItemPurchasedHandler;

		// The visible panel position is not measured until Show, so the panel starts in its hidden
		// position.
		ToggleUpgradeUI(false, true);
		selectedHighlight.gameObject.SetActiveWithCheck(false);

		// Item i is bound to SkillManager's upgradeSkillList[i], so that list needs at least as
		// many entries as this array.
		for(int i = 0; i < skillLabUpgradeItems.Length; ++i)
		{
			skillLabUpgradeItems[i].SetUpgradeSkill(MonoSingleton<SkillManager>.Instance.upgradeSkillList[i]);
			skillLabUpgradeItems[i].OnClick += SkillLabUpgradeItemClickHandler;
			skillLabUpgradeItems[i].ToggleSelect(false);
		}
		skillLabUpgradeItems[selectedSkillUpgradeItemIndex].ToggleSelect(true);
		skillLabUpgradeUI.UpdateUI(skillLabUpgradeItems[selectedSkillUpgradeItemIndex].CurrentUpgradeSkill);
		UpdateSkillLabUpgradeUIButton();
		skillLabUpgradeUI.OnUpgradeButtonClick += SkillLabUpgradeUIUpgradeButtonClickHandler;
	}

	/// <summary>
	/// Buys one level of the selected lab upgrade if the balance, truncated by the (int) cast,
	/// covers CostPerLevel; 7.9 points against a cost of 8 becomes 7, so nothing happens. On
	/// success the cost is deducted before the level rises, then text, panel and button are redrawn
	/// and the effect plays at the item's icon.
	/// </summary>
	private void SkillLabUpgradeUIUpgradeButtonClickHandler()
	{
		var currentSkill = skillLabUpgradeItems[selectedSkillUpgradeItemIndex].CurrentUpgradeSkill;
		if((int)MonoSingleton<SkillManager>.Instance.SkillPoints >= currentSkill.CostPerLevel)
		{
			MonoSingleton<SkillManager>.Instance.AddSkillPoints(-currentSkill.CostPerLevel);
			MonoSingleton<SkillManager>.Instance.UpgradeSkillLevel(currentSkill);
			UpdateSkillPointsText((int)MonoSingleton<SkillManager>.Instance.SkillPoints);
			skillLabUpgradeUI.UpdateUI(currentSkill);
			UpdateSkillLabUpgradeUIButton();

			Vector3 position = skillLabUpgradeItems[selectedSkillUpgradeItemIndex].iconSprite.transform.position;
			MonoSingleton<EffectsManager>.Instance.PlayEffect(EffectsManager.Effects.SkillTree_LearnUpgrade, position);

			MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.SKILLTREE_LEARN);
		}
	}

	/// <summary>
	/// Moves the highlight from the previous item to the clicked one and stores its index, so later
	/// purchases and button checks use it.
	/// </summary>
	private void SkillLabUpgradeItemClickHandler(SkillLabUpgradeItem item)
	{
		skillLabUpgradeItems[selectedSkillUpgradeItemIndex].ToggleSelect(false);
		item.ToggleSelect(true);
		selectedSkillUpgradeItemIndex = System.Array.IndexOf(skillLabUpgradeItems, item);

		skillLabUpgradeUI.UpdateUI(item.CurrentUpgradeSkill);
		UpdateSkillLabUpgradeUIButton();

		MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.SKILLTREE_SELECT);
	}

	private void NotEnoughGemItemPurchasedHandler()
	{
		notEnoughGemPopUp.HidePopUp();
	}

	/// <summary>
	/// Prepares the screen while keeping it hidden: ShowTree brings the tree tab forward without
	/// activating skillTreeObject. Shop items are bound to shopSkillList by index, as lab upgrades
	/// are in Start.
	/// </summary>
	public void Load()
	{
		skillTreeObject.SetActive(false);
		ShowTree();

		for(int i = 0; i < skillNodes.Count; ++i)
			skillNodes[i].UpdateNode();

		for(int i = 0; i < skillLabShopItems.Length; ++i)
		{
			skillLabShopItems[i].SetShopSkill(MonoSingleton<SkillManager>.Instance.shopSkillList[i]);
			skillLabShopItems[i].OnBuyButtonClick += SkillLabShopItemBuyButtonClickHandler;
		}
		skillLabUpgradeUI.UpdateUI(skillLabUpgradeItems[selectedSkillUpgradeItemIndex].CurrentUpgradeSkill);
		UpdateSkillLabUpgradeUIButton();

		resetPopUp.Init();
		notEnoughGemPopUp.Init();
	}

	/// <summary>
	/// A shop item with a skill and enough points after the int cast pays Cost and activates;
	/// otherwise the click does nothing.
	/// </summary>
	private void SkillLabShopItemBuyButtonClickHandler(SkillShopItem skillShopItem)
	{
		if(skillShopItem.CurrentShopSkill != null && (int)MonoSingleton<SkillManager>.Instance.SkillPoints >= skillShopItem.CurrentShopSkill.Cost)
		{
			MonoSingleton<SkillManager>.Instance.AddSkillPoints(-skillShopItem.CurrentShopSkill.Cost);
			skillShopItem.CurrentShopSkill.Activate();
			UpdateSkillPointsText((int)MonoSingleton<SkillManager>.Instance.SkillPoints);
			UpdateSkillLabUpgradeUIButton();
		}
	}

	void CloseButtonClickHandler()
	{
		Hide();
	}

	void TreeButtonClickHandler()
	{
		ShowTree();
	}

	void LabButtonClickHandler()
	{
		ShowLab();
	}

	private void ResetButtonClickHandler()
	{
		resetPopUp.ShowPopUp();
	}

	/// <summary>
	/// ratio drives background alpha and shadow scale together; at 0.5 the sprites are half
	/// transparent and the shadow sits midway between the small and big scales.
	/// </summary>
	void SkillTreeCameraZoomAdjustedHandler(float ratio)
	{
		for(int i = 0; i < backgroundSprites.Length; ++i)
			RendererExtensions.SetAlpha(backgroundSprites[i], ratio);

		shadow.transform.localScale = Vector3.Lerp(shadowSmallScale, shadowBigScale, ratio);
	}

	void SkillTreeCameraZoomOutHandler()
	{
		for(int i = 0; i < backgroundSprites.Length; ++i)
			DOTweenUtils.DOToAlpha(backgroundSprites[i], 1f, 0.5f);
	}

	void SkillTreeCameraZoomInHandler()
	{
		for(int i = 0; i < backgroundSprites.Length; ++i)
			DOTweenUtils.DOToAlpha(backgroundSprites[i], 0f, 0.5f);
	}

	/// <summary>
	/// Acts only after a node has been clicked; UpgradeSkill itself rejects learned or unreachable
	/// nodes, while the text and lab button refresh regardless.
	/// </summary>
	void UpgradeButtonClickHandler()
	{
		if(selectedSkillNodeItem != null)
		{
			UpgradeSkill(selectedSkillNodeItem);
			UpdateSkillPointsText((int)MonoSingleton<SkillManager>.Instance.SkillPoints);
			UpdateSkillLabUpgradeUIButton();

			MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.SKILLTREE_LEARN);
		}
	}

	/// <summary>
	/// Clicking empty space hides the panel and highlight but leaves selectedSkillNodeItem as it
	/// was.
	/// </summary>
	void DeselectUiItemClickHandler()
	{
		ToggleUpgradeUI(false, true);
		selectedHighlight.gameObject.SetActiveWithCheck(false);
	}

	void SkillNodeClickHandler(SkillTreeNodeItem nodeItem)
	{
		ToggleUpgradeUI(true, true);
		selectedSkillNodeItem = nodeItem;
		UpdateUpgradeUI(selectedSkillNodeItem);
		selectedHighlight.gameObject.SetActiveWithCheck(true);
		// The highlight sits at the node, 10 units further on z, and is sized from the skill's
		// settings.
		selectedHighlight.position = nodeItem.transform.position + new Vector3(0f, 0f, 10f);
		selectedHighlight.localScale = nodeItem.Skill.settings.GetSelectedSize();

		MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.SKILLTREE_SELECT);
	}
	
	/// <summary>
	/// Fills the panel for a node in one of three states. The base node shows only the reset
	/// button, enabled once any points were spent. A learned skill shows the learned panel and
	/// stops. Otherwise the buy button shows the cost and is enabled when the node is reachable and
	/// the cost does not exceed the points; cost 3 with 2 points disables it.
	/// </summary>
	public void UpdateUpgradeUI(SkillTreeNodeItem nodeItem)
	{
		SkillManager.Skill skill = nodeItem.Skill;
		upgradeSpriteIcon.SetSprite(skill.settings.icon);
		upgradeNameText.SetText(skill.settings.Name, true);
		upgradeDescriptionText.SetText(skill.settings.Description, true);
		
		if(nodeItem.isBaseNode)
		{
			resetButton.gameObject.SetActiveWithCheck(true);
			upgradeButton.gameObject.SetActiveWithCheck(false);
			learnedPanel.SetActiveWithCheck(false);

			if(MonoSingleton<SkillManager>.Instance.SkillPointsSpent > 0)
				resetButton.IsEnabled = true;
			else
				resetButton.IsEnabled = false;
		}
		else
		{
			resetButton.gameObject.SetActiveWithCheck(false);

			if(skill.learned)
			{
				learnedPanel.SetActiveWithCheck(true);
				upgradeButton.gameObject.SetActiveWithCheck(false);
				return;
			}
			else
			{
				learnedPanel.SetActiveWithCheck(false);
				upgradeButton.gameObject.SetActiveWithCheck(true);
				upgradeButton.UpdateCostText(skill.settings.cost);
				upgradeButton.IsEnabled = 
					!skill.learned && 
					nodeItem.CanBeLearned && 
						!(skill.settings.cost > (int)MonoSingleton<SkillManager>.Instance.SkillPoints);
			}
		}
	}
	
	public void UpgradeSkill(SkillTreeNodeItem nodeItem)
	{
		SkillManager.Skill skill = nodeItem.Skill;

		if(!skill.learned && nodeItem.CanBeLearned)
		{
			// SkillManager.LearnSkill decides and charges; the panel and node are redrawn only
			// when it returns true.
			if(MonoSingleton<SkillManager>.Instance.LearnSkill(skill))
			{
				UpdateUpgradeUI(nodeItem);
				nodeItem.UpdateNode();

				// Neighbours are redrawn because their CanBeLearned depends on this node now being
				// learned.
				for(int i = 0; i < nodeItem.adjacentItems.Count; ++i)
					nodeItem.adjacentItems[i].UpdateNode();

				// The effect follows the node size; any other size falls back to the big effect.
				EffectsManager.Effects effect;
				switch(nodeItem.Skill.settings.nodeSize)
				{
				case SkillSettings.NodeSize.Large:
					effect = EffectsManager.Effects.SkillTree_LearnBig;
					break;

				case SkillSettings.NodeSize.Medium:
					effect = EffectsManager.Effects.SkillTree_LearnMedium;
					break;

				case SkillSettings.NodeSize.Small:
					effect = EffectsManager.Effects.SkillTree_LearnSmall;
					break;

				default:
					effect = EffectsManager.Effects.SkillTree_LearnBig;
					break;
				}
				MonoSingleton<EffectsManager>.Instance.PlayEffect(effect, nodeItem.transform.position);
			}
		}
	}

	void ToggleUpgradeUI(bool show, bool hasAnimation = true)
	{
		// Stops any slide in progress so two tweens don't move the panel at once. Animated moves
		// run at 1200 units per second, so the duration grows with distance; without animation the
		// panel jumps. -2334 is the hidden Y.
		upgradeUiTransform.DOKill();
		if(hasAnimation)
		{
			if(show)
				upgradeUiTransform.DOLocalMoveY(upgradeUiTransformVisiblePosition, 1200).SetSpeedBased().SetEase(Ease.InOutSine);
			else
				upgradeUiTransform.DOLocalMoveY(-2334, 1200).SetSpeedBased().SetEase(Ease.InOutSine);
		}
		else
		{
			if(show)
				upgradeUiTransform.SetLocalPositionY(upgradeUiTransformVisiblePosition);
			else
				upgradeUiTransform.SetLocalPositionY(-2334);
		}
	}

	public void Show()
	{
		UpdateSkillPointsText((int)MonoSingleton<SkillManager>.Instance.SkillPoints);
		UpdateSkillLabUpgradeUIButton();
		// Tab objects keep their own activeSelf while the parent is off, so lock panels can be
		// checked before skillTreeObject is shown.
		CheckLockedPopUps();
		MonoSingleton<TutorialManager>.Instance.CheckGeneLabUnlocked();

		skillTreeObject.SetActive(true);

		// Layout fitting runs only on the first Show; later calls reuse the stored positions and
		// camera size.
		if(!isCameraInit)
		{
			skillTreeUiLayout.FitToCamera(uiCamera, Tk2dExtensions.CameraFitMode.StretchHorizontal);

			var viewPortRect = uiCamera.GetViewportRect2D();
			var yMin = viewPortRect.yMin;
			var yMax = viewPortRect.yMax;

			// The visible panel Y sits UPGRADE_UI_HEIGHT above the viewport bottom, relative to
			// the parent, clamped to -1830..-1734. With parent y 0 and yMin -2000 it is -1814;
			// with yMin -1900 it would be -1714, clamped to -1734.
			upgradeUiTransformVisiblePosition = Mathf.Clamp(
				(-upgradeUiTransform.parent.position.y + yMin) + UPGRADE_UI_HEIGHT,
				-1830f,
				-1734f);
			skillLabUpgradeUI.transform.SetLocalPositionY(upgradeUiTransformVisiblePosition);
			// The top bar follows the viewport top, kept between 0 and 80.
			uiTopBarTransform.SetLocalPositionY(Mathf.Clamp(-uiTopBarTransform.parent.position.y + yMax, 0f, 80f));

			// On screens taller than the target shape, the zoomed-out size grows in proportion. A
			// target of (9, 16) gives 1.778, and a viewport ratio of 2.0 turns a size of 10 into
			// 11.25. Wider screens keep the set size.
			var uiAspectRatio = cameraTargetAspectRatio.y / cameraTargetAspectRatio.x;
			var ratio = viewPortRect.height / viewPortRect.width;
			if(ratio > uiAspectRatio)
			{
				var zoomedOutOrthographicSize = (skillTreeCamera.zoomedOutOrthographicSize / uiAspectRatio) * ratio;
				skillTreeCamera.zoomedOutOrthographicSize = zoomedOutOrthographicSize;
			}

			isCameraInit = true;
		}

		if(OnShown != null)
			OnShown();
	}

	public void Hide()
	{
		skillTreeObject.SetActive(false);

		// Closing may show an interstitial, left to AdManager under the "gene_tree" key.
		MonoSingleton<AdManager>.Instance.ShowInterstitialWithChance("gene_tree");

		if(OnHidden != null)
			OnHidden();
	}

	/// <summary>
	/// The active tab's own button is disabled, and pinch zoom is on only for the tree.
	/// </summary>
	public void ShowTree()
	{
		skillTreeTabObject.SetActiveWithCheck(true);
		skillLabTabObject.SetActiveWithCheck(false);
		labButton.IsEnabled = true;
		treeButton.IsEnabled = false;
		skillTreeCamera.isPinchZoomEnabled = true;

		CheckLockedPopUps();

		skillTreeTitleText.SetText(Language.Get("ui_skilltree_title", "Game"), true);
	}

	public void ShowLab()
	{
		skillTreeTabObject.SetActiveWithCheck(false);
		skillLabTabObject.SetActiveWithCheck(true);
		labButton.IsEnabled = false;
		treeButton.IsEnabled = true;
		skillTreeCamera.isPinchZoomEnabled = false;

		CheckLockedPopUps();

		skillTreeTitleText.SetText(Language.Get("ui_skilllab_title", "Game"), true);

		// The node upgrade panel belongs to the tree tab, so switching to the lab hides it at
		// once.
		ToggleUpgradeUI(false, false);
	}

	/// <summary>
	/// Chooses lock panels from whichever tab is active, so it must run after tabs switch. The tree
	/// stays locked until PrestigeCount is above 0. The lab stays locked until at least 50 skill
	/// points have been collected all-time.
	/// </summary>
	void CheckLockedPopUps()
	{
		if(skillTreeTabObject.activeSelf)
		{
			skillLabLockedPopUp.gameObject.SetActive(false);

			if(PlayerSystem.Instance.PrestigeCount > 0)
				lockedPopUp.gameObject.SetActive(false);
			else
				lockedPopUp.gameObject.SetActive(true);
		}
		else if(skillLabTabObject.activeSelf)
		{
			lockedPopUp.gameObject.SetActive(false);

			if(MonoSingleton<StatisticsManager>.Instance.GetStatistic(StatisticsManager.AllTimeStatisticsType.AccumulatedSkillPointsCollected) >= 50)
			{
				skillLabLockedPopUp.gameObject.SetActive(false);
			}
			else
			{
				skillLabLockedPopUp.gameObject.SetActive(true);
			}
		}
	}

	public void UpdateSkillPointsText(int skillPoints, bool showAnimation = false)
	{
		// Finishes any running count-up tagged with this text, setting currentSkillPoints to its
		// target, so a new call starts from a settled value. With animation the label counts from
		// currentSkillPoints to skillPoints over one second; otherwise it jumps.
		skillPointsText.DOComplete();
		if(showAnimation)
		{
			DOTween.To(() => { return currentSkillPoints; }, (x) => { currentSkillPoints = x; }, skillPoints, 1f)
				.OnUpdate(() =>
				{
					skillPointsText.SetText(currentSkillPoints.ToString());
				})
				.SetId(skillPointsText);
		}
		else
		{
			skillPointsText.SetText(skillPoints.ToString());
			currentSkillPoints = skillPoints;
		}
	}
	
	public void ShowNotEnoughGemPopUp(int gemsNeeded)
	{
		notEnoughGemPopUp.UpdateListItems(gemsNeeded);
		notEnoughGemPopUp.ShowPopUp();
	}

	/// <summary>
	/// Resets visuals only; ResetNode skips the base node, so the base and its neighbours are
	/// redrawn afterwards. The points text updates in the effect's completion callback, counting up
	/// once the effect ends.
	/// </summary>
	public void ResetTree(int skillPointAmount)
	{
		for(int i = 0; i < skillNodes.Count; ++i)
			skillNodes[i].ResetNode();

		baseNode.UpdateNode();
		for(int i = 0; i < baseNode.adjacentItems.Count; ++i)
			baseNode.adjacentItems[i].UpdateNode();

		UpdateUpgradeUI(selectedSkillNodeItem);

		resetSkillTreeEffect.skillPointAmount = skillPointAmount;
		// Handed to the reset effect with the amount; GiveFreeSkillPoints passes 3 for both.
		resetSkillTreeEffect.skillPointCount = 10;
		resetSkillTreeEffect.PlayEffect(null, delegate
		{
			UpdateSkillPointsText((int)MonoSingleton<SkillManager>.Instance.SkillPoints, true);
			UpdateSkillLabUpgradeUIButton();
		});
	}

	/// <summary>
	/// Plays the same effect as a reset without touching nodes, then animates the text to
	/// SkillManager's balance.
	/// </summary>
	public void GiveFreeSkillPoints()
	{
		resetSkillTreeEffect.skillPointAmount = 3;
		resetSkillTreeEffect.skillPointCount = 3;
		resetSkillTreeEffect.PlayEffect(null, delegate
		{
			UpdateSkillPointsText((int)MonoSingleton<SkillManager>.Instance.SkillPoints, true);
			UpdateSkillLabUpgradeUIButton();
		});
	}

	public void ShowTutorialPopUp1()
	{
		skillTreeTutorialPopUp.ShowSkillTreeTutorialPopUp();
	}

	public void ShowTutorialPopUp2()
	{
		skillTreeTutorialPopUp.ShowSkillPointTutorialPopUp();
	}

	public void ShowGeneLabTutorialPopUp()
	{
		skillLabUnlockedPopUp.ShowPopUp();
	}

	public void HideGeneLabTutorialPopUp()
	{
		skillLabUnlockedPopUp.HidePopUp();
	}

	/// <summary>
	/// Enables the lab upgrade button when the truncated balance reaches the selected upgrade's
	/// CostPerLevel; 5 points against a cost of 5 enables it.
	/// </summary>
	private void UpdateSkillLabUpgradeUIButton()
	{
		var skill = skillLabUpgradeItems[selectedSkillUpgradeItemIndex].CurrentUpgradeSkill;
		if((int)MonoSingleton<SkillManager>.Instance.SkillPoints >= skill.CostPerLevel)
			skillLabUpgradeUI.ToggleUpgradeButton(true);
		else
			skillLabUpgradeUI.ToggleUpgradeButton(false);
	}
}
