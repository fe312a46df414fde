// Stand-in for the Google Play Games plug-in: the client configuration and its builder.
namespace GooglePlayGames.BasicApi
{
	public enum DataSource { ReadCacheOrNetwork, ReadNetworkOnly }

	public class PlayGamesClientConfiguration
	{
		public bool EnableSavedGames { get; private set; }
		public bool RequestIdToken { get; private set; }
		public bool RequestServerAuthCode { get; private set; }

		public class Builder
		{
			readonly PlayGamesClientConfiguration configuration = new PlayGamesClientConfiguration();

			public Builder EnableSavedGames() { configuration.EnableSavedGames = true; return this; }
			public Builder RequestIdToken() { configuration.RequestIdToken = true; return this; }
			/// <summary>
			/// The stub ignores forceRefresh, which the plug-in uses to force a new refresh token.
			/// </summary>
			public Builder RequestServerAuthCode(bool forceRefresh) { configuration.RequestServerAuthCode = true; return this; }
			public PlayGamesClientConfiguration Build() { return configuration; }
		}
	}
}
