using UnityEngine;

public class GameVersion : MonoSingleton<GameVersion> {
	private const string SHORT_VERSION_FORMAT = "v{0}";

	[SerializeField]
	private string versionNumber;
	[SerializeField]
	private int versionCode;
	[SerializeField]
	private int saveVersionNumber;

	public string GetVersionNumber() {
		var tempVersion = versionNumber;
		return tempVersion;
	}

	public string GetVersionString() {
		// The localized format from the "Game" table gets the version number as its first
		// argument.
		return string.Format(Language.Get("ui_textformat_version", "Game"), GetVersionNumber());
	}

	/// <summary>
	/// For example, versionNumber "1.4.2" gives "v1.4.2".
	/// </summary>
	public string GetShortVersionString() {
		return string.Format(SHORT_VERSION_FORMAT, GetVersionNumber());
	}

	public int GetSaveVersionNumber() {
		return saveVersionNumber;
	}

	public int GetVersionCode() {
		return versionCode;
	}
}
