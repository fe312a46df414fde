using DG.Tweening;
using System;
using UnityEngine;

/// <summary>
/// A notice that fades out. Complex mode shows the icon, the text and the timer. Simple mode slides
/// the background left so that only the timer stays in view.
/// </summary>
public class DisplayTextWithTimer : MonoBehaviour
{

    public enum Mode
    {
        Simple,
        Complex
    }

	public Mode currentMode = Mode.Complex;

    public tk2dTextMesh mainTextMesh;
    public tk2dTextMesh timerTextMesh;
    public float fadeOutTime;
    public tk2dBaseSprite iconSprite;
    public tk2dBaseSprite bgSprite;
    public PooledObject pooledObject;
    public SpriteButton button;

    private Func<float> timerFunction;

    private bool isPause;
    private bool isAnimating;

    private const float timeToWait = 3f;
    private float elapsedTime;
    private bool isInit;
    private bool isAutoSwitching;

    /// <summary>
    /// Only a notice with a timer updates here. At zero or below it shows 0 and clears the
    /// delegate, so the fade starts only once.
    /// </summary>
    private void Update()
    {
        if (timerFunction != null)
        {
            float value = timerFunction();

            if (value > 0f)
            {
                UpdateTimerText(value);
            }
            else
            {
                UpdateTimerText(0f);
                timerFunction = null;
                FadeOut();
            }

            // After 3 s of unpaused display the notice switches to Simple. isAutoSwitching blocks
            // a restart while that slide runs.
            if (this.elapsedTime > timeToWait && this.currentMode == Mode.Complex)
            {
                this.StartAutoSwitchToSimple();
            }

            // Time counts only while the game is not paused; the pause flag comes from the
            // handlers hooked in Init.
            if (!isPause)
                elapsedTime += Time.deltaTime;
        }

    }

    private void OnResumedHandler()
    {
        this.isPause = false;
    }

    private void OnPauseHandler()
    {
        this.isPause = true;
    }

    public void UpdateDisplayText(string text)
    {
        this.mainTextMesh.SetText(text);
    }

    public void UpdateTimerText(float seconds)
    {
        this.timerTextMesh.SetText(DateTimeEx.SecondsToMinutesString(seconds));
    }

    public void UpdateIconSprite(tk2dSpriteData spriteData)
    {
        this.iconSprite.SetSprite(spriteData);
    }

    /// <summary>
    /// Without a delegate the notice uses the resource layout, hides the timer and starts fading at
    /// once. With one it opens in Complex mode with no tween and restarts the 3 s wait.
    /// </summary>
    public void Show(Func<float> timerDelegate = null)
    {
        this.mainTextMesh.SetAlpha(1f);
        this.timerTextMesh.SetAlpha(1f);
        this.iconSprite.SetAlpha(1f);
        this.bgSprite.SetAlpha(0.5f);

        gameObject.SetActive(true);

        if (timerDelegate == null)
        {
            UpdateResourceComponentPositions();
            this.timerTextMesh.SetAlpha(0f);
            FadeOut();
        }
        else
        {
            UpdateComponentPositions();
            SwitchModeInternal(Mode.Complex, 0f);
            timerFunction = timerDelegate;
            elapsedTime = 0f;
        }
    }

    /// <summary>
    /// Guarded, so a pooled instance subscribes its handlers only once however often it is reused.
    /// </summary>
    public void Init()
    {
        if (!isInit)
        {
            this.button.OnClick += OnTapHandler;

            MonoSingleton<GameManager>.Instance.OnGameResumed += OnResumedHandler;
            MonoSingleton<GameManager>.Instance.OnGamePaused += OnPauseHandler;

            isInit = true;
        }
    }

    /// <summary>
    /// Taps act only in Simple mode. They slide back to Complex over 1 s and restart the 3 s wait.
    /// </summary>
    private void OnTapHandler()
    {
		if (this.currentMode == Mode.Simple)
        {
            SwitchModeInternal(Mode.Complex, 1f);
            elapsedTime = 0f;
        }
    }

    public void StartAutoSwitchToSimple()
    {
        if (!isAutoSwitching)
        {
            isAutoSwitching = true;
            SwitchModeInternal(Mode.Simple, 1f);
        }
    }

