/*
 * Checks Language lookups after a fresh start: the switched language is the one set again from the
 * stored setting, and a missing key comes back as itself.
 */
using Xunit;

public class LanguageTests
{
	public LanguageTests()
	{
		TestGame.Fresh();
	}

	[Fact]
	public void SwitchedLanguageIsLookedUpAndKeptForTheNextStart()
	{
		Language.SwitchLanguage(LanguageCode.EN);
		Assert.Equal("Loading", Language.Get("ui_text_loading", "Game"));
		Language.SwitchLanguage(LanguageCode.ZH_CN);
		// Loading English directly leaves the stored choice unchanged. setLanguageAsset applies
		// that choice again, so Chinese is current and serves the lookup without a file name.
		Language.Load(LanguageCode.EN);
		MonoSingleton<MultiLanguageSetting>.Instance.setLanguageAsset();
		Assert.Equal(LanguageCode.ZH_CN, Language.CurrentLanguage());
		Assert.Equal("加载中", Language.Get("ui_text_loading"));
	}

	[Fact]
	public void MissingKeyGivesTheKeyItself()
	{
		Language.SwitchLanguage(LanguageCode.DE);
		Assert.False(Language.Has("specialcreature_a_extrainfo1", "SpecialCreatures"));
		// Get falls back to the key itself when Has reports the key is absent.
		Assert.Equal("specialcreature_a_extrainfo1", Language.Get("specialcreature_a_extrainfo1", "SpecialCreatures"));
	}
}
