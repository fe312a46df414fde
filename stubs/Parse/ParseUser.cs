// Stand-in for the Parse .NET SDK: users and the signed-in user, kept across restarts in the save
// folder as the SDK keeps it on the device.
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Parse
{
	public class ParseUser : ParseObject
	{
		static ParseUser current;
		static string currentPath;

		public ParseUser() : base("_User")
		{
		}

		public string Username
		{
			get { string name; return TryGetValue("username", out name) ? name : null; }
		}

		public string SessionToken
		{
			get { string token; return TryGetValue("sessionToken", out token) ? token : null; }
		}

		public static ParseQuery<ParseUser> Query
		{
			get { return new ParseQuery<ParseUser>("_User"); }
		}

		static string CurrentUserFile
		{
			get { return Path.Combine(Application.persistentDataPath, "parse-user.json"); }
		}

		public static ParseUser CurrentUser
		{
			get
			{
				if (currentPath != CurrentUserFile)
				{
					currentPath = CurrentUserFile;
					current = File.Exists(currentPath) ? (ParseUser)FromJson("_User", JObject.Parse(File.ReadAllText(currentPath))) : null;
				}
				return current;
			}
		}

		public static Task<ParseUser> LogInAsync(string username, string password)
		{
			return LocalServer.Run(() => SetCurrent(LocalServer.LogIn(username, password)));
		}

		public static Task<ParseUser> BecomeAsync(string sessionToken)
		{
			return LocalServer.Run(() => SetCurrent(LocalServer.Become(sessionToken)));
		}

		public static Task LogOutAsync()
		{
			return LocalServer.Run(() =>
			{
				if (CurrentUser != null)
					LocalServer.LogOut(CurrentUser.SessionToken);
				return SetCurrent(null);
			});
		}

		static ParseUser SetCurrent(JObject json)
		{
			string path = CurrentUserFile;
			current = json == null ? null : (ParseUser)FromJson("_User", json);
			currentPath = path;
			if (current != null)
				File.WriteAllText(path, current.ToJson().ToString());
			else if (File.Exists(path))
				File.Delete(path);
			return current;
		}
	}
}
