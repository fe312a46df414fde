// Stand-in for Unity's SceneManager: a scene is the list of root components that Scenes.cs names.
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	public static class SceneManager
	{
		static readonly List<(string, LoadSceneMode, AsyncOperation)> pending = new List<(string, LoadSceneMode, AsyncOperation)>();

		public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) { LoadSceneAsync(sceneName, mode); }
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
		{
			var op = new AsyncOperation();
			pending.Add((sceneName, mode, op));
			return op;
		}

		// Loads the scenes asked for during the frame, at its end, as Unity does.
		internal static void LoadPending()
		{
			while (pending.Count > 0)
			{
				var (name, mode, op) = pending[0];
				pending.RemoveAt(0);
				Load(name, mode);
				// The whole scene loads in this one step, unlike Unity's load, which is spread
				// over frames.
				op.isDone = true;
			}
		}

		internal static void Load(string name, LoadSceneMode mode)
		{
			if (!Scenes.Roots.TryGetValue(name, out var roots))
			{
				Debug.LogError("Scene '" + name + "' couldn't be loaded: it is not in Scenes.Roots.");
				return;
			}
			if (mode == LoadSceneMode.Single)
				foreach (var go in Engine.objects.ToArray())
					if (go.transform.parent == null && !go.keep) Engine.DestroyNow(go);
			Engine.suspend++;
			try
			{
				var made = new List<Component>();
				foreach (var root in roots)
				{
					var t = Resources.FindType(root);
					if (t != null) made.Add(new GameObject(root).AddRaw(t, true));
				}
				foreach (var c in made) SceneFiller.Fill(c);
			}
			finally { Engine.Resume(); }
		}

		internal static void Clear() { pending.Clear(); }
	}
}
