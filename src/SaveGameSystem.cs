using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using System;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// Lazily created singleton that collects each registered handler's string into one JSON dictionary
/// stored under a single ObscuredPrefs key. Saving is off until IsSaveEnabled is set.
/// </summary>
public class SaveGameSystem
{
    const string SAVEKEY_GAME_DATA = "GAMEDATA";
    public const string SAVEKEY_VERSION = "VERSION";

    private Dictionary<string, string> loadedGameDataDictionary;
    private int loadedGameDataVersion;
    private int currentGameDataVersion = -1;

    private static SaveGameSystem instance;
    private Dictionary<string, ISaveGameDataHandler> handlers = new Dictionary<string, ISaveGameDataHandler>();

    public event Action OnGameSaved, OnGameLoaded, OnBeforeGameSaved;

    public static SaveGameSystem Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new SaveGameSystem();
            }
            return instance;
        }
    }

    public static void DestroyInstance()
    {
        instance = null;
    }

    public SaveGameSystem()
    {
        IsSaveEnabled = false;
    }

    public bool IsSaveEnabled { get; set; }

    public bool IsGameDataLoaded { get { return loadedGameDataDictionary != null; } }
    /// <summary>
    /// Parsed on first read and cached. A stored 0 counts as unread, so it is parsed again on every
    /// read.
    /// </summary>
    public int LoadedGameDataVersion
    {
        get
        {
            if (loadedGameDataVersion == 0)
            {
                loadedGameDataVersion = JsonConvert.DeserializeObject<int>(loadedGameDataDictionary[SAVEKEY_VERSION]);
            }
            return loadedGameDataVersion;
        }
    }

    /// <summary>
    /// Write-once: only the first assignment made while the value is still negative is kept.
    /// </summary>
    public int CurrentGameDataVersion
    {
        get { return currentGameDataVersion; }
        set
        {
            if (currentGameDataVersion < 0)
            {
                currentGameDataVersion = value;
            } else
            {
                Debug.LogWarning("Game Data Version cannot be changed twice!");
            }
        }
    }

    public float LastSaveLoadTime { get; private set; }
    public string LastSaveGameData { get; private set; }

    /// <summary>
    /// A duplicate key replaces the earlier handler. When data is already loaded, the new handler
    /// gets its entry at once, so late registrations still load.
    /// </summary>
    public void RegisterSaveGameData(string key, ISaveGameDataHandler handler)
    {
        if (!handlers.ContainsKey(key))
        {
            handlers.Add(key, handler);
        } else
        {
            Debug.LogWarning("SaveGameSystem : Key [" + key + "] already exists! Overwriting with new handler!");
            handlers[key] = handler;
        }

        if (IsGameDataLoaded)
        {
            LoadGameDataToHandler(key, handler);
        }
    }

    public string SaveGame()
    {
        if (!IsSaveEnabled)
        {
            return null;
        }

        // Raised before collecting, so listeners can update handler data that goes into this save.
        if (OnBeforeGameSaved != null)
        {
            OnBeforeGameSaved();
        }

        Dictionary<string, string> gameDataDictionary = new Dictionary<string, string>();
        foreach (KeyValuePair<string, ISaveGameDataHandler> pair in handlers)
        {
            gameDataDictionary.Add(pair.Key, pair.Value.GetSaveGameData());
        }
        // A handler registered under "VERSION" would make this Add throw.
        gameDataDictionary.Add(SAVEKEY_VERSION, JsonConvert.SerializeObject(currentGameDataVersion));

        string gameDataString = JsonConvert.SerializeObject(gameDataDictionary);
        ObscuredPrefs.SetString(SAVEKEY_GAME_DATA, gameDataString);
        LastSaveLoadTime = Time.time;
        LastSaveGameData = gameDataString;

        if (OnGameSaved != null)
        {
            OnGameSaved();
        }

        return gameDataString;
    }


    /// <summary>
    /// Load gameData from savedGameData into the registered handlers.
    /// </summary>
    /// <returns>False if the saved data is of a newer version than the current one.</returns>
    public bool LoadGame()
    {
        string gameData = GetSaveData();

        // An empty save counts as success: nothing is loaded, and IsGameDataLoaded stays false.
        if (gameData == string.Empty)
        {
            return true;
        }

        loadedGameDataDictionary = JsonConvert.DeserializeObject<Dictionary<string, string>>(gameData);
        loadedGameDataVersion = 0;

        // Newer saves return before any handler or OnGameLoaded runs.
        if (LoadedGameDataVersion > currentGameDataVersion)
        {   
            loadedGameDataDictionary = null;
            return false;
        }

        if (loadedGameDataDictionary != null)
        {
            foreach (KeyValuePair<string, ISaveGameDataHandler> pair in handlers)
            {
                LoadGameDataToHandler(pair.Key, pair.Value);
            }
        }

        LastSaveLoadTime = Time.time;
        LastSaveGameData = gameData;

        if (OnGameLoaded != null)
        {
            OnGameLoaded();
        }

        return true;
    }

    private void LoadGameDataToHandler(string key, ISaveGameDataHandler handler)
    {
        // Missing or empty entries are skipped. A throwing handler is logged, so the remaining
        // handlers still load.
        try
        {
            if (loadedGameDataDictionary.ContainsKey(key) && !string.IsNullOrEmpty(loadedGameDataDictionary[key]))
            {
                handler.LoadSaveGameData(LoadedGameDataVersion, loadedGameDataDictionary[key]);
            }
        } catch (Exception e)
        {
            Debug.LogWarningFormat("SaveGameSystem.LoadGameDataToHandler : Error when loading game data to key {0}.\n{1}\n{2}", key, e.Message, e.StackTrace);
        }
    }

    public void SetSaveData(string newSaveData)
    {
        ObscuredPrefs.SetString(SAVEKEY_GAME_DATA, newSaveData);
    }

    public string GetSaveData()
    {
        return ObscuredPrefs.GetString(SAVEKEY_GAME_DATA);
    }

    public void ClearSaveData()
    {
        ObscuredPrefs.DeleteKey(SAVEKEY_GAME_DATA);
    }
}
