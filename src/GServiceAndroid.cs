using System;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine;

/// <summary>
/// Gameservice Event Handle
/// </summary>
public class GServiceAndroid : GServiceBase
{
    /// <summary>
    /// PlayerPrefs keys, so the sign-in state and attempt count survive app restarts.
    /// </summary>
    private const string SIGN_IN_ATTEMPT = "GplaySignInAttemptCount";
    private const string SIGN_IN_STATE = "GplayNowSignIn";

    protected Action<GSCode> m_onCloudSavedReturn = null;
    protected Action<GSCode, string> m_onCloudDataReturn = null;

    /// <summary>
    /// initial setting client
    /// </summary>
    public override void setupClient()
    {
        // The configuration must be initialized before Activate. Saved games and id token/auth
        // code are enabled only when the settings ask for them.
        PlayGamesClientConfiguration.Builder tempBuilder = new PlayGamesClientConfiguration.Builder();
        if (GServiceSetting.isCloudSave)
            tempBuilder.EnableSavedGames();
        if (GServiceSetting.isEnableAuthDataRetrieve) {
            tempBuilder.RequestIdToken();
            tempBuilder.RequestServerAuthCode(false);
        }
        PlayGamesPlatform.InitializeInstance(tempBuilder.Build());
        PlayGamesPlatform.DebugLogEnabled = GServiceSetting.isLogging;
        PlayGamesPlatform.Activate();

        if (GServiceSetting.isAutoLogin)
            connect(null, false);
    }

    /// <summary>
    /// open show leader uni on default UI
    /// </summary>
    /// <param name="_id"></param>
    public override void showLeaderBoardUI(string _id)
    {
        if (isLogined)
        {
            PlayGamesPlatform.Instance.ShowLeaderboardUI(_id);
        }
        else
        {
            //default Login
            connect(null, true);
            //set callback
            m_loginAction = 2;
            m_leaderboardId = _id;

            return;
        }
    }

    protected override void onLoginResult(bool _success)
    {
        base.onLoginResult(_success);

        // Stores the last sign-in result so the next attempt check can skip the limit after a
        // successful sign-in.
        PlayerPrefs.SetInt(SIGN_IN_STATE, _success ? 1 : 0);
    }

    /// <summary>
    /// check if login reach max try
    /// </summary>
    /// <returns></returns>
    protected override bool checkMaxAttemptLimit(bool _force)
    {
        int _isSignin = PlayerPrefs.GetInt(SIGN_IN_STATE, 0);
        int _tryCount = PlayerPrefs.GetInt(SIGN_IN_ATTEMPT, 0);

        if (GServiceSetting.isLogging)
            Debug.Log(" _tryCount: " + _tryCount);

        if (_force || _isSignin == 1)
            _tryCount = 0;
        else
        {
            if (_tryCount >= GServiceSetting.loginAttempt)
                return false;
            else
                _tryCount++;
        }

        PlayerPrefs.SetInt(SIGN_IN_ATTEMPT, _tryCount);

        return true;
    }

    /// <summary>
    /// reset achievement
    /// </summary>
    /// <param name="_callback"></param>
    public override void resetAchievement(Action<GSCode> _callback)
    {
        if (_callback != null)
            _callback(GSCode.NOT_SUPPORTED);
    }

    /// <summary>
    /// login out
    /// </summary>
    /// <param name="_callback"></param>
    public override void logout(Action<GSCode> _callback)
    {
        PlayGamesPlatform.Instance.SignOut();

        // Pending cloud callbacks are cleared so a stale one cannot block the next load or save,
        // since both return early while one is set.
        resetLogin();
        m_onCloudDataReturn = null;
        m_onCloudSavedReturn = null;

        if (_callback != null)
            _callback(GSCode.SUCCESS);
    }
    
    public override void getAuthData(Action<GSCode, string> _callback)
    {
        if (_callback == null) return;
        if (!isLogined) {
            _callback(GSCode.NOT_LOGINED, "Not Logged In");
            return;
        }

        // The "access_token" field carries the server auth code.
        _callback(GSCode.SUCCESS, "{\"id\": \"" + PlayGamesPlatform.Instance.GetUserId() + "\"," +
        "\"access_token\": \"" + PlayGamesPlatform.Instance.GetServerAuthCode() + "\"}");
    }

