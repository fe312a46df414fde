/*
 * A generic yes/no dialog that runs actions supplied by the caller. Callers pass the actions
 * through ShowPopUp or SetCallbacks. Each button disables itself, runs its action once and clears
 * it. The no path hides the pop-up, and the close button and CancelPopUp both take that path. The
 * yes path leaves hiding to its action.
 */
using UnityEngine;
using System;

public class OptionPopUp : PopUp 
{
	#region Data ID references
	#endregion
	
	#region Public variables
	public SpriteButton yesButton;
	public SpriteButton noButton;
	#endregion
	
	#region Protected variables
	#endregion
	
	#region Private variables
	private System.Action onOptionYesCallback;
	private System.Action onOptionNoCallback;
	#endregion
	
	#region Public methods
	#endregion
	
	#region Protected methods
	#endregion
	
	#region Private methods
	#endregion
	
	#region Event handlers
	public override bool Init()
	{
		if (base.Init())
		{
			yesButton.OnClick += YesButtonClickHandler;
			noButton.OnClick += NoButtonClickHandler;
			return true;
		}

		return false;
	}

	protected virtual void YesButtonClickHandler()
	{
		yesButton.IsEnabled = false;
		if (onOptionYesCallback != null)
		{
			System.Action yesCallback = onOptionYesCallback;
			// Cleared before running so a later tap cannot repeat it. Any callbacks the yes action
			// sets through SetCallbacks are kept.
			onOptionYesCallback = null;
			yesCallback();
		}
        //don't need to hide the option in yes button => still have time to execute other trigger
    }
	
	protected virtual void NoButtonClickHandler()
	{
		noButton.IsEnabled = false;
		if (onOptionNoCallback != null)
		{
			onOptionNoCallback();
			onOptionNoCallback = null;
		}
		// The pop-up is hidden even when no action was set.
		HidePopUp();
    }

	protected override void CloseButtonClickHandler()
	{
		NoButtonClickHandler();
	}

	public virtual void ShowPopUp(System.Action _onOptionYesCallback, System.Action _onOptionNoCallback = null)
	{
		onOptionYesCallback = _onOptionYesCallback;
		onOptionNoCallback = _onOptionNoCallback;
		ShowPopUp();
	}

	public virtual void SetCallbacks(System.Action _onOptionYesCallback, System.Action _onOptionNoCallback = null)
	{
		onOptionYesCallback = _onOptionYesCallback;
		onOptionNoCallback = _onOptionNoCallback;
	}

	public override void CancelPopUp()
	{
		NoButtonClickHandler();
	}

	protected override void PrepareBeforeShowPopUp()
	{
		base.PrepareBeforeShowPopUp();
		// When delayButtonsEnabling is set, the buttons stay as they are until a later
		// EnableButtons call.
		if (!delayButtonsEnabling)
		{
			EnableButtons();
		}
	}

	public override void EnableButtons()
	{
		base.EnableButtons();
		yesButton.IsEnabled = true;
		noButton.IsEnabled = true;
	}

	public override void DisableButtons()
	{
		base.DisableButtons();
		yesButton.IsEnabled = false;
		noButton.IsEnabled = false;
	}
	#endregion
}
