/*
 * Base of the scene singletons. Instance finds the component in the scene or creates a GameObject
 * named after the type carrying it; init runs once per instance, from whichever of Instance and
 * Awake comes first. DestroyInstance removes the object and clears the static, so the next use of
 * Instance builds a fresh one (done when the scene is reloaded).
 */
using UnityEngine;

public abstract class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T>
{
	private static T instance;
	private bool isInitialized;

	public static bool isInstanceReady
	{
		get { return instance != null; }
	}

	public static T Instance
	{
		get
		{
			if (instance == null)
			{
				instance = FindObjectOfType<T>();
				if (instance == null)
				{
					instance = new GameObject(typeof(T).Name).AddComponent<T>();
				}
				instance.RunInit();
			}
			return instance;
		}
	}

	protected virtual void Awake()
	{
		if (instance == null)
		{
			instance = (T)this;
		}
		if (instance == this)
		{
			RunInit();
		}
	}

	protected virtual void init()
	{
	}

	private void RunInit()
	{
		if (!isInitialized)
		{
			isInitialized = true;
			init();
		}
	}

	public void DestroyInstance()
	{
		if (instance == this)
		{
			instance = null;
		}
		Destroy(gameObject);
	}
}