    /// <summary>
    /// laod cloud data
    /// </summary>
    /// <param name="_key"></param>
    /// <param name="_callback"></param>
    public override void loadCloudData(string _key, Action<GSCode, string> _callback)
    {
        // Only one load can be in flight; a call made while one is pending is dropped without
        // invoking its callback.
        if (m_onCloudDataReturn != null)
            return;

        if (isLogined)
        {
            m_onCloudDataReturn = _callback;
            OpenSavedGame(_key);
        }
        else if (_callback != null)
        {            
            _callback(GSCode.NOT_LOGINED, string.Empty);
        }
    }

    /// <summary>
    /// open Saved Game
    /// </summary>
    /// <param name="filename"></param>
    public void OpenSavedGame(string filename)
    {
        ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;
        // prefetchDataOnConflict is true, so resolveConflictCallback receives both byte arrays,
        // whose lengths it compares.
        savedGameClient.OpenWithManualConflictResolution(filename, DataSource.ReadCacheOrNetwork,
            true, resolveConflictCallback, OnSavedGameOpened);
    }

    /// <summary>
    /// read data done delegate
    /// </summary>
    /// <param name="status"></param>
    /// <param name="game"></param>
    private void OnSavedGameOpened(SavedGameRequestStatus status, ISavedGameMetadata game)
    {
        if (status == SavedGameRequestStatus.Success)
        {
            ISavedGameClient client = PlayGamesPlatform.Instance.SavedGame;
            client.ReadBinaryData(game, (SavedGameRequestStatus readStatus, byte[] data) =>
            {
                if (readStatus == SavedGameRequestStatus.Success)
                {
                    string dataString = string.Empty;
                    if (GServiceSetting.isCloudSaveEncrypted)
                    {
                        // A decrypt failure is reported as ENCRYPTION_ERROR with empty text.
                        if (!m_isec.TryDecrypt(data, out dataString) && m_onCloudDataReturn != null)
                        {
                            m_onCloudDataReturn(GSCode.ENCRYPTION_ERROR, dataString);
                            m_onCloudDataReturn = null;
                            return;
                        }
                    }
                    else
                        dataString = EvmevanUtils.GetString(data);

                    if (GServiceSetting.isLogging)
                        Debug.Log("onReadDataDone: " + dataString);

                    returnReadData(readStatus, dataString);
                }
                else
                {
                    if (GServiceSetting.isLogging)
                        Debug.Log("error happens : " + status.ToString());

                    returnReadData(readStatus, null);
                }
            });
        }
        else
        {
            returnReadData(status, null);
        }
    }

    /// <summary>
    /// return read data to Callback
    /// </summary>
    /// <param name="readStatus"></param>
    /// <param name="data"></param>
    private void returnReadData(SavedGameRequestStatus readStatus, string data)
    {
        if (GServiceSetting.isLogging)
            Debug.Log("returnReadData : " + readStatus.ToString());

        // Any status not listed below maps to FAIL.
        GSCode retcode = GSCode.FAIL;
        switch (readStatus)
        {
            case SavedGameRequestStatus.Success:
                retcode = GSCode.SUCCESS;
                break;
            case SavedGameRequestStatus.AuthenticationError:
                retcode = GSCode.NOT_LOGINED;
                break;
            case SavedGameRequestStatus.BadInputError:
                retcode = GSCode.BAD_INPUT;
                break;
            case SavedGameRequestStatus.TimeoutError:
                retcode = GSCode.TIME_OUT;
                break;
            case SavedGameRequestStatus.InternalError:
                retcode = GSCode.FAIL;
                break;
        }

        if (m_onCloudDataReturn != null)
        {
            m_onCloudDataReturn(retcode, data);
            m_onCloudDataReturn = null;
        }
    }

    /// <summary>
    /// save cloud data
    /// </summary>
    /// <param name="_slotKey"></param>
    /// <param name="_data"></param>
    /// <param name="_callback"></param>
    public override void saveCloudData(string _slotKey, string _data, Action<GSCode> _callback)
    {
        if (string.IsNullOrEmpty(_data))
        {
            if (_callback != null)
                _callback(GSCode.BAD_INPUT);
            return;
        }
        if (!isLogined)
        {
            //login
            if (_callback != null)
                _callback(GSCode.NOT_LOGINED);
            return;
        }
        // Only one save can be in flight; a second save while one is pending is dropped silently.
        if (m_onCloudSavedReturn != null)
            return;

        byte[] saveData = null;
        // The payload is built before opening, so the bytes are ready in the open callback.
        if (GServiceSetting.isCloudSaveEncrypted)
            saveData = m_isec.Encrypt(_data);
        else
            saveData = EvmevanUtils.GetBytes(_data);

        m_onCloudSavedReturn = _callback;
        ISavedGameClient _savedGameClient = PlayGamesPlatform.Instance.SavedGame;
        _savedGameClient.OpenWithManualConflictResolution(_slotKey, DataSource.ReadCacheOrNetwork,
            true, resolveConflictCallback, (SavedGameRequestStatus status, ISavedGameMetadata game) =>
            {
                if (status == SavedGameRequestStatus.Success)
                {
                    TimeSpan totalPlaytime = game.TotalTimePlayed;
                    totalPlaytime = totalPlaytime.Add(TimeSpan.FromSeconds(Time.time));
                    
                    SaveGame(game, saveData, totalPlaytime);
                    saveData = null;
                }
                else
                {
                    if (GServiceSetting.isLogging)
                        Debug.Log("error happens : " + status.ToString());

                    returnSaveData(status);
                }
            });
    }

