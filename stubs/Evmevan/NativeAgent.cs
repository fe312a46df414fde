// Stand-in for the maker's native plug-in agents: the shared base. Each agent lives on its own object that survives
// scene loads, and answers its callbacks on the next frame, as answers from the native side do.
using System;
using System.Collections;
using UnityEngine;

public abstract class NativeAgent<T> : MonoBehaviour where T : NativeAgent<T>
{
	static T instance;

	public static T Instance
	{
		get
		{
			if (instance == null)
			{
				var go = new GameObject(typeof(T).Name);
				DontDestroyOnLoad(go);
				instance = go.AddComponent<T>();
			}
			return instance;
		}
	}

	public void Later(Action action)
	{
		if (action != null) StartCoroutine(NextFrame(action));
	}

	static IEnumerator NextFrame(Action action)
	{
		yield return null;
		action();
	}

	/// <summary>Shows an ad or page that the player closes at once: false when it is not ready.</summary>
	protected bool Show(bool ready, Action onClosed)
	{
		if (ready) Later(onClosed);
		return ready;
	}
}

/// <summary>Runs the next-frame answers of the plug-ins that have no agent of their own.</summary>
public class NativeCallbacks : NativeAgent<NativeCallbacks> { }
