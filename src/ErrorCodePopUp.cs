using UnityEngine;

public class ErrorCodePopUp : PopUp
{
	public tk2dTextMesh messageText;

	public tk2dTextMesh titleText;

	public tk2dTextMesh closeButtonText;

	public void SetTitle(string title)
	{
		titleText.SetText(title);
	}

	/// <summary>
	/// A negative code, -1 by default, adds no code line; a code of 0 or more is appended on a new
	/// line.
	/// </summary>
	public void SetMessage(string message, int code = -1)
	{
		if (code >= 0)
		{
			message = string.Format("{0}\n{1}", message, string.Format(Language.Get("ui_textformat_errorcode"), code));
		}
		Debug.LogFormat("{0} {1}", message, code);
		messageText.SetText(message);
	}
}
