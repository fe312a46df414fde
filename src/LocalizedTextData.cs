using System;

/// <summary>
/// A text set in the inspector by its language key and sheet.
/// </summary>
[Serializable]
public class LocalizedTextData
{
	public string key;
	public string sheet = "Game";

	public string GetText()
	{
		return Language.Get(key, sheet);
	}
}
