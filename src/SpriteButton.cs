using UnityEngine;

/// <summary>
/// Base button that raises click events only while enabled. A disabled click plays the fail sound
/// instead.
/// </summary>
public class SpriteButton : MonoBehaviour
{
	public tk2dUIItem uiItem;

	public bool enableSyncUiItem;

	public Audio clickAudio = Audio.BUTTON_CLICK_SUCCESS;

	public Audio disabledAudio = Audio.BUTTON_CLICK_FAIL;

	protected bool isEnabled = true;

	public virtual bool IsEnabled
	{
		get
		{
			return isEnabled;
		}
		set
		{
			// The uiItem is synced only when the value changes. Turning enableSyncUiItem on later
			// has no effect until the next change.
			if (isEnabled != value)
			{
				isEnabled = value;
				if (enableSyncUiItem)
				{
					GetUIItem().enabled = isEnabled;
				}
			}
		}
	}

	public event System.Action OnClick;

	public event System.Action<tk2dUIItem> OnClickUIItem;

	protected virtual void Awake()
	{
		GetUIItem().OnClickUIItem += UIItemClickHandler;
	}

	protected virtual void Start()
	{
	}

	protected virtual void UIItemClickHandler(tk2dUIItem uiItem)
	{
		// Clicks still arrive while disabled unless the uiItem itself was disabled through sync.
		if (isEnabled)
		{
			TriggerClick();
			PlayClickAudio();
		}
		else
		{
			PlayDisabledAudio();
		}
	}

	public void TriggerClick()
	{
		if (this.OnClick != null)
		{
			this.OnClick();
		}
		if (this.OnClickUIItem != null)
		{
			this.OnClickUIItem(GetUIItem());
		}
	}

	public virtual tk2dUIItem GetUIItem()
	{
		return uiItem;
	}

	protected virtual void PlayClickAudio()
	{
		// A value of 0 means no sound.
		if (clickAudio != 0)
		{
			MonoSingleton<AudioManager>.Instance.PlaySoundEffect(clickAudio, false, 1f);
		}
	}

	protected virtual void PlayDisabledAudio()
	{
		if (disabledAudio != 0)
		{
			MonoSingleton<AudioManager>.Instance.PlaySoundEffect(disabledAudio, false, 1f);
		}
	}
}
