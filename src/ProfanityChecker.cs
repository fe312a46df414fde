using System;
using System.Text.RegularExpressions;
using RegexExtensions;
using UnityEngine;

/// <summary>
/// Load must run before checks. Until then, hasValidRegex stays false and every input counts as
/// clean.
/// </summary>
public class ProfanityChecker : MonoSingleton<ProfanityChecker> 
{   
	public string assetPath;
	public bool loadAsset;
	
    TextAsset textFile; 
	Regex[] profanityRegex;
	Regex nonWhiteRegex;
	
	bool hasValidRegex;

	#region Monosingleton functions 
	protected override void init()
	{
		base.init();
	}
	#endregion
    public bool CheckProfanity(string inputString)
    {
        if (inputString == null ||
			!hasValidRegex)
            return false;
        
        // Both a null match and an empty-string match count as clean.
        if (!String.IsNullOrEmpty(CheckProfanityWithReturnMatch(inputString)))
            return true;
        
        return false;
    }
    
    public string CheckProfanityWithReturnMatch(string inputString)
    {
        if(inputString == null ||
			!hasValidRegex)
            return null;
        
        // The asset text is split on "&&". Pattern 0 serves text within U+0000–U+00FF, and
        // patterns 1 onward serve text with any character above that.
        if(profanityRegex.Length > 1)
        {
            // Note : Check the subsequent Regex first because it may contains injected unicode regex pattern to
            // capture any profanity words in different languages
            if(inputString.CheckForUnicodeCharacters())
            {
                // Input with any character above U+00FF is tested only against patterns 1 onward,
                // never pattern 0.
                for(int i = 1; i < profanityRegex.Length; i++)
                {
                    Regex regex = profanityRegex[i];
                    Match match = regex.Match(ProcessWords(inputString));
                    if(match.Success)
                    {
                        return match.Value;
                    }
                }
                
                return null;
            }
            else
            {
                Regex regex = profanityRegex[0];
                Match match = regex.Match(ProcessWords(inputString));
                
                return match.Success ? match.Value : null;
            }
        }
        else
        {
            Regex regex = profanityRegex[0];
            Match match = regex.Match(ProcessWords(inputString));

            return match.Success ? match.Value : null;
        }
    }
    
    string ProcessWords(string inputString)
    {
        // Patterns see upper-cased text with all whitespace removed, so "b a d" is matched as
        // "BAD".
        return nonWhiteRegex.Replace(inputString.ToUpper(), string.Empty);
    }
    
    public void Load()
    {
		nonWhiteRegex = new Regex(@"[\s]");
		LoadTextAsset();
		
		// The text asset is released only after patterns were built. A null array leaves checking
		// off.
		if (profanityRegex != null)
		{
			hasValidRegex = true;
			UnLoadTextAsset();
		}
		else
		{
			hasValidRegex = false;
		}
	}

	void LoadTextAsset()
	{
		// When loadAsset is false, loading is skipped without any log.
		if (assetPath == null || loadAsset == false)
		{
			if (assetPath == null)
			{
				DebugEx.EditorLogError("assetPath is null");
			}
			return;
		}
		
		textFile = Resources.Load(assetPath) as TextAsset;
		

		Regex splitRegex = new Regex("&&");
		if (splitRegex.IsMatch(textFile.text))
		{
			string[] outputString = splitRegex.Split(textFile.text);
			profanityRegex = new Regex[outputString.Length];

			for (int i = 0; i < outputString.Length; i++)
			{
				// Each segment compiles as its own regex, and an invalid segment throws here.
				profanityRegex[i] = new Regex(outputString[i]);
			}
		}
		else
		{
			string tempString = textFile.text;
			profanityRegex = new Regex[1];
			profanityRegex[0] = new Regex(tempString);
		}
	}

	void UnLoadTextAsset()
	{
		if (textFile == null)
		{
			return;
		}
		Resources.UnloadAsset(textFile);
	}
}
