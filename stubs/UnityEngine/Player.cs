// Stand-in for the Unity player: the program's entry point, its frame loop and the start's commands.
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class Player
	{
		public static int Main(string[] args)
		{
			SceneManager.LoadScene("Loading");
			RunFrames(1);
			string line;
			while (!Application.quitting && (line = Console.ReadLine()) != null) Command(line);
			foreach (var b in Engine.behaviours.ToArray()) if (!b.destroyed) Engine.Call(b, "OnApplicationPause", true);
			foreach (var b in Engine.behaviours.ToArray()) if (!b.destroyed) Engine.Call(b, "OnApplicationQuit");
			PlayerPrefs.Save();
			return 0;
		}

		public static void Reset()
		{
			Engine.Clear();
			SceneManager.Clear();
			Resources.Clear();
			PlayerPrefs.Forget();
			Time.Reset();
			Input.Reset();
			DG.Tweening.DOTween.KillAll();
			Application.quitting = false;
		}

		public static void RunFrames(int n) { for (int i = 0; i < n && !Application.quitting; i++) Engine.Frame(); }
		public static void RunSeconds(float seconds) { RunFrames((int)Math.Ceiling(seconds / Time.Step - 0.001f)); }

		public static void Command(string line)
		{
			var p = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
			if (p.Length == 0) return;
			try
			{
				switch (p[0])
				{
					case "wait": RunSeconds(float.Parse(p[1], CultureInfo.InvariantCulture)); return;
					case "tap":
						Input.Press(float.Parse(p[1], CultureInfo.InvariantCulture), float.Parse(p[2], CultureInfo.InvariantCulture));
						RunFrames(1);
						Input.Release();
						break;
					case "click":
						var name = line.Trim().Substring(5).Trim();
						var item = Engine.objects.Where(g => g.activeInHierarchy && (g.name == name || Transform.Path(g.transform).EndsWith("/" + name)))
							.SelectMany(g => g.components).FirstOrDefault(c => Named(c.GetType(), "tk2dUIItem"));
						if (item == null) { Console.WriteLine("no active item " + name); return; }
						Engine.Call(item, "SimulateClick");
						RunFrames(4);
						break;
					case "key": Input.Key((KeyCode)Enum.Parse(typeof(KeyCode), p[1], true)); break;
					case "show": Console.Write(Show()); break;
					case "quit": Application.Quit(); return;
					default: Console.WriteLine("unknown command: " + line); return;
				}
			}
			catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException)
			{
				Console.WriteLine("bad command: " + line);
				return;
			}
			RunFrames(1);
		}

		static bool Named(Type t, string name)
		{
			for (; t != null; t = t.BaseType) if (t.Name == name) return true;
			return false;
		}

		// What the renderer would show: each active text with its object path, and the open pop-ups.
		public static string Show()
		{
			var text = new StringBuilder();
			foreach (var go in Engine.objects.Where(g => g.activeInHierarchy))
				foreach (var c in go.components)
					if (Named(c.GetType(), "tk2dTextMesh") || c.GetType().FullName == "UnityEngine.UI.Text")
						text.AppendLine(Transform.Path(go.transform) + ": " + c.GetType().GetProperty("text")?.GetValue(c));
			foreach (var go in Engine.objects.Where(g => g.activeInHierarchy))
				foreach (var c in go.components)
					if (c is MonoBehaviour b && b.enabled && Named(c.GetType().BaseType, "PopUp"))
						text.AppendLine("pop-up " + c.GetType().Name + ": " + Transform.Path(go.transform));
			return text.ToString();
		}
	}
}
