using DG.Tweening;
using UnityEngine;

/// <summary>
/// Slides a notice in from off-screen, with the background coming from the left and the message
/// from the right. It can hide itself after a delay or wait for HideMessage.
/// </summary>
public class SlidingMessage : MonoBehaviour
{
	public tk2dUILayout uiLayout;

	public Transform backgroundTransform;

	public Transform messageTransform;

	public tk2dBaseSprite iconSprite;

	public tk2dTextMesh messageText;

	public SpriteButton closeButton;

	public float tweenDuration = 0.5f;

	private bool isInit;

	private float layoutWidth = 1080f;

	private void Start()
	{
		Init();
		closeButton.OnClick += HideMessage;
	}

	public void Init()
	{
		if (!isInit)
		{
			uiLayout.FitToCamera(MonoSingleton<UIManager>.Instance.uiCamera, Tk2dExtensions.CameraFitMode.StretchHorizontal);
			// Until Init runs, layoutWidth stays at the 1080 default. After it runs, the width
			// comes from the camera-fitted layout.
			layoutWidth = uiLayout.GetBoundsWidth();
			isInit = true;
		}
	}

	public void SetMessage(string message, tk2dSpriteData iconSpriteData)
	{
		messageText.SetText(message, true);
		iconSprite.SetSprite(iconSpriteData);
	}

	public void ShowMessage(float autoHideDuration = -1f)
	{
		Init();
		// Both show and hide sequences are tagged with this gameObject as their id, so this
		// cancels any pending hide before the new slide-in starts.
		DOTween.Kill(base.gameObject);
		closeButton.gameObject.SetActive(true);
		// Start positions are off-screen. For width 1080, the background starts at -648 and ends
		// at 540, and the message starts at 1188 and ends at 0.
		backgroundTransform.SetLocalPositionX((0f - layoutWidth) * 0.6f);
		messageTransform.SetLocalPositionX(layoutWidth * 1.1f);
		Sequence s = DOTween.Sequence();
		s.AppendCallback(delegate
		{
			base.gameObject.SetActive(true);
		}).Append(backgroundTransform.DOLocalMoveX(layoutWidth * 0.5f, tweenDuration).SetEase(Ease.InQuart))
			.Join(messageTransform.DOLocalMoveX(0f, tweenDuration).SetEase(Ease.InQuart))
			.SetId(base.gameObject);
		if (autoHideDuration > 0f)
		{
			s.AppendInterval(autoHideDuration).AppendCallback(delegate
			{
				HideMessage();
			});
		}
		else
		{
			closeButton.gameObject.SetActive(false);
		}
	}

	public void HideMessage()
	{
		DOTween.Kill(base.gameObject);
		DOTween.Sequence().SetId(base.gameObject).Append(backgroundTransform.DOLocalMoveX((0f - layoutWidth) * 0.6f, tweenDuration).SetEase(Ease.OutQuart)).Join(messageTransform.DOLocalMoveX(layoutWidth * 1.1f, tweenDuration).SetEase(Ease.OutQuart))
			.OnComplete(delegate
			{
				base.gameObject.SetActive(false);
			});
	}

	/// <summary>
	/// Stops any tagged sequence so it does not keep running while the object is inactive.
	/// </summary>
	private void OnDisable()
	{
		DOTween.Kill(base.gameObject);
	}
}
