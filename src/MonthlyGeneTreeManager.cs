using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using Newtonsoft.Json;

/// <summary>
/// Singleton controller for the monthly event tree: it handles node selection, the sliding upgrade
/// panel, the locked pop-up and a one-time camera fit on the first Show.
/// </summary>
public class MonthlyGeneTreeManager : MonoSingleton<MonthlyGeneTreeManager>
{
	public event Action OnShown;
	public event Action OnHidden;

	private const float UPGRADE_UI_HEIGHT = 186.0f;

	public GameObject skillTreeObject;

    [Header("Nodes")]
	public MonthlyTreeNodeItem skillNodePrefab;
	public Transform skillNodesContainer;
	public MonthlyTreeNodeItem baseNode;
	public List<MonthlyTreeNodeItem> skillNodes;
	public Transform skillTreeLinesContainer;

	[Header("UI")]
	public Camera uiCamera;
    public tk2dUILayout skillTreeUiLayout;
    public IconText skillPointsText;
	public SpriteButton closeButton;
	public SpriteButton treeButton;
	public tk2dTextMesh skillTreeTitleText;

	[Header("Skill Tree UI")]
	public tk2dUIItem deselectUiItem;
	public Transform selectedHighlight;
	public GameObject skillTreeTabObject;
	public Transform uiTopBarTransform;

	[Header("Upgrade UI")]
	public tk2dBaseSprite upgradeSpriteIcon;
	public tk2dTextMesh upgradeNameText;
	public tk2dTextMesh upgradeDescriptionText;
	public BuyButton upgradeButton;
	public Transform upgradeUiTransform;
	public GameObject learnedPanel;
	public BuyButton resetButton;

	[Header("Other UI")]
    public ResetMonthlySkillTreePopUp resetPopUp;
    public NotEnoughGemPopUp notEnoughGemPopUp;
    public SkillTreeTutorialPopUp skillTreeTutorialPopUp;
    public GeneralMessagePopUp lockedPopUp;
    public ResetSkillTreeEffect resetSkillTreeEffect;
    public Transform tutorialArrowTransform;

    [Header("Camera")]
    public SkillTreeCamera skillTreeCamera;
    public Vector2 cameraTargetAspectRatio;

    [Header("Background")]
    public SpriteRenderer[] backgroundSprites;
    public SpriteRenderer shadow;
    public Vector3 shadowSmallScale;
    public Vector3 shadowBigScale;

    private MonthlyTreeNodeItem selectedSkillNodeItem;

	private bool isCameraInit = false;
	private float upgradeUiTransformVisiblePosition;

	public bool IsSkillTreeActive { get { return skillTreeObject.activeSelf; } }

    private Dictionary<int, int> eventSkillList;
    private string savedEventId;

	/// <summary>
	/// Setup entry point. The tree starts hidden with the tree tab selected, then the pop-ups are
	/// initialised, then event skill data is applied and every node is refreshed.
	/// </summary>
	public void Load()
	{
        skillTreeObject.SetActive(false);

		ShowTree();

        resetPopUp.Init();
        notEnoughGemPopUp.Init();

        CheckEventHandler();
	}

    private void CheckEventHandler()
    {    
        UnityEngine.Debug.Log("monthly gene tree manager check");
        if (EventsManager.Instance.GetEventByEventCode("MONTHLY") != null && EventsManager.Instance.GetEventByEventCode("MONTHLY").id != savedEventId)
        {
            string skillStringData = EventsManager.Instance.GetEventByEventCode("MONTHLY").serverEventDataString;
            InitRandomizedSkillListBasedOnList(eventSkillList);
            Debug.LogFormat("Event skill data : {0}", JsonConvert.SerializeObject(eventSkillList));
        }

        // Every node is recoloured here whether or not event data was applied, so each one
        // reflects its current learned state.
        for(int i =0; i < skillNodes.Count; i++)
        {
            skillNodes[i].UpdateNode();
        }
    }

