using System;
using UnityEngine;

/// <summary>
/// Gives the text mesh on this object the font of the current language; a language without its
/// own font uses defaultFont.
/// </summary>
public class tk2dLocalizedFont : MonoBehaviour
{
	[Serializable]
	public class LanguageFont
	{
		public LanguageCode language;
		public tk2dFontData font;
	}

	public tk2dFontData defaultFont;

	public LanguageFont[] languageFonts = new LanguageFont[0];

	public void LocalizeAsset()
	{
		tk2dTextMesh textMesh = GetComponent<tk2dTextMesh>();
		LanguageFont languageFont = Array.Find(languageFonts, f => f.language == Language.CurrentLanguage());
		tk2dFontData font = languageFont != null ? languageFont.font : defaultFont;
		if (font != null)
		{
			textMesh.font = font;
		}
	}
}
