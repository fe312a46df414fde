using UnityEngine;

/// <summary>
/// Language picker. Every choice saves and restarts the game so the new language applies
/// everywhere.
/// </summary>
public class LanguagesPopUp : PopUp
{
	#region Initialize Methods
	public LanguagesPopUp()
	{
		
	}
	#endregion

	#region Language Button Callbacks
	void ChangeLanguage(LanguageCode language)
	{
		Language.SwitchLanguage(language);
		// The save runs before the restart so current state is written before the game reloads.
		MonoSingleton<GameManager>.Instance.SaveGame(false);
		MonoSingleton<GameManager>.Instance.RestartGame();
	}

	//Callback functions for tk2dUIItem, calling a function that has a parameter threw exception so its been split into more functions
	#region English
	public void ChangeLanguageEN()
	{
		ChangeLanguage(LanguageCode.EN);
	}
	#endregion

	#region Chinese Simplified
	public void ChangeLanguageZHCN()
	{
		ChangeLanguage(LanguageCode.ZH_CN);
	}
	#endregion

	#region Chinese Traditional
	public void ChangeLanguageZHTW()
	{
		ChangeLanguage(LanguageCode.ZH_TW);
	}
	#endregion

	#region German
	public void ChangeLanguageDE()
	{
		ChangeLanguage(LanguageCode.DE);
	}
	#endregion

	#region French
	public void ChangeLanguageFR()
	{
		ChangeLanguage(LanguageCode.FR);
	}
	#endregion

	#region Spanish
	public void ChangeLanguageES()
	{
		ChangeLanguage(LanguageCode.ES);
	}
	#endregion

	#region Italian
	public void ChangeLanguageIT()
	{
		ChangeLanguage(LanguageCode.IT);
	}
	#endregion

	#region Portuguese
	public void ChangeLanguagePT()
	{
		ChangeLanguage(LanguageCode.PT);
	}
	#endregion

	#region Thai
	public void ChangeLanguageTH()
	{
		ChangeLanguage(LanguageCode.TH);
	}
	#endregion

	#region Russian
	public void ChangeLanguageRU()
	{
		ChangeLanguage(LanguageCode.RU);
	}
	#endregion
	
	#region Vietnamese
	public void ChangeLanguageVI()
	{
		ChangeLanguage(LanguageCode.VI);
	}
	#endregion

	#region Korean
	public void ChangeLanguageKO()
	{
		ChangeLanguage(LanguageCode.KO);
	}
	#endregion

	#region Japanese
	public void ChangeLanguageJA()
	{
		ChangeLanguage(LanguageCode.JA);
	}
	#endregion
    #endregion
}
