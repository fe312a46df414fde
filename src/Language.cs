using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Text lookup by key and sheet in the current language. The table is Resources/Languages/Table.txt:
/// tab-separated rows of sheet, key and one column per language named in the header row ("\n" in
/// a cell is a line break). A key the current language lacks gives the key itself.
/// </summary>
public static class Language
{
	public enum Type
	{
		Tutorial
	}

	public const string PREFS_KEY = "Language";
	private const string TABLE_PATH = "Languages/Table";

	private static LanguageCode currentLanguage = LanguageCode.EN;
	private static Dictionary<string, string> texts = new Dictionary<string, string>();

	public static string Get(string key, string sheet = "Game")
	{
		string text;
		return texts.TryGetValue(sheet + "/" + key, out text) ? text : key;
	}

	public static string Get(string key, Type sheet)
	{
		return Get(key, sheet.ToString());
	}

	public static bool Has(string key, string sheet)
	{
		return texts.ContainsKey(sheet + "/" + key);
	}

	public static LanguageCode CurrentLanguage()
	{
		return currentLanguage;
	}

	/// <summary>
	/// Remembers the choice for the next start, then loads it.
	/// </summary>
	public static void SwitchLanguage(LanguageCode language)
	{
		PlayerPrefs.SetString(PREFS_KEY, language.ToString());
		PlayerPrefs.Save();
		Load(language);
	}

	/// <summary>
	/// A language without a column in the table reads the first language column.
	/// </summary>
	public static void Load(LanguageCode language)
	{
		currentLanguage = language;
		texts.Clear();
		string[] rows = Resources.Load<TextAsset>(TABLE_PATH).text.Replace("\r", "").Split('\n');
		int column = Math.Max(2, Array.IndexOf(rows[0].Split('\t'), language.ToString()));
		for (int i = 1; i < rows.Length; i++)
		{
			string[] cells = rows[i].Split('\t');
			if (cells.Length > column && cells[column].Length > 0)
			{
				texts[cells[0] + "/" + cells[1]] = cells[column].Replace("\\n", "\n");
			}
		}
	}
}
