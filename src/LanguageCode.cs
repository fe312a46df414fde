/// <summary>
/// Language ids. The name is the column of the language table and is sent to the server.
/// </summary>
public enum LanguageCode
{
	EN,
	ZH_CN,
	ZH_TW,
	DE,
	FR,
	ES,
	IT,
	PT,
	TH,
	RU,
	VI,
	KO,
	JA,
}
