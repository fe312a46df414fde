using Parse;
using UnityEngine;

public class ParseServerInitializer : MonoSingleton<ParseServerInitializer>
{
    [System.Serializable]
    public struct ParseServerSettings
    {
        public string server;
        public string applicationId;
        public string dotNetKey;
    }
    
    public enum ParseServerType
    {
        Parse,
        Development,
        Testing,
        Live,
        Xiaomi
    }
    
	public ParseServerType serverType;
	/// <summary>
	/// Indexed by the enum's int value: Parse 0, Development 1, Testing 2, Live 3, Xiaomi 4.
	/// </summary>
	public ParseServerSettings[] serverSettings;

	protected override void init ()
	{
		base.init ();
		// The chosen settings feed both the added behaviour and the client configuration, so both
		// use one server.
		ParseServerSettings parseInfo = GetServerSetting();
		ParseInitializeBehaviour behavior = gameObject.AddComponent<ParseInitializeBehaviour>();
		behavior.applicationID = parseInfo.applicationId;
		behavior.dotnetKey = parseInfo.dotNetKey;
		var configuration = new ParseClient.Configuration
		{
			Server = parseInfo.server,
			ApplicationId = parseInfo.applicationId,
			WindowsKey = parseInfo.dotNetKey
		};
		ParseClient.Initialize(configuration);
	}

	/// <summary>
	/// Gets the server setting.
	/// </summary>
	/// <returns>The server setting.</returns>
	public ParseServerSettings GetServerSetting()
	{
		int index = (int)serverType;
		// Falls back to entry 0 when there is no entry for the chosen type.
		if (!serverSettings.HasIndex(index))
			index = 0;
		return serverSettings[index];
	}
}
