/*
 * Message pop-up whose frame grows with its message: SetMessage stores the title, message and
 * button label, and each showing writes them and sizes the frame to the message's height plus
 * the fixed space the rest of the pop-up needs. An empty button label keeps the label the pop-up
 * already has.
 */
using UnityEngine;

public class AutoSizeMessagePopUp : PopUp {
	public tk2dTextMesh titleText;
	public tk2dTextMesh messageText;
	public tk2dTextMesh buttonText;
	public tk2dSlicedSprite frameSprite;

	public float minFrameHeight = 300;
	public float framePadding = 250;

	private string title;
	private string message;
	private string buttonLabel;

	public void SetMessage(string title, string message, string buttonText) {
		this.title = title;
		this.message = message;
		this.buttonLabel = buttonText;
	}

	protected override void PrepareBeforeShowPopUp() {
		base.PrepareBeforeShowPopUp();
		this.titleText.SetText(this.title);
		this.messageText.SetText(this.message);
		if (!string.IsNullOrEmpty(this.buttonLabel)) {
			this.buttonText.SetText(this.buttonLabel);
		}
		float messageHeight = this.messageText.GetEstimatedMeshBoundsForString(this.message).size.y * this.messageText.scale.y;
		this.frameSprite.SetDimensionY(Mathf.Max(this.minFrameHeight, messageHeight + this.framePadding));
	}
}
