// Stand-in for the Unity player: the program's entry point, its frame loop and the start's commands.
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Reflection;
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
			Application.quitting = Application.onPage = false;
			Facebook.Unity.AccessToken.CurrentAccessToken = null;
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
					case "wait": RunSeconds(Number(p[1])); return;
					case "tap":
						Input.Press(Number(p[1]), Number(p[2]));
						RunFrames(1);
						Input.Release();
						break;
					case "click":
						var words = p.Skip(1).ToList();
						int nth = 1;
						if (words.Count > 1 && int.TryParse(words[words.Count - 1], out nth)) words.RemoveAt(words.Count - 1); else nth = 1;
						var name = string.Join(" ", words);
						var item = Engine.objects.Where(g => g.activeInHierarchy && (g.name == name || Transform.Path(g.transform).EndsWith("/" + name)))
							.SelectMany(g => g.components).Where(c => Named(c.GetType(), "tk2dUIItem")).Skip(nth - 1).FirstOrDefault();
						if (item == null) { Console.WriteLine("no active item " + name + (nth > 1 ? " " + nth : "")); return; }
						Engine.Call(item, "SimulateClick");
						RunFrames(4);
						break;
					case "drag":
						float x1 = Number(p[1]), y1 = Number(p[2]), x2 = Number(p[3]), y2 = Number(p[4]);
						Input.Press(x1, y1);
						RunFrames(1);
						for (int i = 1; i <= 10; i++)
						{
							Input.Move(x1 + (x2 - x1) * i / 10, y1 + (y2 - y1) * i / 10);
							RunFrames(1);
						}
						Input.Release();
						break;
					case "type":
						var field = Engine.objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<UI.InputField>().FirstOrDefault(f => f.isFocused);
						if (field == null) { Console.WriteLine("no focused input field"); return; }
						field.text = line.Trim().Substring(4).Trim();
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

		static float Number(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

		static bool Named(Type t, string name)
		{
			for (; t != null; t = t.BaseType) if (t.Name == name) return true;
			return false;
		}

		// What the renderer would show: each active text with its object path, the drops on screen
		// with the screen point that taps them, and the open pop-ups.
		public static string Show()
		{
			var text = new StringBuilder();
			foreach (var go in Engine.objects.Where(g => g.activeInHierarchy))
				foreach (var c in go.components)
					if (c is tk2dTextMesh mesh) text.AppendLine(Transform.Path(go.transform) + ": " + mesh.text);
					else if (c is UI.Text ui) text.AppendLine(Transform.Path(go.transform) + ": " + ui.text);
			foreach (var go in Engine.objects.Where(g => g.activeInHierarchy))
				foreach (var c in go.components)
					if ((Named(c.GetType(), "Drop") || Named(c.GetType(), "LightningBug")) && Camera.main != null)
					{
						var at = Camera.main.WorldToScreenPoint(go.transform.position);
						text.AppendLine("drop " + c.GetType().Name + ": " + go.name + " at " + Math.Round(at.x) + " " + Math.Round(at.y));
					}
			// The kind the pop-up manager holds each pop-up under.
			var manager = Resources.FindType("PopUpManager") is Type m ? Object.FindObjectOfType(m) : null;
			var kinds = manager?.GetType().GetField("popUpList", BindingFlags.Instance | BindingFlags.NonPublic)?.GetValue(manager) as IDictionary;
			foreach (var go in Engine.objects.Where(g => g.activeInHierarchy))
				foreach (var c in go.components)
					if (c is MonoBehaviour b && b.enabled && Named(c.GetType(), "PopUp"))
					{
						var kind = kinds?.Keys.Cast<object>().FirstOrDefault(k => kinds[k] == c);
						text.AppendLine("pop-up " + (kind != null ? kind + " (" + c.GetType().Name + ")" : c.GetType().Name) + ": " + Transform.Path(go.transform));
					}
			return text.ToString();
		}
	}
}