	private void Start()
	{
        closeButton.OnClick += CloseButtonClickHandler;
        treeButton.OnClick += TreeButtonClickHandler;
        upgradeButton.OnClick += UpgradeButtonClickHandler;
        resetButton.OnClick += ResetButtonClickHandler;
        deselectUiItem.OnClick += DeselectUiItemClickHandler;
        skillTreeCamera.OnZoomAdjusted += SkillTreeCameraZoomAdjustedHandler;


        for (int i = 0; i < notEnoughGemPopUp.items.Length; i++)
        {
            notEnoughGemPopUp.items[i].OnItemPurchased += NotEnoughGemItemPurchasedHandler;
        }

        for (int i = 0; i < skillNodes.Count; i++)
		{
			skillNodes[i].UpdateNode();
			skillNodes[i].OnClick += SkillNodeClickHandler;
		}

		// The panel starts at its hidden Y. Its visible Y is only computed by the first Show.
		ToggleUpgradeUI(false, true);
		selectedHighlight.gameObject.SetActiveWithCheck(false);

        // The reset button is only turned on again by UpdateUpgradeUI, when the base node is
        // selected.
        resetButton.gameObject.SetActive(false);
	}

    /// <summary>
    /// Picks one candidate skill per node from its possibleSkillData. A positive seed repeats the
    /// same picks; zero or a negative seed uses the tick count.
    /// </summary>
    public void InitRandomizedSkillList(int seed = 0)
    {
        if (seed > 0)
        {
            UnityEngine.Random.InitState(seed);
        }
        else
        {
            UnityEngine.Random.InitState(Environment.TickCount);
        }
        for (int i = 0; i < skillNodes.Count; i++)
        {
            if (skillNodes[i].possibleSkillData != null)
            {
                // The candidate list is copied first, so the node's own possibleSkillList is never
                // passed to ChoiceN.
                List<SkillSettings> chosenPossibleSkillList = RandomEx.ChoiceN(new List<SkillSettings>(skillNodes[i].possibleSkillData.possibleSkillList), 1);
                if(skillNodes[i].Skill == null)
                {
                    Debug.LogWarning("skill is null");
                    continue; 
                }
                if (chosenPossibleSkillList[0] != null)
                {
                    skillNodes[i].Skill.Init(chosenPossibleSkillList[0]);
                }
            }
        }
        // Reseeds from the tick count so that Random calls made after this do not follow the seed
        // above.
        UnityEngine.Random.InitState(Environment.TickCount);
    }

    /// <summary>
    /// Applies chosen indices keyed by skillNodeId, for example {3: 1} gives the node with id 3 its
    /// second candidate. A null map does nothing, and an absent id or an index below 0 or at or
    /// past Count leaves that node's skill unchanged.
    /// </summary>
    public void InitRandomizedSkillListBasedOnList(Dictionary<int, int> skillList)
    {
        if (skillList == null)
        {
            return;
        }
        for (int i = 0; i < skillNodes.Count; i++)
        {
            int skillNodeIndex = skillNodes[i].skillNodeId;
            if (skillList.ContainsKey(skillNodeIndex) && skillList[skillNodeIndex] >= 0 && skillList[skillNodeIndex] < skillNodes[i].possibleSkillData.possibleSkillList.Count)
            {
                skillNodes[i].Skill.Init(skillNodes[i].possibleSkillData.possibleSkillList[skillList[skillNodeIndex]]);
            }
        }

    }

    private void NotEnoughGemItemPurchasedHandler()
    {
        notEnoughGemPopUp.HidePopUp();
    }

	private void CloseButtonClickHandler()
	{
		Hide();
	}

	private void TreeButtonClickHandler()
	{
        ShowTree();

	}

    private void ResetButtonClickHandler()
    {
        resetPopUp.ShowPopUp();
    }

    /// <summary>
    /// ratio drives background alpha and shadow scale together: 0 means transparent backgrounds and
    /// shadowSmallScale, 1 means opaque and shadowBigScale, and 0.5 is halfway for both.
    /// </summary>
    private void SkillTreeCameraZoomAdjustedHandler(float ratio)
    {
        for (int i = 0; i < backgroundSprites.Length; i++)
        {
            backgroundSprites[i].SetAlpha(ratio);
        }
        shadow.transform.localScale = Vector3.Lerp(shadowSmallScale, shadowBigScale, ratio);
    }

