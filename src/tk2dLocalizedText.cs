using UnityEngine;

[RequireComponent(typeof(tk2dTextMesh))]
public class tk2dLocalizedText : MonoBehaviour 
{	
	public tk2dTextMesh textMesh;

	public string Id;
	public string SheetName;
	
	public bool autoInitialize = true;

	/// <summary>
	/// With autoInitialize off, nothing is set on Start, so LocalizeTextFormat can fill in
	/// arguments later.
	/// </summary>
	void Start()
	{
		if(this.autoInitialize)
		{
			this.LocalizeText ();
		}
	}

	public void LocalizeText()
	{
		string translated = Language.Get (this.Id, this.SheetName);
		this.textMesh.SetText (translated, true);
	}
	
	/// <summary>
	/// The translated text is the format string, so braces in it must match the arguments.
	/// </summary>
	public void LocalizeTextFormat(params object[] args)
	{
		string translated = Language.Get (this.Id, this.SheetName);
		this.textMesh.SetText (string.Format(translated, args), true);
	}
}
