// Stand-in for the game's Parse server, run in-process: users, sessions and objects by class in
// parse-server.json in the save folder, or in GAME_SERVER_DIR, which several devices' save folders
// share (first filled from Resources/Server/seed.json if present),
// and the cloud functions, each a static method marked [CloudFunction("name")] in any file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Parse
{
	[AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
	public class CloudFunctionAttribute : Attribute
	{
		public readonly string Name;

		public CloudFunctionAttribute(string name)
		{
			Name = name;
		}
	}

	/// <summary>One cloud function call: its parameters and the caller's session.</summary>
	public class CloudRequest
	{
		public string Name;
		public JObject Params;
		public string SessionToken;

		/// <summary>The caller's user row; a call without a valid session fails here.</summary>
		public JObject User
		{
			get { return LocalServer.UserOf(SessionToken); }
		}

		/// <summary>The parameters the game sent encrypted in "values" (SecureUtils.EncryptCloudCodeParams).</summary>
		public JObject Values
		{
			get
			{
				string text = SecureUtils.Decrypt((string)Params["values"]);
				if (text.Length == 0)
					throw new ParseException(ParseException.ErrorCode.ScriptFailed, "Bad values");
				return LocalServer.ParseJson(text);
			}
		}
	}

	public static class LocalServer
	{
		const string UserClass = "_User";
		static readonly ISec Sec = new ISec((string)typeof(SecureUtils).GetField("CIPHER_PASS", BindingFlags.NonPublic | BindingFlags.Static).GetRawConstantValue());
		static Dictionary<string, Func<CloudRequest, object>> functions;
		static JObject db;
		static string dbPath;

		public static DateTime Now
		{
			get { return DateTime.UtcNow; }
		}

		static JObject Db
		{
			get
			{
				string shared = Environment.GetEnvironmentVariable("GAME_SERVER_DIR");
				string path = Path.Combine(string.IsNullOrEmpty(shared) ? Application.persistentDataPath : Directory.CreateDirectory(shared).FullName, "parse-server.json");
				if (db == null || path != dbPath)
				{
					dbPath = path;
					db = File.Exists(path) ? ParseJson(File.ReadAllText(path)) : Seed();
				}
				return db;
			}
		}

		/// <summary>Seed format: { "ClassName": [ { field: value, ... }, ... ], ... } in Parse JSON.</summary>
		static JObject Seed()
		{
			db = new JObject { ["classes"] = new JObject(), ["sessions"] = new JObject() };
			string seed = new[] { AppContext.BaseDirectory, "." }.Select(d => Path.GetFullPath(Path.Combine(d, "Resources", "Server", "seed.json"))).FirstOrDefault(File.Exists);
			if (seed != null)
				foreach (JProperty cls in ParseJson(File.ReadAllText(seed)).Properties())
					foreach (JObject row in cls.Value)
						Insert(cls.Name, row);
			Save();
			return db;
		}

		public static JObject ParseJson(string text)
		{
			return JsonConvert.DeserializeObject<JObject>(text, new JsonSerializerSettings { DateParseHandling = DateParseHandling.None });
		}

		static void Save()
		{
			string text = Db.ToString(Formatting.None);
			File.WriteAllText(dbPath, text);
		}

		static JObject Table(string name)
		{
			JObject classes = (JObject)Db["classes"];
			if (classes[name] == null)
				classes[name] = new JObject();
			return (JObject)classes[name];
		}

		public static IEnumerable<JObject> Rows(string className)
		{
			return Table(className).Properties().Select(p => (JObject)p.Value).ToList();
		}

		public static JObject Row(string className, string objectId)
		{
			return objectId == null ? null : Table(className)[objectId] as JObject;
		}

		public static JObject Insert(string className, JObject fields)
		{
			var row = (JObject)fields.DeepClone();
			string id = (string)row["objectId"] ?? NewId(10);
			row["objectId"] = id;
			row["createdAt"] = row["updatedAt"] = Date(Now);
			Table(className)[id] = row;
			return row;
		}

		public static string NewId(int length)
		{
			const string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
			return new string(Enumerable.Range(0, length).Select(i => chars[RandomNumberGenerator.GetInt32(chars.Length)]).ToArray());
		}

		public static JObject Date(DateTime date)
		{
			return (JObject)ParseCodec.Encode(date);
		}

		public static DateTime DateOf(JToken date)
		{
			return (DateTime)ParseCodec.Decode(date);
		}

		public static JObject Pointer(string className, string objectId)
		{
			return new JObject { ["__type"] = "Pointer", ["className"] = className, ["objectId"] = objectId };
		}

		/// <summary>Encrypts an answer's JSON with the game's own cipher, as SecureUtils decrypts it.</summary>
		public static string Encrypt(object value)
		{
			return EncryptText(JsonConvert.SerializeObject(value));
		}

		public static string EncryptText(string text)
		{
			return Sec.EncryptS(text);
		}

		// A row as clients see it: without the password hash.
		static JObject ToClient(JObject row)
		{
			var copy = (JObject)row.DeepClone();
			copy.Remove("password");
			return copy;
		}

		internal static Task<T> Run<T>(Func<T> call)
		{
			try
			{
				if (!ParseClient.IsServerLocal)
					throw new ParseException(ParseException.ErrorCode.ConnectionFailed, "Server unreachable: " + ParseClient.CurrentConfiguration.Server);
				// The call runs at once on the calling thread, and the task comes back already
				// finished, unlike the Parse SDK, whose calls go over the network. Any other
				// exception is turned into an OtherCause ParseException.
				return Task.FromResult(call());
			}
			catch (Exception e)
			{
				return Task.FromException<T>(e as ParseException ?? new ParseException(ParseException.ErrorCode.OtherCause, e.Message));
			}
		}

		internal static List<ParseObject> Find(string className)
		{
			// Every row of the class comes back. None of the constraints, the default limit of 100
			// or the access checks that Parse Server applies to a query are used here.
			return Rows(className).Select(r => ParseObject.FromJson(className, ToClient(r))).ToList();
		}

		internal static JObject SaveObject(string className, string objectId, JObject changes, string sessionToken)
		{
			JObject row = Row(className, objectId);
			if (objectId != null && row == null)
				throw new ParseException(ParseException.ErrorCode.ObjectNotFound, "No object " + objectId);
			// A new _User cannot be made through a save here, while Parse Server signs up a user
			// when one is created this way.
			if (className == UserClass && (objectId == null || (string)UserOf(sessionToken)["objectId"] != objectId))
				throw new ParseException(ParseException.ErrorCode.InvalidSessionToken, "Users are changed only by themselves");
			if (row == null)
				row = Insert(className, changes);
			else
			{
				row.Merge(changes);
				row["updatedAt"] = Date(Now);
			}
			Save();
			return ToClient(row);
		}

		static string Hash(string password)
		{
			// Passwords are kept as a Base64 SHA-256 digest, while Parse Server stores bcrypt
			// hashes.
			return Convert.ToBase64String(SHA256.HashData(Encoding.UTF8.GetBytes(password ?? string.Empty)));
		}

		/// <summary>A new user with a random name and password; the password is also kept readable as
		/// "duplicateP", which the game reads to sign in again.</summary>
		public static JObject CreateUser(JObject fields)
		{
			string password = NewId(16);
			fields["username"] = NewId(10);
			fields["password"] = Hash(password);
			fields["duplicateP"] = password;
			return Insert(UserClass, fields);
		}

		public static JObject UserOf(string sessionToken)
		{
			JObject session = sessionToken == null ? null : Db["sessions"][sessionToken] as JObject;
			JObject user = session == null || DateOf(session["expiresAt"]) < Now ? null : Row(UserClass, (string)session["user"]);
			if (user == null)
				throw new ParseException(ParseException.ErrorCode.InvalidSessionToken, "Invalid session token");
			return user;
		}

		public static JObject Session(string sessionToken)
		{
			UserOf(sessionToken);
			return (JObject)Db["sessions"][sessionToken];
		}

		public static string NewSession(JObject user)
		{
			string token = "r:" + NewId(32);
			Db["sessions"][token] = new JObject { ["user"] = user["objectId"], ["expiresAt"] = Date(Now.AddYears(1)) };
			Save();
			return token;
		}

		static JObject WithSession(JObject user, string sessionToken)
		{
			JObject json = ToClient(user);
			json["sessionToken"] = sessionToken;
			return json;
		}

		internal static JObject LogIn(string username, string password)
		{
			JObject user = Rows(UserClass).FirstOrDefault(u => (string)u["username"] == username);
			if (user == null || (string)user["password"] != Hash(password))
				throw new ParseException(ParseException.ErrorCode.ObjectNotFound, "Invalid username/password.");
			return WithSession(user, NewSession(user));
		}

		internal static JObject Become(string sessionToken)
		{
			return WithSession(UserOf(sessionToken), sessionToken);
		}

		internal static void LogOut(string sessionToken)
		{
			((JObject)Db["sessions"]).Remove(sessionToken ?? string.Empty);
			Save();
		}

		internal static JToken Call(string name, JObject parameters, string sessionToken)
		{
			if (functions == null)
				functions = typeof(LocalServer).Assembly.GetTypes()
					.SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					.SelectMany(m => m.GetCustomAttributes<CloudFunctionAttribute>().Select(a => (a.Name, m)))
					.ToDictionary(f => f.Name, f => (Func<CloudRequest, object>)f.m.CreateDelegate(typeof(Func<CloudRequest, object>)));
			Func<CloudRequest, object> function;
			if (!functions.TryGetValue(name, out function))
				throw new ParseException(ParseException.ErrorCode.ScriptFailed, "Invalid function: " + name);
			JToken result = ParseCodec.Encode(function(new CloudRequest { Name = name, Params = parameters, SessionToken = sessionToken }));
			Save();
			return result;
		}
	}
}
