using UnityEngine;
using System.Collections.Generic;

using CodeStage.AntiCheat.ObscuredTypes;

//this class should check all data int values (or other sensitive objects) for cheating attempts
//these values can come from serialized save files, variables in memory, player preferences with no field name modification, etc.
//other tasks like caching and xml data crc checking goes here
//its a singleton so you can set it up to work on your project
//setting singleton to not be destroyed should work too if checking tasks are time consuming
public class AntiCheatHelper : MonoSingleton<AntiCheatHelper>
{
	/// <summary>
	/// Cause strings stored through AddCheatAttempt and later uploaded, so changing one changes
	/// what already-recorded entries look like.
	/// </summary>
	private const string KEY_HASH_DIFF = "KeyHashDiff";
	private const string PEARLS_LIMIT = "PearlsLimit";
	private const string PLUGIN_DETECTION = "PluginDetection";
	private const string SAVE_FILE_EDIT = "SaveFileEdit";

    /// <summary>
    /// Subscribes to alteration events from ObscuredPrefs so edited prefs are recorded as
    /// SAVE_FILE_EDIT.
    /// </summary>
    protected override void init ()
    {
        base.init ();
        ObscuredPrefs.onAlterationDetected += OnSaveFileEditDetected;
    }

    public void Load()
	{
		// Invoked by method name, so renaming CheckCheatAttempts stops uploads without a compile
		// error. The first run is after 0.01 seconds and then every 60 seconds.
		InvokeRepeating("CheckCheatAttempts", 0.01f, 60.0f);
		// Runs synchronously, so detections from this call are in place before the first upload
		// runs.
		CheckAll();
	}

    private void OnSaveFileEditDetected()
	{
		PlayerSystem.Instance.AddCheatAttempt( SAVE_FILE_EDIT );
	}

	/// <summary>
	/// Every call records the same PLUGIN_DETECTION entry, whatever the cause.
	/// </summary>
	public void OnCheatDetected( string cause )
	{
		PlayerSystem.Instance.AddCheatAttempt( PLUGIN_DETECTION );
	}

	// --- checks ---------------------------------------------------------------------------

	public void CheckAll()
	{
		CheckKeyHash();
		CheckResources();
	}

	//make sure apk key hash is the same as you release version - good to check what may be close to cracking system.
	public void CheckKeyHash()
	{
		// Surrounding whitespace is trimmed before comparing. Any mismatch is recorded as
		// KEY_HASH_DIFF.
		if( PluginAgent.Instance.getAPKKeyHash().Trim() != "w4SJ48nIkPT0AnmwyCFYE43cAcI=" )
		{
			PlayerSystem.Instance.AddCheatAttempt( KEY_HASH_DIFF );
		}
	}

	//you should do some validation for special values.
	//for instance: game should never have more than 880000 of gems, so if it does - its cheating attempt.
	//Gems should never be negative.
	public void CheckResources()
	{
		// Flags 880000 or more, or anything below -10. Values from -10 to -1 pass.
		if( (int)PlayerSystem.Instance.Gems >= 880000 || (int)PlayerSystem.Instance.Gems < -10 )
		{
			PlayerSystem.Instance.AddCheatAttempt( PEARLS_LIMIT );
		}
	}

	private void CheckCheatAttempts()
	{
		List<string> cheatAttempts = PlayerSystem.Instance.GetCheatAttempts();
		// Nothing is uploaded when the list is empty.
		if (cheatAttempts.Count > 0)
			MonoSingleton<CloudSaveManager>.Instance.UploadCheatAttempts(cheatAttempts, CheckCheatAttemptsCallback);
	}

	private void CheckCheatAttemptsCallback(List<string> cheatAttempts)
	{
		// Removes only the entries that were uploaded, so detections added during the upload stay
		// for the next run. The game is then saved so the removal persists.
		PlayerSystem.Instance.RemoveCheatAttempts(cheatAttempts);
		MonoSingleton<GameManager>.Instance.SaveGame(true);
	}
}
