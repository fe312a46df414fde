/*
 * Builds a share card of the player's all-time stats, three creature evolutions and owned
 * mutations, then posts it to Facebook as an image. PopulateObject fills the texts from the game
 * managers and lays out mutation icons in a grid. TogglePreviewCamera shows or hides a preview of
 * the card. ShareToFacebook renders targetCamera at width by height pixels to PNG, hides the
 * preview, and blocks the back button until the post callback returns. Cancel only hides the
 * overlay and the preview.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;

public class FacebookShareObject : MonoBehaviour
{
    /// <summary>
    /// Grid cells are 40 units square with 6 units between them, and there are 18 cells per row.
    /// Each step between cells is therefore 46 units.
    /// </summary>
    const float MUTATION_ITEM_SIZE = 40;
    const float SPACING = 6;
    const int MUTATION_PER_LINE = 18;

    public Camera targetCamera;
    public Camera previewCamera;
    /// <summary>
    /// Pixel size of the screenshot. Width also sets how wide the preview camera frames the card.
    /// </summary>
    public int width;
    public int height;
    public SpriteButton shareButton;
    public SpriteButton cancelButton;
    public Renderer checkRenderer;

    [Header("Stats")]
    public tk2dTextMesh nameText;
    public Text playerNameText;
    public tk2dTextMesh ecdysisLevelText;
    public tk2dTextMesh bestDistanceText;
    public tk2dTextMesh totalGoldText;
    public tk2dTextMesh butterfliesText;
    public tk2dTextMesh playTimeText;
    public tk2dTextMesh gemsCollectedText;
    public tk2dTextMesh dnaObtainedText;
    public tk2dTextMesh bossesKilledText;
    public tk2dTextMesh reptilesKilledText;
    public tk2dTextMesh totalTapsText;

    [Header("Evolutions")]
    public tk2dBaseSprite amethystEvolutionSprite;
    public tk2dTextMesh amethystEvolutionNameText;
    public tk2dTextMesh amethystEvolutionCountText;
    public tk2dBaseSprite emeraldEvolutionSprite;
    public tk2dTextMesh emeraldEvolutionNameText;
    public tk2dTextMesh emeraldEvolutionCountText;
    public tk2dBaseSprite garnetEvolutionSprite;
    public tk2dTextMesh garnetEvolutionNameText;
    public tk2dTextMesh garnetEvolutionCountText;

    [Header("Mutations")]
    public tk2dTextMesh mutationsOwnedText;
    public tk2dTextMesh mutationSetsCompletedText;
    public Transform mutationItemsContainer;
    public GameObject mutationItemPrefab;

    void Awake()
    {
        shareButton.OnClick += ShareButtonClickHandler;
        cancelButton.OnClick += CancelButtonClickHandler;
    }

    /// <summary>
    /// Closes the preview without posting anything.
    /// </summary>
    void CancelButtonClickHandler()
    {
        UIManager.Instance.HideBlackOverlay();
        TogglePreviewCamera(false);
    }

    void ShareButtonClickHandler()
    {
        ShareToFacebook();
    }

    public void PopulateObject()
    {
        playerNameText.text = PlayerSystem.Instance.Name;

        ecdysisLevelText.SetText(string.Format(Language.Get("ui_textformat_prestigerank", "Game"), PlayerSystem.Instance.PrestigeCount.ToString()));
        bestDistanceText.SetText(string.Format("{0}m", StatisticsManager.Instance.GetStatistic(StatisticsManager.AllTimeStatisticsType.HighestDistanceReached).ToString("N0")));
        totalGoldText.SetText(StatisticsManager.Instance.GetStatistic(StatisticsManager.AllTimeStatisticsType.AccumulatedGold).ToGameDisplayString());
        butterfliesText.SetText(StatisticsManager.Instance.GetStatistic(StatisticsManager.AllTimeStatisticsType.AccumulatedFairiesActivated).ToGameDisplayString());
        // Play time is the seconds since the last save or load plus the stored total, so the
        // unsaved current session is included. For example, a stored 3600 s with a load at
        // Time.time 100, read at 400, gives 3900 s.
        playTimeText.SetText(DateTimeEx.SecondsToHourMinutesString(Time.time - SaveGameSystem.Instance.LastSaveLoadTime + Convert.ToSingle(StatisticsManager.Instance.GetStatistic(StatisticsManager.AllTimeStatisticsType.AccumulatedPlayTime))));
        gemsCollectedText.SetText(CrystalManager.Instance.TotalCrystalCount.ToString());
        dnaObtainedText.SetText(StatisticsManager.Instance.GetStatistic(StatisticsManager.AllTimeStatisticsType.AccumulatedRelicsCollected).ToGameDisplayString());
        bossesKilledText.SetText(StatisticsManager.Instance.GetStatistic(StatisticsManager.AllTimeStatisticsType.AccumulatedBossKills).ToGameDisplayString());
        reptilesKilledText.SetText(StatisticsManager.Instance.GetStatistic(StatisticsManager.AllTimeStatisticsType.AccumulatedMonsterKills).ToGameDisplayString());
        totalTapsText.SetText(StatisticsManager.Instance.GetStatistic(StatisticsManager.AllTimeStatisticsType.AccumulatedClicks).ToGameDisplayString());

        // Evolutions
        var creatureSlot = PlayerCreatureSystem.Instance.CreatureSlots[0];
        amethystEvolutionSprite.SetSprite(creatureSlot.CreatureThumbnailSprite);
        // Arguments 2 and 3 surround the creature name: the name colour code switches on before "
        // : " and the white code follows the name. The family name keeps its own colouring.
        var creatureNameText = string.Format("{0}{2} : {1}{3}", 
            creatureSlot.CreatureFamilyNameColored, 
            creatureSlot.CreatureName, 
            MonoSingleton<ColorSettingManager>.Instance.uiNameColor.ToTk2dTextColorCode(),
            ((Color)Color.white).ToTk2dTextColorCode());
        amethystEvolutionNameText.SetText(creatureNameText);
        // The localized format gets the evolution count, the total count, a highlight colour code
        // and a white reset code. The string decides where each one goes.
        amethystEvolutionCountText.SetText(string.Format(Language.Get("ui_share_textformat_evolutioncount", "Game"), EvolutionManager.Instance.GetSlotEvolutionCount(0),
            EvolutionManager.Instance.GetSlotTotalEvolutionCount(0),
            MonoSingleton<ColorSettingManager>.Instance.uiStatHighlightColor2.ToTk2dTextColorCode(), ((Color)Color.white).ToTk2dTextColorCode()));

        creatureSlot = PlayerCreatureSystem.Instance.CreatureSlots[1];
        emeraldEvolutionSprite.SetSprite(creatureSlot.CreatureThumbnailSprite);
        creatureNameText = string.Format("{0}{2} : {1}{3}",
            creatureSlot.CreatureFamilyNameColored,
            creatureSlot.CreatureName,
            MonoSingleton<ColorSettingManager>.Instance.uiNameColor.ToTk2dTextColorCode(),
            ((Color)Color.white).ToTk2dTextColorCode());
        emeraldEvolutionNameText.SetText(creatureNameText);
        emeraldEvolutionCountText.SetText(string.Format(Language.Get("ui_share_textformat_evolutioncount", "Game"), EvolutionManager.Instance.GetSlotEvolutionCount(1),
            EvolutionManager.Instance.GetSlotTotalEvolutionCount(1),
            MonoSingleton<ColorSettingManager>.Instance.uiStatHighlightColor2.ToTk2dTextColorCode(), ((Color)Color.white).ToTk2dTextColorCode()));

        creatureSlot = PlayerCreatureSystem.Instance.CreatureSlots[2];
        garnetEvolutionSprite.SetSprite(creatureSlot.CreatureThumbnailSprite);
        creatureNameText = string.Format("{0}{2} : {1}{3}",
            creatureSlot.CreatureFamilyNameColored,
            creatureSlot.CreatureName,
            MonoSingleton<ColorSettingManager>.Instance.uiNameColor.ToTk2dTextColorCode(),
            ((Color)Color.white).ToTk2dTextColorCode());
        garnetEvolutionNameText.SetText(creatureNameText);
        garnetEvolutionCountText.SetText(string.Format(Language.Get("ui_share_textformat_evolutioncount", "Game"), EvolutionManager.Instance.GetSlotEvolutionCount(2),
            EvolutionManager.Instance.GetSlotTotalEvolutionCount(2),
            MonoSingleton<ColorSettingManager>.Instance.uiStatHighlightColor2.ToTk2dTextColorCode(), ((Color)Color.white).ToTk2dTextColorCode()));

        // Mutations
        mutationsOwnedText.SetText(string.Format(Language.Get("ui_share_textformat_artifactsowned", "Game"), 
            ArtifactManager.Instance.ArtifactsCount.ToString(), 
            ArtifactManager.Instance.TotalArtifactsCount.ToString(),
            MonoSingleton<ColorSettingManager>.Instance.uiStatHighlightColor2.ToTk2dTextColorCode(), ((Color)Color.white).ToTk2dTextColorCode()));
        mutationSetsCompletedText.SetText(string.Format(Language.Get("ui_share_textformat_setscompleted", "Game"), 
            ArtifactManager.Instance.ArtifactSetsCompletedCount.ToString(), 
            ArtifactManager.Instance.TotalArtifactSetsCount.ToString(),
            MonoSingleton<ColorSettingManager>.Instance.uiStatHighlightColor2.ToTk2dTextColorCode(), ((Color)Color.white).ToTk2dTextColorCode()));

        // The container is emptied before rebuilding, and mutationCount restarts at zero, so each
        // call lays out the grid again from the top-left cell.
        mutationItemsContainer.ClearChildren();

        var mutationCount = 0;
        for (int i = 0; i < ArtifactManager.Instance.OrderedOwnedArtifactSetsList.Count; i++)
        {
            var set = ArtifactManager.Instance.OrderedOwnedArtifactSetsList[i];
            for (int j = 0; j < set.orderedArtifactIndexList.Count; j++)
            {
                var artifact = set.artifacts[set.orderedArtifactIndexList[j]];
                // Only artifacts with a level above zero get an icon. They follow the set order
                // first, then each set's orderedArtifactIndexList.
                if (artifact.Level > 0)
                {
                    var mutationItemObject = Instantiate(mutationItemPrefab);
                    mutationItemObject.GetComponent<ShareMutationItem>().UpdateItem(artifact);
                    mutationItemObject.transform.SetParent(mutationItemsContainer);
                    var itemPosition = Vector3.zero;
                    // mutationCount / MUTATION_PER_LINE is integer division, which gives the row.
                    // For example, the 21st icon (count 20) is in column 2, row 1: x = 2*46 + 20 =
                    // 112 and y = -(1*46 + 20) = -66. Cells are centred, and rows grow downward.
                    itemPosition.x = (mutationCount % MUTATION_PER_LINE) * (MUTATION_ITEM_SIZE + SPACING) + (MUTATION_ITEM_SIZE / 2);
                    itemPosition.y = - ((mutationCount / MUTATION_PER_LINE) * (MUTATION_ITEM_SIZE + SPACING) + (MUTATION_ITEM_SIZE / 2));
                    // The local position is set after parenting, so it is measured in the
                    // container's space.
                    mutationItemObject.transform.localPosition = itemPosition;
                    mutationItemObject.SetActive(true);
                    mutationCount++;
                }
            }
        }
    }

    public void TogglePreviewCamera(bool show)
    {
        if (show)
        {
            // The orthographic size is half the visible height. width*Screen.height/Screen.width
            // is the height a view width units wide has at the screen's aspect ratio, so the
            // preview spans exactly width across. The first part is integer arithmetic and
            // truncates before halving: 640*1920/1080 gives 1137, so the size is 568.5.
            previewCamera.orthographicSize = width * Screen.height / Screen.width / 2f;
            previewCamera.gameObject.SetActive(true);
        }
        else
        {
            previewCamera.gameObject.SetActive(false);
        }
    }

    public void ShareToFacebook()
    {
        // The capture is taken before any overlay or camera state changes below.
        Texture2D screenshot = ScreenshotUtils.GetScreenshot(targetCamera, width, height);
        byte[] screenshotBytes = screenshot.EncodeToPNG();
        Destroy(screenshot);

        UIManager.Instance.ShowProcessingOverlay();
        UIManager.Instance.HideBlackOverlay();
        TogglePreviewCamera(false);
        // The back button stays off until the post callback. The callback turns it back on and
        // hides the processing overlay whatever the result is, because result is not read.
        UIManager.Instance.IsBackButtonEnabled = false;

        FBAgent.Instance.PostStatStory(screenshotBytes, "Crab War", (result) =>
        {
            UIManager.Instance.HideProcessingOverlay();
            UIManager.Instance.IsBackButtonEnabled = true;
        });
    }
}
