// Stand-in for the game's Parse server: account, save and anti-cheat cloud functions.
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Parse
{
	static class UserFunctions
	{
		static readonly string[] PlatformIds = { "facebookId", "googlePlayId", "gameCenterId" };

		static object Credentials(JObject user)
		{
			return new Dictionary<string, object> { { "x", (string)user["username"] }, { "y", (string)user["duplicateP"] } };
		}

		[CloudFunction("registerAnonymous2")]
		static object RegisterAnonymous(CloudRequest r)
		{
			return Credentials(LocalServer.CreateUser(new JObject()));
		}

		[CloudFunction("registerAnonymousWithSession")]
		static object RegisterAnonymousWithSession(CloudRequest r)
		{
			JObject user = LocalServer.CreateUser(new JObject { ["guid"] = r.Params["guid"] });
			return JsonConvert.SerializeObject(new Dictionary<string, string> { { "sessionToken", LocalServer.NewSession(user) } });
		}

		// The id a login/link call names: "loginGooglePlay" and "linkGooglePlay" send "googlePlayId".
		static string PlatformId(CloudRequest r, out string key)
		{
			string platform = r.Name.Substring(r.Name.StartsWith("login") ? 5 : 4);
			key = char.ToLowerInvariant(platform[0]) + platform.Substring(1) + "Id";
			string id = (string)r.Params[key];
			if (string.IsNullOrEmpty(id))
				throw new ParseException(ParseException.ErrorCode.ScriptFailed, "Missing " + key);
			return id;
		}

		/// <summary>Signs in the user holding this platform id, made on first sign-in.</summary>
		[CloudFunction("loginFacebook"), CloudFunction("loginGooglePlay"), CloudFunction("loginGameCenter")]
		static object Login(CloudRequest r)
		{
			string key;
			string id = PlatformId(r, out key);
			JObject user = LocalServer.Rows("_User").FirstOrDefault(u => (string)u[key] == id)
				?? LocalServer.CreateUser(new JObject { [key] = id });
			return Credentials(user);
		}

		/// <summary>Gives the caller a platform id that no other user holds.</summary>
		[CloudFunction("linkFacebook"), CloudFunction("linkGooglePlay"), CloudFunction("linkGameCenter")]
		static object Link(CloudRequest r)
		{
			JObject user = r.User;
			string key;
			string id = PlatformId(r, out key);
			if (LocalServer.Rows("_User").Any(u => (string)u[key] == id && u != user))
				throw new ParseException(ParseException.ErrorCode.AccountAlreadyLinked, key + " already linked");
			user[key] = id;
			return (string)user["objectId"];
		}

		/// <summary>The secondary account points to the primary one, which takes over its platform ids.</summary>
		[CloudFunction("mergeUser")]
		static object MergeUser(CloudRequest r)
		{
			string me = (string)r.User["objectId"];
			JObject primary = LocalServer.Row("_User", (string)r.Params["primaryUserId"]);
			JObject secondary = LocalServer.Row("_User", (string)r.Params["secondaryUserId"]);
			if (primary == null || secondary == null || primary == secondary)
				throw new ParseException(ParseException.ErrorCode.ObjectNotFound, "No such users to merge");
			if (me != (string)primary["objectId"] && me != (string)secondary["objectId"])
				throw new ParseException(ParseException.ErrorCode.ScriptFailed, "Only an own account can be merged");
			foreach (string key in PlatformIds)
			{
				if (secondary[key] != null && (primary[key] == null || primary[key].Type == JTokenType.Null))
					primary[key] = secondary[key];
				secondary.Remove(key);
			}
			secondary["mergeToUser"] = LocalServer.Pointer("_User", (string)primary["objectId"]);
			return true;
		}

		[CloudFunction("getUserData")]
		static object GetUserData(CloudRequest r)
		{
			JObject user = r.User;
			var data = new JObject();
			foreach (string key in PlatformIds.Concat(new[] { "gameData", "mergeToUser", "isCheaterServer" }))
				if (user[key] != null)
					data[key] = user[key];
			return LocalServer.Encrypt(data);
		}

		[CloudFunction("saveUserData")]
		static object SaveUserData(CloudRequest r)
		{
			JObject user = r.User;
			JObject values = r.Values;
			if (user["mergeToUser"] != null)
				throw new ParseException(ParseException.ErrorCode.ScriptFailed, "Account was merged");
			foreach (string key in new[] { "gameData", "playerName", "isCheater", "saveDataVersion", "customCrabData", "playerLevel" })
				if (values[key] != null)
					user[key] = values[key];
			if ((bool?)values["needsResetCheaterServer"] == true)
				user.Remove("isCheaterServer");
			user["updatedAt"] = LocalServer.Date(LocalServer.Now);
			return (string)user["updatedAt"]["iso"];
		}

		[CloudFunction("extendSessionToken")]
		static object ExtendSessionToken(CloudRequest r)
		{
			JObject session = LocalServer.Session(r.SessionToken);
			session["expiresAt"] = LocalServer.Date(LocalServer.Now.AddYears(1));
			return new Dictionary<string, object> { { "status", "extended" }, { "expiresAt", session["expiresAt"]["iso"] } };
		}

		/// <summary>Flags the caller as a cheater and keeps the reasons; answers how many are kept.</summary>
		[CloudFunction("addCheater")]
		static object AddCheater(CloudRequest r)
		{
			JObject user = r.User;
			var reasons = user["cheatReasons"] as JArray ?? new JArray();
			foreach (JToken reason in (JArray)r.Values["reasons"])
				reasons.Add(reason);
			user["cheatReasons"] = reasons;
			user["isCheaterServer"] = true;
			return reasons.Count;
		}
	}
}
