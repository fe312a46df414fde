/*
 * Displays an offline-progress message. SetParams fills a localized format string with the
 * progress count and the gold formatted for display, and the text is only set once SetParams is
 * called.
 */
using UnityEngine;
using tk2dRuntime.TileMap;

public class OfflineProgressPopUp : PopUp 
{
	#region Data ID references
	#endregion
	
	#region Public variables
	public tk2dTextMesh messageText;
	#endregion
	
	#region Protected variables
	#endregion
	
	#region Private variables
	#endregion
	
	#region Public methods
	#endregion
	
	#region Protected methods
	#endregion
	
	#region Private methods
	#endregion
	
	#region Event handlers
	public void SetParams(int progress, BigNumber gold)
	{
		messageText.SetLanguageFormatText("ui_popup_offlineprogress_descformat", "Game",
            progress,
			NumberUtils.ToGameDisplayString(gold));
	}
	#endregion
}
