using UnityEngine; 

/// <summary>
/// Extension for tk2dUIManager
/// </summary>
public partial class tk2dUIManager
{
	public void AdjustLayout()
	{
		if (isDirty)
		{
			Vector2 screenSize = GetScreenSize();

			if (layoutCameraChildren != null)
			{
				layoutCameraChildren.SignalRepaint();
			}

			if (layoutOrthoPixelPerfectChildren != null)
			{
				layoutOrthoPixelPerfectChildren.SignalRepaint();
			}

			// Cleared before OnReshape, so a handler that marks the layout dirty again gets
			// another pass on the next call.
			isDirty = false;
			
			if(OnReshape != null)
			{
				OnReshape(this, screenSize);
			}
		}
	}
}