    private void SwitchModeInternal(Mode mode, float duration)
    {
        var leftCameraAnchor = MonoSingleton<UIManager>.Instance.leftCameraAnchor;
        float screenLeftPositionX = -540f;
        // The offset is the distance of the left anchor from -540. Example: an anchor at -600
        // gives 60, so positions move 60 further outward.
        float cameraAdjustedOffsetX = Mathf.Abs(leftCameraAnchor.transform.localPosition.x - screenLeftPositionX);


        if (mode == Mode.Simple)
        {
            this.bgSprite.transform.DOLocalMoveX(-1090 - cameraAdjustedOffsetX, duration).SetEase(Ease.InOutQuad);
            this.timerTextMesh.transform.DOLocalMoveX(-460 - cameraAdjustedOffsetX, duration).SetEase(Ease.InOutQuad).OnComplete(() => 
                isAutoSwitching = false
            );
            // The timer anchor changes at once, when the slide starts rather than when it ends.
            this.timerTextMesh.anchor = TextAnchor.MiddleLeft;
            this.mainTextMesh.gameObject.SetActiveWithCheck(false);
        }
        else if (mode == Mode.Complex)
        {
            // The main text reappears and the wait restarts only once the background slide has
            // completed.
            this.bgSprite.transform.DOLocalMoveX(0 , duration).SetEase(Ease.InOutQuad).OnComplete(() => 
            {
                this.mainTextMesh.gameObject.SetActiveWithCheck(true);
                this.elapsedTime = 0f;
                this.isAutoSwitching = false;    
            });

            float timerLocalAdjust = 0f;
            this.timerTextMesh.transform.DOLocalMoveX(510 + cameraAdjustedOffsetX + timerLocalAdjust, duration).SetEase(Ease.InOutQuad);
            this.timerTextMesh.anchor = TextAnchor.MiddleRight;
        }

		this.currentMode = mode;
    }

    private void UpdateResourceComponentPositions()
    {
        var bounds = this.mainTextMesh.GetEstimatedMeshBoundsForString(this.mainTextMesh.text);
        var leftCameraAnchor = MonoSingleton<UIManager>.Instance.leftCameraAnchor;
        float screenLeftPositionX = -540f;
        float cameraAdjustedOffsetX = Mathf.Abs(leftCameraAnchor.transform.localPosition.x - screenLeftPositionX);

        this.iconSprite.transform.SetPositionX(-505 - cameraAdjustedOffsetX);
        this.bgSprite.transform.SetPositionX(-1090 - cameraAdjustedOffsetX);
        this.mainTextMesh.transform.SetPositionX(-460 - cameraAdjustedOffsetX);
        this.mainTextMesh.gameObject.SetActiveWithCheck(true);
    }

    private void UpdateComponentPositions()
    {
        this.mainTextMesh.ForceBuild();

        var bounds = this.mainTextMesh.GetEstimatedMeshBoundsForString(this.mainTextMesh.text);
        var leftCameraAnchor = MonoSingleton<UIManager>.Instance.leftCameraAnchor;
        float screenLeftPositionX = -540f;
        float cameraAdjustedOffsetX = Mathf.Abs(leftCameraAnchor.transform.localPosition.x - screenLeftPositionX);

        this.iconSprite.transform.SetPositionX(-505 - cameraAdjustedOffsetX);
        this.mainTextMesh.transform.SetPositionX(-460 - cameraAdjustedOffsetX);

        var timerBounds = this.timerTextMesh.GetEstimatedMeshBoundsForString(this.timerTextMesh.text);

        float timerTextAdjust = 0f;
        this.timerTextMesh.anchor = TextAnchor.MiddleRight;
        // The timer's x includes its own width. Example: offset 60 and width 40 give 610.
        this.timerTextMesh.transform.SetPositionX(510 + cameraAdjustedOffsetX + timerBounds.size.x + timerTextAdjust);
    }

    private void FadeOut()
    {
        // Only this tween's completion hides the notice and returns it to the pool; the other
        // fades share fadeOutTime, so all four end together.
        mainTextMesh.DOToAlpha(0f, fadeOutTime).OnComplete(() =>
        {
            gameObject.SetActive(false);
            pooledObject.ReturnObject();
        });
        timerTextMesh.DOToAlpha(0f, fadeOutTime);
        iconSprite.DOToAlpha(0f, fadeOutTime);
        bgSprite.DOToAlpha(0f, fadeOutTime);
    }
}