    /// <summary>
    /// handle save game callback
    /// </summary>
    /// <param name="resolver"></param>
    /// <param name="original"></param>
    /// <param name="originalData"></param>
    /// <param name="unmerged"></param>
    /// <param name="unmergedData"></param>
    private void resolveConflictCallback(IConflictResolver resolver, ISavedGameMetadata original, byte[] originalData, ISavedGameMetadata unmerged, byte[] unmergedData)
    {
        // An empty side always loses. Equal timestamps keep the original and delete the other
        // copy; otherwise the newer modification wins. For example, with ticks 500 vs 700 the
        // unmerged copy wins.
        if (originalData.Length == 0)
            resolver.ChooseMetadata(unmerged);
        else if (unmergedData.Length == 0)
            resolver.ChooseMetadata(original);
        else if (original.LastModifiedTimestamp.Ticks == unmerged.LastModifiedTimestamp.Ticks)
        {
            PlayGamesPlatform.Instance.SavedGame.Delete(unmerged);
            resolver.ChooseMetadata(original);
        }
        else if (original.LastModifiedTimestamp.Ticks > unmerged.LastModifiedTimestamp.Ticks)
            resolver.ChooseMetadata(original);
        else
            resolver.ChooseMetadata(unmerged);
    }

    /// <summary>
    /// save Game Data
    /// </summary>
    /// <param name="game"></param>
    /// <param name="savedData"></param>
    /// <param name="totalPlaytime"></param>
    private void SaveGame(ISavedGameMetadata game, byte[] savedData, TimeSpan totalPlaytime)
    {
        if (GServiceSetting.isLogging)
            Debug.Log("SaveGameNow");

        ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;
        SavedGameMetadataUpdate updatedMetadata = new SavedGameMetadataUpdate.Builder()
                    .WithUpdatedPlayedTime(totalPlaytime).Build();

        // A throw from CommitUpdate is reported as FAIL and clears the callback, so later saves
        // are not blocked.
        try
        {
            savedGameClient.CommitUpdate(game, updatedMetadata, savedData,
                (SavedGameRequestStatus status, ISavedGameMetadata saveGame) =>
                {
                    returnSaveData(status);
                });
        }
        catch
        {
            if (m_onCloudSavedReturn != null)
            {
                m_onCloudSavedReturn(GSCode.FAIL);
                m_onCloudSavedReturn = null;
            }
        }
    }

    /// <summary>
    /// return save data
    /// </summary>
    /// <param name="readStatus"></param>
    private void returnSaveData(SavedGameRequestStatus readStatus)
    {
        // Does nothing when no save is pending, for example after logout cleared the callback.
        if (m_onCloudSavedReturn != null)
        {
            if (GServiceSetting.isLogging)
                Debug.Log("returnSaveData : " + readStatus.ToString());

            GSCode retcode = GSCode.FAIL;
            switch (readStatus)
            {
                case SavedGameRequestStatus.Success:
                    retcode = GSCode.SUCCESS;
                    break;
                case SavedGameRequestStatus.AuthenticationError:
                    retcode = GSCode.NOT_LOGINED;
                    break;
                case SavedGameRequestStatus.BadInputError:
                    retcode = GSCode.BAD_INPUT;
                    break;
                case SavedGameRequestStatus.TimeoutError:
                    retcode = GSCode.TIME_OUT;
                    break;
                case SavedGameRequestStatus.InternalError:
                    retcode = GSCode.FAIL;
                    break;
            }

            m_onCloudSavedReturn(retcode);
            m_onCloudSavedReturn = null;
        }
    }
}
