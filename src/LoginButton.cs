/*
 * Toggle sprite button with a text label that callers can replace.
 */
using UnityEngine;

public class LoginButton : ToggleSpriteButton
{
	public tk2dTextMesh textMesh;
	
	public void UpdateText(string text)
	{
		textMesh.SetText(text, true);
	}
}
