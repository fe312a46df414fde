/*
 * Plain message pop-up; callers set its title, message and icon directly through three setters
 * that write into the assigned text meshes and sprite.
 */
using UnityEngine;

public class GeneralMessagePopUp : PopUp {
	public tk2dBaseSprite icon;
	public tk2dTextMesh messageText;
	public tk2dTextMesh titleText;
	public tk2dTextMesh closeButtonText;

	public void SetTitle(string title) {
		this.titleText.SetText(title);
	}

	public void SetMessage(string message) {
		this.messageText.SetText(message);
	}

	public void SetIcon(tk2dSpriteData sprite) {
		this.icon.SetSprite(sprite);
	}
}
