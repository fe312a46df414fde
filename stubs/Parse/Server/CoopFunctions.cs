// Stand-in for the game's Parse server: co-op wars. A war is one UTC day; each won battle is a
// "CoopContributions" row of its player, claimed once the day is over. Helpers are other players
// with a saved custom crab; thanks go to them with the token issued with each helper.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using Newtonsoft.Json.Linq;

namespace Parse
{
	static class CoopFunctions
	{
		const string Contributions = "CoopContributions";
		const int HelperCount = 3;
		const int RecentThanksCount = 10;

		static string Id(JObject row)
		{
			return (string)row["objectId"];
		}

		static IEnumerable<JObject> ContributionsOn(DateTime day)
		{
			return LocalServer.Rows(Contributions).Where(c => LocalServer.DateOf(c["date"]).Date == day.Date);
		}

		static bool IsOf(JObject contribution, JObject user)
		{
			return (string)contribution["user"]["objectId"] == Id(user);
		}

		static IEnumerable<JObject> Unclaimed(JObject user)
		{
			return LocalServer.Rows(Contributions).Where(c => IsOf(c, user) && !(bool)c["claimed"]).OrderBy(c => LocalServer.DateOf(c["date"]));
		}

		// In RFC 1123 form, which DateTime.Parse reads and Json.NET leaves a string.
		static string FirstUnclaimedDate(JObject user)
		{
			JObject first = Unclaimed(user).FirstOrDefault();
			return first == null ? null : LocalServer.DateOf(first["date"]).ToString("R");
		}

		// The war day the client names by its last contribution date, else its oldest unclaimed one.
		static DateTime WarDay(JObject values, JObject user)
		{
			JToken date = values["lastContributionDateInUnix"];
			if (date != null)
				return DateTimeOffset.FromUnixTimeMilliseconds((long)date).UtcDateTime;
			JObject first = Unclaimed(user).FirstOrDefault();
			return first == null ? LocalServer.Now : LocalServer.DateOf(first["date"]);
		}

		static JObject Helper(JObject user)
		{
			return new JObject
			{
				["userId"] = user["objectId"],
				["playerName"] = user["playerName"] ?? string.Empty,
				["playerLevel"] = user["playerLevel"] ?? 1,
				["customCrabData"] = user["customCrabData"] ?? string.Empty
			};
		}

		/// <summary>Issues the token that the battle's sendContribution must bring back.</summary>
		[CloudFunction("checkCoopInfo")]
		static object CheckCoopInfo(CloudRequest r)
		{
			JObject user = r.User;
			user["contributionToken"] = RandomNumberGenerator.GetInt32(int.MaxValue) * (long)int.MaxValue + RandomNumberGenerator.GetInt32(int.MaxValue);
			return LocalServer.Encrypt(new JObject { ["contributionToken"] = user["contributionToken"], ["lastContributionDate"] = FirstUnclaimedDate(user) });
		}

		/// <summary>Up to three other players with a custom crab, cheaters left out; the caller's own
		/// record when there is no other.</summary>
		[CloudFunction("getHelpers")]
		static object GetHelpers(CloudRequest r)
		{
			JObject user = r.User;
			List<JObject> helpers = LocalServer.Rows("_User")
				.Where(u => u != user && u["customCrabData"] != null && u["mergeToUser"] == null && (bool?)u["isCheaterServer"] != true)
				.OrderBy(u => Guid.NewGuid()).Take(HelperCount).ToList();
			if (helpers.Count == 0)
				helpers.Add(user);
			var tokens = new JObject();
			var answer = new JArray();
			foreach (JObject helper in helpers)
			{
				JObject item = Helper(helper);
				item["thankToken"] = tokens[Id(helper)] = RandomNumberGenerator.GetInt32(int.MaxValue);
				answer.Add(item);
			}
			user["thankTokens"] = tokens;
			return LocalServer.Encrypt(answer);
		}

		/// <summary>True when the token is the one issued with that helper; each token thanks once.</summary>
		[CloudFunction("sendThanks")]
		static object SendThanks(CloudRequest r)
		{
			JObject user = r.User;
			JObject values = r.Values;
			string helperId = (string)values["thankUserId"];
			JObject helper = LocalServer.Row("_User", helperId);
			var tokens = user["thankTokens"] as JObject;
			if (helper == null || tokens?[helperId] == null || (long)tokens[helperId] != (long)values["thankToken"])
				return false;
			tokens.Remove(helperId);
			JObject thanks = Helper(user);
			thanks["date"] = LocalServer.Date(LocalServer.Now);
			var recent = helper["thanks"] as JArray ?? new JArray();
			recent.Insert(0, thanks);
			while (recent.Count > RecentThanksCount)
				recent.RemoveAt(RecentThanksCount);
			helper["thanks"] = recent;
			helper["thanksTotal"] = ((long?)helper["thanksTotal"] ?? 0) + 1;
			return true;
		}

