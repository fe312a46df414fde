// Stand-in for the Parse .NET SDK: client set-up. Calls never leave the process: they go to
// Parse.LocalServer, and only when the configured server is this machine.
using System;

namespace Parse
{
	public static class ParseClient
	{
		public struct Configuration
		{
			public string ApplicationId;
			public string WindowsKey;
			public string Server;
		}

		internal static Configuration CurrentConfiguration { get; private set; }

		public static void Initialize(Configuration configuration)
		{
			CurrentConfiguration = configuration;
		}

		// No configured server means the local one; any other host is unreachable.
		internal static bool IsServerLocal
		{
			get
			{
				string server = CurrentConfiguration.Server;
				return string.IsNullOrEmpty(server) || (Uri.TryCreate(server, UriKind.Absolute, out Uri uri) && uri.IsLoopback);
			}
		}
	}
}
