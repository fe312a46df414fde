/*
 * Base for pop-ups. Init wires the close button and black overlay once, guarded by isInit, and is
 * also called lazily from Awake, Start, ShowPopUp and HidePopUp so call order does not matter.
 * ShowPopUp runs the subclass hook PrepareBeforeShowPopUp before activating the object, plays a
 * sound unless silent, schedules EnableButtons when delayed enabling is on, and raises
 * OnPopUpShown. HidePopUp deactivates the object, marks it Closed and raises OnPopUpHidden.
 * SendToBack and BringToFront move between Opened and SentToBack without events or sounds.
 */
using UnityEngine;
using System.Collections;
using System;

public class PopUp : MonoBehaviour
{
    public enum State
    {
        Closed,
        Opened,
        SentToBack
    }

#region Inspector Variables

    public SpriteButton closeButton;
    public tk2dUIItem blackOverlayUiItem;

    public bool isCancellable = true;

    public bool closeWhenClickOutside = true;
    public bool canMinimize;
    public bool willMinimizeBelow;

    public float delayDuration = 0.5f;
    public bool delayButtonsEnabling = false;

#endregion

#region Member Variables
    protected GameObject thisGameObject;
    protected bool isInit;
    /// <summary>
    /// Holds Closed, Opened or SentToBack; WaitForStateClosed polls it, and BringToFront acts only
    /// from SentToBack.
    /// </summary>
    protected State currentState;

    #endregion

    public event Action<PopUp> OnPopUpShown;
    public event Action<PopUp> OnPopUpHidden;


    #region Unity Events

    protected virtual void Awake()
    {
        if (!isInit)
        {
            Init();
        }
    }

    protected virtual void Start()
    {
        if (!isInit)
        {
            Init();
        }
    }

#endregion

    /// <summary>
    /// Returns true only on the first call; overrides run their own setup only when base.Init
    /// returns true, so subscriptions are never doubled.
    /// </summary>
    public virtual bool Init()
    {
        if (!isInit)
        {
            thisGameObject = gameObject;

            if (closeButton != null)
            {
                closeButton.OnClick += CloseButtonClickHandler;
            }

            if (blackOverlayUiItem != null)
            {
                blackOverlayUiItem.OnClick += OverlayClickHandler;
            }

            isInit = true;
            return true;
        }

        return false;
    }

    protected virtual void OverlayClickHandler()
    {
        if (closeWhenClickOutside)
        {
            HidePopUp();
        }
    }

    protected virtual void CloseButtonClickHandler()
    {
        HidePopUp();
    }

    public virtual void HidePopUp(bool isSilent = false)
    {
        if (!isInit)
        {
            Init();
        }

        thisGameObject.SetActive(false);
        currentState = State.Closed;

        // The sound is skipped when silent or when the audio manager is not ready yet, so hiding
        // still works without one.
        if (!isSilent && MonoSingleton<AudioManager>.isInstanceReady)
        {
            MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.POPUP_HIDE);
        }

        if (OnPopUpHidden != null)
        {
            OnPopUpHidden(this);
        }
    }

    public virtual void ShowPopUp(bool isSilent = false)
    {
        if (!isInit)
        {
            Init();
        }

        // Runs before SetActive(true) so content is filled before the pop-up becomes visible; with
        // delayed enabling it also disables the buttons here.
        PrepareBeforeShowPopUp();

        thisGameObject.SetActive(true);
        currentState = State.Opened;

        if (!isSilent && MonoSingleton<AudioManager>.isInstanceReady)
        {
            MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.POPUP_SHOW);
        }

        if (delayButtonsEnabling)
        {
            // Invoke by name calls EnableButtons, including any override, after delayDuration
            // seconds; with 0.5, the close button stays disabled for half a second after showing.
            Invoke("EnableButtons", delayDuration);
        }

        if (OnPopUpShown != null)
        {
            OnPopUpShown(this);
        }
    }

    /// <summary>
    /// Raises no event and plays no sound; the SentToBack state lets BringToFront restore the
    /// pop-up later.
    /// </summary>
    public virtual void SendToBack()
    {
        thisGameObject.SetActive(false);
        currentState = State.SentToBack;
    }

    public virtual void BringToFront()
    {
        if (currentState == State.SentToBack)
        {
            thisGameObject.SetActive(true);
            currentState = State.Opened;
        }
    }

    /// <summary>
    /// Routes through the close handler, so subclasses that override it also control cancelling.
    /// </summary>
    public virtual void CancelPopUp()
    {
        CloseButtonClickHandler();
    }

    protected virtual void PrepareBeforeShowPopUp()
    {
        // do any processing that can be done before showing the popUp
        if (delayButtonsEnabling)
        {
            DisableButtons();
        }
    }

    public virtual void EnableButtons()
    {
        if (closeButton != null)
        {
            closeButton.IsEnabled = true;
        }
    }

    public virtual void DisableButtons()
    {
        if (closeButton != null)
        {
            closeButton.IsEnabled = false;
        }
    }

    /// <summary>
    /// Coroutine that yields every frame until the state is Closed; SentToBack does not end it.
    /// </summary>
    public IEnumerator WaitForStateClosed()
    {
        while (currentState != State.Closed)
        {
            yield return null;
        }
    }
}