		/// <summary>All thanks the caller ever got, and the latest ones with who sent them.</summary>
		[CloudFunction("getThanks")]
		static object GetThanks(CloudRequest r)
		{
			JObject user = r.User;
			return LocalServer.Encrypt(new JObject { ["totalAmount"] = (long?)user["thanksTotal"] ?? 0, ["thanks"] = user["thanks"] ?? new JArray() });
		}

		[CloudFunction("getCoopExp")]
		static object GetCoopExp(CloudRequest r)
		{
			return LocalServer.Encrypt(new JObject { ["thanksTotal"] = (long?)r.User["thanksTotal"] ?? 0 });
		}

		/// <summary>Records a won battle worth what the win pop-up announces (a fifth of the monster exp
		/// for its difficulty and reptile, doubled while a 2XEXP event runs); answers the date of the
		/// caller's oldest unclaimed contribution.</summary>
		[CloudFunction("sendContribution")]
		static object SendContribution(CloudRequest r)
		{
			JObject user = r.User;
			JObject values = r.Values;
			if (user["contributionToken"] == null || (long)user["contributionToken"] != (long)values["contributionToken"])
				throw new ParseException(ParseException.ErrorCode.ScriptFailed, "Invalid contribution token");
			user.Remove("contributionToken");
			long amount = FormulaCalculations.CalculateMonsterExp((int)values["difficulty"], (bool)values["isBoss"] ? Monster.Type.CoopBoss : Monster.Type.CoopNormal) * 20 / 100;
			if (LocalServer.Rows("Events").Any(e => (string)e["eventCode"] == "2XEXP" && GameFunctions.IsRunning(e)))
				amount *= 2;
			LocalServer.Insert(Contributions, new JObject
			{
				["user"] = LocalServer.Pointer("_User", Id(user)),
				["amount"] = amount,
				["date"] = LocalServer.Date(LocalServer.Now),
				["claimed"] = false
			});
			return LocalServer.EncryptText(FirstUnclaimedDate(user));
		}

		[CloudFunction("getCoopContributionStats")]
		static object GetCoopContributionStats(CloudRequest r)
		{
			JObject user = r.User;
			List<JObject> war = ContributionsOn(WarDay(r.Values, user)).ToList();
			List<JObject> mine = war.Where(c => IsOf(c, user)).ToList();
			return LocalServer.Encrypt(new JObject
			{
				["totalContributionAmount"] = war.Sum(c => (long)c["amount"]),
				["playerContributionAmount"] = mine.Sum(c => (long)c["amount"]),
				["totalReptilesCount"] = war.Count,
				["playerReptilesCount"] = mine.Count
			});
		}

		/// <summary>Claims the caller's part of an ended war: its own contribution plus a tenth of the
		/// whole war's.</summary>
		[CloudFunction("getCoopReward")]
		static object GetCoopReward(CloudRequest r)
		{
			JObject user = r.User;
			DateTime day = WarDay(r.Values, user);
			if (day.Date >= LocalServer.Now.Date)
				throw new ParseException(ParseException.ErrorCode.ScriptFailed, "The war is not over");
			List<JObject> war = ContributionsOn(day).ToList();
			List<JObject> mine = war.Where(c => IsOf(c, user) && !(bool)c["claimed"]).ToList();
			mine.ForEach(c => c["claimed"] = true);
			double bonus = mine.Count == 0 ? 0 : mine.Sum(c => (long)c["amount"]) + war.Sum(c => (long)c["amount"]) / 10.0;
			return LocalServer.Encrypt(new JObject { ["contributionBonus"] = bonus, ["nextContributionDate"] = FirstUnclaimedDate(user) });
		}

		[CloudFunction("getCurrentTotalContribution")]
		static object GetCurrentTotalContribution(CloudRequest r)
		{
			return LocalServer.Encrypt(ContributionsOn(LocalServer.Now).Sum(c => (long)c["amount"]));
		}
	}
}