    private void SkillTreeCameraZoomOutHandler()
    {
        for (int i = 0; i < backgroundSprites.Length; i++)
        {
            backgroundSprites[i].DOToAlpha(1f, 0.5f);
        }
    }
    private void SkillTreeCameraZoomInHandler()
    {
        for (int i = 0; i < backgroundSprites.Length; i++)
        {
            backgroundSprites[i].DOToAlpha(0f, 0.5f);
        }
    }

    private void UpgradeButtonClickHandler()
	{
		if (selectedSkillNodeItem != null)
		{
			UpgradeSkill(selectedSkillNodeItem);
            MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.SKILLTREE_LEARN);

        }
	}

	private void DeselectUiItemClickHandler()
	{
		ToggleUpgradeUI(false, true);
		selectedHighlight.gameObject.SetActiveWithCheck(false);
	}

    private void SkillNodeClickHandler(MonthlyTreeNodeItem nodeItem)
	{
        // The panel starts sliding in before it is filled; the slide is tweened, so the new
        // content is already there when it becomes visible.
        ToggleUpgradeUI(true, true);
		selectedSkillNodeItem = nodeItem;
		UpdateUpgradeUI(selectedSkillNodeItem);
		selectedHighlight.gameObject.SetActiveWithCheck(true);

		// Some kind of weird offset because the other nodes has weird offset
		selectedHighlight.position = nodeItem.transform.position + new Vector3(0f, 0f, 10f);

        // The highlight is resized per skill so it matches the selected node's size.
        selectedHighlight.localScale = nodeItem.Skill.settings.GetSelectedSize();

        MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.SKILLTREE_SELECT);
    }

	/// <summary>
	/// The base node only shows the reset button. Other nodes show either the learned panel or the
	/// buy button with the skill cost, never both.
	/// </summary>
	public void UpdateUpgradeUI(MonthlyTreeNodeItem nodeItem)
	{
		SkillManager.Skill skill = nodeItem.Skill;

		upgradeSpriteIcon.SetSprite(skill.settings.icon);
		upgradeNameText.SetText(skill.settings.Name);
		upgradeDescriptionText.SetText(skill.settings.Description);

        if (nodeItem.isBaseNode)
        {
            resetButton.gameObject.SetActiveWithCheck(true);
            upgradeButton.gameObject.SetActiveWithCheck(false);
            learnedPanel.SetActiveWithCheck(false);
        }
        else
        {
            resetButton.gameObject.SetActiveWithCheck(false);

            if (skill.learned)
            {
                learnedPanel.SetActiveWithCheck(true);
                upgradeButton.gameObject.SetActiveWithCheck(false);
            }
            else
            {
                learnedPanel.SetActiveWithCheck(false);
                upgradeButton.gameObject.SetActiveWithCheck(true);
                upgradeButton.UpdateCostText(skill.settings.cost);
            }
        }
	}

	public void UpgradeSkill(MonthlyTreeNodeItem nodeItem)
	{
		SkillManager.Skill skill = nodeItem.Skill;
		if (!skill.learned && nodeItem.CanBeLearned)
		{
		}
	}

	private void ToggleUpgradeUI(bool show, bool hasAnimation = true)
	{
		// Killing running tweens first lets a new slide replace one still in progress instead of
		// competing with it.
		upgradeUiTransform.DOKill();

		if (hasAnimation)
		{
			if (show)
			{
				// Speed-based at 1200 units per second, so a longer distance takes longer. -2334
				// is the hidden Y used by both branches.
				upgradeUiTransform.DOLocalMoveY(upgradeUiTransformVisiblePosition, 1200f).SetSpeedBased().SetEase(Ease.InOutSine);
			}
			else
			{
				upgradeUiTransform.DOLocalMoveY(-2334f, 1200f).SetSpeedBased().SetEase(Ease.InOutSine);
			}
		}
		else
		{
			if (show)
			{
				upgradeUiTransform.SetLocalPositionY(upgradeUiTransformVisiblePosition);
			}
			else
			{
				upgradeUiTransform.SetLocalPositionY(-2334f);
			}
		}
	}

    public void Show()
    {
        CheckLockedPopUps();

		skillTreeObject.SetActive(true);

		// The layout is fitted once; later shows reuse these positions, and the zoom below is not
		// scaled again.
		if (!isCameraInit)
		{
            skillTreeUiLayout.FitToCamera(uiCamera, Tk2dExtensions.CameraFitMode.StretchHorizontal);

            Rect screenRect = uiCamera.GetViewportRect2D();
            float minY = screenRect.yMin;
            float maxY = screenRect.yMax;
            // Keeps the panel UPGRADE_UI_HEIGHT above the viewport bottom, clamped to [-1830,
            // -1734].
            upgradeUiTransformVisiblePosition = Mathf.Clamp(-upgradeUiTransform.parent.position.y + minY + UPGRADE_UI_HEIGHT, -1830f, -1734f);

            // Pins the top bar to the viewport top, clamped to [0, 80].
            uiTopBarTransform.SetLocalPositionY(Mathf.Clamp(-uiTopBarTransform.parent.position.y + maxY, 0f, 80f));

            // Zoom Adjustment
            float targetAspectRatio = cameraTargetAspectRatio.y / cameraTargetAspectRatio.x;
            float currentCamRatio = screenRect.height / screenRect.width;

            // Only screens taller than the target ratio zoom out; wider screens keep the authored
            // size. With a target of (9, 16), giving 1.778, and a 2.167 screen, a size of 10
            // becomes 10 / 1.778 * 2.167 ≈ 12.19.
            if (currentCamRatio > targetAspectRatio)
            {
                float targetZoom = skillTreeCamera.zoomedOutOrthographicSize / targetAspectRatio * currentCamRatio;
                skillTreeCamera.zoomedOutOrthographicSize = targetZoom;
            }

            isCameraInit = true;
		}

		if (OnShown != null)
		{
			OnShown();
		}
	}

    public void Hide()
    {
        skillTreeObject.SetActive(false);

        MonoSingleton<AdManager>.Instance.ShowInterstitialWithChance("gene_tree");

        if (OnHidden != null)
        {
            OnHidden();
        }
    }

    public void ShowTree()
    {
        skillTreeTabObject.SetActiveWithCheck(true);
        // The tree button stays disabled while its own tab is showing.
        treeButton.IsEnabled = false;
        skillTreeCamera.isPinchZoomEnabled = true;

        // This must come after the tab is activated, because CheckLockedPopUps does nothing while
        // the tab is inactive.
        CheckLockedPopUps();

        skillTreeTitleText.SetText(Language.Get("ui_skilltree_title"));
    }

    private void CheckLockedPopUps()
    {
        if(skillTreeTabObject.activeSelf)
        {
            if (PlayerSystem.Instance.Progress > (WorldProgressHandler.WorldProgess) 850 || !EventsManager.Instance.CheckIsEventActive("MONTHLY", false))
            {
                lockedPopUp.gameObject.SetActive(false);
            } else
			{
                lockedPopUp.gameObject.SetActive(true);
            }
        }
    }

    private int currentSkillPoints;
    public void UpdateSkillPointsText(int skillPoints, bool showAnimation = false)
    {
        // Finishes any count still running, since counts are tagged with skillPointsText through
        // SetId. The next count then starts from the previous target.
        skillPointsText.DOComplete();

        if (showAnimation)
        {
            // Counts from the last shown value up or down to skillPoints over one second.
            DOTween.To(() => currentSkillPoints, (x) =>
            {
                currentSkillPoints = x;
            }, skillPoints, 1f)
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

    public void ResetTree(int skillPointAmount)
	{
		// All nodes are reset before the base node and its neighbours refresh, because their
		// colours depend on adjacent learned state.
		for (int i = 0; i < skillNodes.Count; i++)
		{
			skillNodes[i].ResetNode();
		}
		baseNode.UpdateNode();

		for (int i = 0; i < baseNode.adjacentItems.Count; i++)
		{
			baseNode.adjacentItems[i].UpdateNode();
		}

		UpdateUpgradeUI(selectedSkillNodeItem);

        resetSkillTreeEffect.skillPointAmount = skillPointAmount;
        resetSkillTreeEffect.skillPointCount = 10;
        resetSkillTreeEffect.PlayEffect(null, () => { });
	}

    public void GiveFreeSkillPoints()
    {
        // Plays the reset effect with 3 for both amount and count; no node changes state.
        resetSkillTreeEffect.skillPointAmount = 3;
        resetSkillTreeEffect.skillPointCount = 3;
        resetSkillTreeEffect.PlayEffect(null, () => { });
    }

}
