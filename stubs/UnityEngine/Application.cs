// Stand-in for Unity's Application: save folder, platform facts, URL opening (the app pauses meanwhile) and quitting.
using System;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform { OSXEditor = 0, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }
	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
	public enum SystemLanguage { Chinese = 6, English = 10, French = 14, German = 15, Italian = 21, Japanese = 22, Korean = 23, Portuguese = 28, Russian = 30, Spanish = 34, Thai = 36, Vietnamese = 39, ChineseSimplified = 40, ChineseTraditional = 41 }

	public static class Application
	{
		internal static bool quitting;

		public static string persistentDataPath
		{
			get
			{
				var dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
				dir = Path.GetFullPath(string.IsNullOrEmpty(dir) ? "save" : dir);
				Directory.CreateDirectory(dir);
				return dir;
			}
		}
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }
		public static string version { get { return "1.0"; } }
		public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
		public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
		public static int targetFrameRate { get; set; } = -1;

		internal static bool onPage;

		// The phone leaves the app for the page; the player comes back on the next frame.
		public static void OpenURL(string url) { Console.WriteLine("open URL: " + url); onPage = true; }

		// The app was paused while the page was open, and resumes now, as on a phone.
		internal static void ReturnFromPage()
		{
			if (!onPage) return;
			onPage = false;
			foreach (var paused in new[] { true, false })
				foreach (var b in Engine.behaviours.ToArray()) if (!b.destroyed) Engine.Call(b, "OnApplicationPause", paused);
		}
		public static void Quit() { quitting = true; }
	}
}
