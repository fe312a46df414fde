/*
 * Resolves one LanguageCode and hands it to Language.Load. The saved preference is tried first,
 * then the device language through the lookup table, and EN is the last fallback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Picks the language at start: the player's saved choice, else the device language when the game
/// offers it, else English.
/// </summary>
public class MultiLanguageSetting : MonoSingleton<MultiLanguageSetting>
{
	/// <summary>
	/// Both Chinese and ChineseSimplified map to ZH_CN. Any device language not listed here misses
	/// the lookup and ends in the EN fallback.
	/// </summary>
	private static readonly Dictionary<SystemLanguage, LanguageCode> deviceLanguages = new Dictionary<SystemLanguage, LanguageCode>
	{
		{ SystemLanguage.English, LanguageCode.EN },
		{ SystemLanguage.Chinese, LanguageCode.ZH_CN },
		{ SystemLanguage.ChineseSimplified, LanguageCode.ZH_CN },
		{ SystemLanguage.ChineseTraditional, LanguageCode.ZH_TW },
		{ SystemLanguage.German, LanguageCode.DE },
		{ SystemLanguage.French, LanguageCode.FR },
		{ SystemLanguage.Spanish, LanguageCode.ES },
		{ SystemLanguage.Italian, LanguageCode.IT },
		{ SystemLanguage.Portuguese, LanguageCode.PT },
		{ SystemLanguage.Thai, LanguageCode.TH },
		{ SystemLanguage.Russian, LanguageCode.RU },
		{ SystemLanguage.Vietnamese, LanguageCode.VI },
		{ SystemLanguage.Korean, LanguageCode.KO },
		{ SystemLanguage.Japanese, LanguageCode.JA },
	};

	public void setLanguageAsset()
	{
		LanguageCode language;
		// The && short-circuits, so the device lookup runs only when the saved string does not
		// parse as a LanguageCode. An absent preference returns the empty default, which fails to
		// parse.
		if (!Enum.TryParse(PlayerPrefs.GetString(Language.PREFS_KEY, string.Empty), out language) && !deviceLanguages.TryGetValue(Application.systemLanguage, out language))
		{
			language = LanguageCode.EN;
		}
		Language.Load(language);
	}
}
