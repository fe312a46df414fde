/*
 * Builds a share card for a tournament result and posts it to Facebook as an image, in the same
 * way as the stat share card. PopulateObject shows the player name, rank and distance, plus the
 * prize for that rank in the player's tier. Preview, capture, overlays and the back-button lock
 * work the same as there.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class FacebookShareTournament : MonoBehaviour
{
    public Camera targetCamera;
    public Camera previewCamera;
    public int width;
    public int height;
    public SpriteButton shareButton;
    public SpriteButton cancelButton;
    public Renderer checkRenderer;

    public Text playerNameText;
    public tk2dTextMesh rankText;
    public tk2dTextMesh progressText;
    public tk2dTextMesh rewardPearlText;
    public tk2dTextMesh rewardGemText;
    public tk2dTextMesh rewardGeneText;

    void Awake()
    {
        shareButton.OnClick += ShareButtonClickHandler;
        cancelButton.OnClick += CancelButtonClickHandler;
    }

    void CancelButtonClickHandler()
    {
        UIManager.Instance.HideBlackOverlay();
        TogglePreviewCamera(false);
    }

    void ShareButtonClickHandler()
    {
        ShareToFacebook();
    }

    public void PopulateObject(int rank, int progress)
    {
        playerNameText.text = PlayerSystem.Instance.Name;
        rankText.SetText(string.Format(Language.Get("ui_textformat_rank", "Game"), rank.ToString()));
        progressText.SetText(string.Format(Language.Get("ui_textformat_meter", "Game"), progress.ToString()));
        // The prize depends on both the player's current tier and the rank passed in. The pearl
        // text shows gemRewardAmount, the gem text shows crystalRewardAmount, and the gene text
        // shows skillPointRewardAmount.
        TournamentPrizeSettings prizeSetting = TournamentManager.Instance.GetPrizeSetting(TournamentManager.Instance.PlayerTier, rank);
        rewardPearlText.SetText(string.Format(Language.Get("ui_textformat_gem", "Game"), prizeSetting.gemRewardAmount));
        rewardGemText.SetText(string.Format(Language.Get("ui_textformat_crystal", "Game"), prizeSetting.crystalRewardAmount));
        rewardGeneText.SetText(string.Format(Language.Get("ui_textformat_skillpoint", "Game"), prizeSetting.skillPointRewardAmount));
    }

    public void TogglePreviewCamera(bool show)
    {
        if (show)
        {
            // The preview is framed to span width units at the screen's aspect ratio. The integer
            // product and division truncate before halving.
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
        // The card is captured at width by height pixels before the overlays and the preview
        // camera change.
        Texture2D screenshot = ScreenshotUtils.GetScreenshot(targetCamera, width, height);
        byte[] screenshotBytes = screenshot.EncodeToPNG();
        Destroy(screenshot);

        UIManager.Instance.ShowProcessingOverlay();
        UIManager.Instance.HideBlackOverlay();
        TogglePreviewCamera(false);
        UIManager.Instance.IsBackButtonEnabled = false;

        // Whatever the result, the callback restores the back button and removes the processing
        // overlay.
        FBAgent.Instance.PostStatStory(screenshotBytes, "Crab War", (result) =>
        {
            UIManager.Instance.HideProcessingOverlay();
            UIManager.Instance.IsBackButtonEnabled = true;
        });
    }
}
