// Stand-in for the game's Parse server: tournaments. One starts each UTC day and may be joined all
// that day; a player's run lasts RunHours from joining, and the tournament ends RunHours after its
// join window. Players of one tier share "TournamentRooms" of up to MaxPlayers; each entry is a
// "TournamentRoomPlayers" row. Refusals carry the client's result code as their message.
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Parse
{
	static class TournamentFunctions
	{
		const string Rooms = "TournamentRooms";
		const string Players = "TournamentRoomPlayers";
		const int MaxPlayers = 50;
		const int RunHours = 4;

		static long Unix(DateTime date)
		{
			return new DateTimeOffset(DateTime.SpecifyKind(date, DateTimeKind.Utc)).ToUnixTimeMilliseconds();
		}

		static DateTime EndOf(DateTime tournamentDate)
		{
			return tournamentDate.AddDays(1).AddHours(RunHours);
		}

		static string IdOf(JToken pointer)
		{
			return (string)pointer["objectId"];
		}

		// The caller's own entry; anyone else's is refused.
		static JObject Entry(CloudRequest r, JObject values)
		{
			JObject entry = LocalServer.Row(Players, (string)values["tournamentRoomPlayerId"]);
			if (entry == null || IdOf(entry["user"]) != (string)r.User["objectId"])
				throw new ParseException(ParseException.ErrorCode.ObjectNotFound, "No such tournament entry");
			return entry;
		}

		[CloudFunction("getTournamentJoinTime")]
		static object GetJoinTime(CloudRequest r)
		{
			return LocalServer.Encrypt(new JObject { ["joinStartTime"] = Unix(LocalServer.Now.Date), ["joinEndTime"] = Unix(LocalServer.Now.Date.AddDays(1)) });
		}

		/// <summary>Puts the caller in a room of today's tournament for its tier (the same entry when
		/// already in one); cheaters (marked by the server or carrying cheat attempts) and outdated versions are refused.</summary>
		[CloudFunction("joinTournament")]
		static object JoinTournament(CloudRequest r)
		{
			JObject user = r.User;
			JObject values = r.Values;
			if ((bool?)user["isCheaterServer"] == true || values["cheatAttempts"]?.HasValues == true)
				throw new ParseException(ParseException.ErrorCode.ScriptFailed, "-1");
			JObject settings = LocalServer.Rows("Settings").FirstOrDefault(s => (string)s["platform"] == (string)values["platform"]);
			if (settings != null && (long?)settings["minimumVersion"] > (long)values["versionCode"])
				throw new ParseException(ParseException.ErrorCode.ScriptFailed, "402");
			DateTime date = LocalServer.Now.Date;
			long tier = (long)values["tier"];
			var today = LocalServer.Rows(Rooms).Where(room => LocalServer.DateOf(room["tournamentDate"]) == date).ToList();
			JObject entry = LocalServer.Rows(Players).FirstOrDefault(p => IdOf(p["user"]) == (string)user["objectId"] && today.Any(room => (string)room["objectId"] == IdOf(p["room"])));
			if (entry == null)
			{
				JObject room = today.FirstOrDefault(t => (long)t["tier"] == tier && (long)t["playerCount"] < MaxPlayers)
					?? LocalServer.Insert(Rooms, new JObject { ["tournamentDate"] = LocalServer.Date(date), ["tier"] = tier, ["playerCount"] = 0 });
				room["playerCount"] = (long)room["playerCount"] + 1;
				entry = LocalServer.Insert(Players, new JObject
				{
					["room"] = LocalServer.Pointer(Rooms, (string)room["objectId"]),
					["user"] = LocalServer.Pointer("_User", (string)user["objectId"]),
					["playerName"] = values["playerName"],
					["prestigeLevel"] = values["prestigeLevel"],
					["progress"] = values["progress"],
					["trophies"] = values["trophies"],
					["cheatAttempts"] = values["cheatAttempts"],
					["endDate"] = LocalServer.Date(new[] { LocalServer.Now.AddHours(RunHours), EndOf(date) }.Min()),
					["left"] = false
				});
			}
			return LocalServer.Encrypt(new JObject
			{
				["tournamentRoomId"] = IdOf(entry["room"]),
				["tournamentRoomPlayerId"] = entry["objectId"],
				["tournamentDate"] = Unix(date),
				["endTime"] = Unix(EndOf(date)),
				["playerEndTime"] = Unix(LocalServer.DateOf(entry["endDate"]))
			});
		}

		/// <summary>Stores the caller's progress; false once it left or the tournament is over.</summary>
		[CloudFunction("updateTournamentRoomPlayerEnc")]
		static object UpdateRoomPlayer(CloudRequest r)
		{
			JObject values = r.Values;
			JObject entry = Entry(r, values);
			JObject room = LocalServer.Row(Rooms, IdOf(entry["room"]));
			if ((bool)entry["left"] || LocalServer.Now >= EndOf(LocalServer.DateOf(room["tournamentDate"])))
				return false;
			entry["playerName"] = values["playerName"];
			entry["prestigeLevel"] = values["prestigeLevel"];
			entry["progress"] = values["progress"];
			return true;
		}

		/// <summary>The room's players, best progress first.</summary>
		[CloudFunction("getTournamentRoomPlayers")]
		static object GetRoomPlayers(CloudRequest r)
		{
			string roomId = (string)r.Values["tournamentRoomId"];
			return LocalServer.Encrypt(LocalServer.Rows(Players).Where(p => IdOf(p["room"]) == roomId)
				.OrderByDescending(p => (long)p["progress"]).ThenBy(p => LocalServer.DateOf(p["createdAt"]))
				.Select(p => new JObject
				{
					["objectId"] = p["objectId"],
					["playerName"] = p["playerName"],
					["prestigeLevel"] = p["prestigeLevel"],
					["progress"] = p["progress"],
					["trophies"] = p["trophies"]
				}));
		}

		[CloudFunction("leaveTournament")]
		static object LeaveTournament(CloudRequest r)
		{
			Entry(r, r.Values)["left"] = true;
			return true;
		}
	}
}
