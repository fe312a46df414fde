// Stand-in for the game's Parse server: clock, events and server-wide gifts, answered from the
// stored "Events" and "ServerGifts" rows.
using System;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Parse
{
	static class GameFunctions
	{
		[CloudFunction("getServerUtcDateTime"), CloudFunction("getServerDateTime"), CloudFunction("getServerDateUTC")]
		static object ServerTime(CloudRequest r)
		{
			return LocalServer.Now.ToString("o", CultureInfo.InvariantCulture);
		}

		// Events for this game version (rows may give a "minVersion") whose dates pass the test.
		static object Events(CloudRequest r, Func<JObject, bool> when)
		{
			long version = (long?)r.Params["gameVersionCode"] ?? 0;
			return LocalServer.Encrypt(LocalServer.Rows("Events").Where(e => ((long?)e["minVersion"] ?? 0) <= version && when(e)));
		}

		// Whether an event row runs now.
		internal static bool IsRunning(JObject e)
		{
			return LocalServer.DateOf(e["startDate"]) <= LocalServer.Now && LocalServer.Now <= LocalServer.DateOf(e["endDate"]);
		}

		[CloudFunction("getActiveEvents2")]
		static object GetActiveEvents(CloudRequest r)
		{
			return Events(r, IsRunning);
		}

		[CloudFunction("getFutureEvents")]
		static object GetFutureEvents(CloudRequest r)
		{
			return Events(r, e => LocalServer.DateOf(e["startDate"]) > LocalServer.Now);
		}

		/// <summary>Gifts started since the caller last checked; "0" when there is none.</summary>
		[CloudFunction("getServerGifts")]
		static object GetServerGifts(CloudRequest r)
		{
			DateTime lastChecked = DateTimeOffset.FromUnixTimeMilliseconds((long)r.Values["lastCheckedDateInUnix"]).UtcDateTime;
			JObject[] gifts = LocalServer.Rows("ServerGifts").Where(g =>
			{
				DateTime start = LocalServer.DateOf(g["startDate"]);
				return start > lastChecked && start <= LocalServer.Now && (g["endDate"] == null || LocalServer.DateOf(g["endDate"]) >= LocalServer.Now);
			}).ToArray();
			return gifts.Length == 0 ? "0" : LocalServer.Encrypt(gifts);
		}
	}
}
