using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Parse;
using UnityEngine;

public class GameSettings : MonoSingleton<GameSettings> {
	#region Properties
	public bool IsLoaded { get; private set; }
	/// <summary>
	/// Reads 0 until settings have loaded, and also when the loaded row has no such key, since Get
	/// then returns default.
	/// </summary>
	public int MinimumVersion {
		get {
			if(IsLoaded) {
				return Get<int>("minimumVersion");
			}
			return 0;
		}
	}
	public int CurrentVersion {
		get {
			if(IsLoaded) {
				return Get<int>("currentVersion");
			}
			return 0;
		}
	}
	public string Platform {
		get {
			string platformString = string.Empty;
			platformString = "android";
			return platformString;
		}
	}
	#endregion

	private ParseObject loadedSettingsObject;

	#region Functions
	#region MonoSingleton
	protected override void init() {
		base.init();
		IsLoaded = false;
	}
	#endregion

	public void Load() {
		if(!NetworkUtils.IsConnectionReachable()) {
			return;
		}

		StartCoroutine(LoadSettingsCoroutine());
	}

	public void LoadSettingsAsync(System.Action callback = null) {
		if(!NetworkUtils.IsConnectionReachable()) {
			callback?.Invoke();
			return;
		}

		StartCoroutine(LoadSettingsCoroutine(callback));
	}

	/// <summary>
	/// Returns at once, still calling the callback, when offline or already loaded, so a settings
	/// row is fetched at most once.
	/// </summary>
	public IEnumerator LoadSettingsCoroutine(System.Action callback = null) {
		if(!NetworkUtils.IsConnectionReachable() || IsLoaded) {
			callback?.Invoke();
			yield break;
		}

		ParseQuery<ParseObject> query = new ParseQuery<ParseObject>("Settings");
		var task = query.WhereEqualTo("platform", Platform).FirstOrDefaultAsync();

		// Polls the Parse task each frame. If the timeout passes first, the result is ignored even
		// if it arrives later.
		Timeout timeout = TimeoutHelper.CreateTimeout(10);
		while(!task.IsCompleted && !timeout.HasReached) {
			yield return null;
		}

		// Only a matching row sets IsLoaded. On fault, cancel, timeout or no row for this platform
		// it stays false, so a later call tries again. The callback runs in every case.
		if(!task.IsFaulted && !task.IsCanceled && !timeout.HasReached && task.Result != null) {
			loadedSettingsObject = task.Result;
			IsLoaded = true;
		}

		callback?.Invoke();
	}

	/// <summary>
	/// Gives default(T) when nothing has loaded or the key can't be read as T.
	/// </summary>
	public T Get<T>(string key) {
		if(!IsLoaded || loadedSettingsObject == null) {
			return default(T);
		}
		T value = default(T);
		loadedSettingsObject.TryGetValue(key, out value);
		return value;
	}
	#endregion
}
