/*
 * Keeps an estimate of the current UTC time anchored to the server clock. When a server time
 * arrives, it is stored together with the realtimeSinceStartup at that moment, and ServerUtcTime
 * adds the seconds elapsed since then. A sync runs a Parse Cloud function in a coroutine at start,
 * after a pause longer than a minute, every two minutes while unsynced, after a save is loaded,
 * and whenever ServerUtcTime is read while unsynced. Only one request runs at a time. The save
 * game stores the current estimate under "Time", so after a restart that value is the anchor until
 * the server answers.
 */
using System;
using System.Collections;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Parse;
using UnityEngine;

public class TimeManager : MonoSingleton<TimeManager>, ISaveGameDataHandler
{
    private DateTime _serverUtcTime = DateTime.UtcNow;

    public event Action OnServerTimeSynced;

    public bool IsServerTimeSync { get; private set; }

    /// <summary>
    /// Suppose the time synced to server time T at realtime 100 s; a read at realtime 160 s returns
    /// T plus 60 s. Reading while unsynced starts a sync but still returns the current estimate
    /// right away.
    /// </summary>
    public DateTime ServerUtcTime
    {
        get
        {
            if (!IsServerTimeSync)
            {
                SyncServerTime();
            }
            return _serverUtcTime.AddSeconds(Time.realtimeSinceStartup - timeOffset);
        }
    }

    // Debug
    public bool isSimulateTime = false;
    public int simulateDaysOffset = 0;
    public int simulateHour;
    public int simulateMinute = 0;

    /// <summary>
    /// The realtimeSinceStartup value at the moment _serverUtcTime was last set; elapsed time is
    /// measured from it.
    /// </summary>
    float timeOffset = 0f;

    /// <summary>
    /// Stays set for the whole life of the coroutine, so SyncServerTime never starts a second
    /// request.
    /// </summary>
    bool isGettingServerTime = false;
    DateTime? applicationPauseTime = null;

    protected override void init()
    {
        base.init();

        SaveGameSystem.Instance.RegisterSaveGameData("Time", this);
    }
    void Start()
    {
        SyncServerTime();

        // Retries every 120 s after a first 120 s delay; CheckServerTimeSynced syncs only while
        // the flag is false.
        InvokeRepeating("CheckServerTimeSynced", 120f, 120f);
    }

    /// <summary>
    /// Records the pause moment on the device clock; on resume it resyncs only if more than 60 s
    /// have passed.
    /// </summary>
    void OnApplicationPause(bool pause)
    {
        if (!pause) // Resumed
        {
            if (applicationPauseTime.HasValue)
            {
                if (DateTime.UtcNow.Subtract(applicationPauseTime.Value).TotalSeconds > 60d)
                {
                    SyncServerTime();
                }
            }
        }
        else // Paused
        {
            applicationPauseTime = DateTime.UtcNow;
        }
    }

    public void SyncServerTime()
    {
        if (isGettingServerTime)
        {
            return;
        }
        // Cleared before the reachability check, so even an offline call marks the time unsynced
        // until a later request succeeds.
        IsServerTimeSync = false;
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            return;
        }

        StartCoroutine(GetServerUtcTimeCoroutine());
    }
    
    /// <summary>
    /// Marks the time unsynced without sending a request; the next ServerUtcTime read or periodic
    /// check fetches it again.
    /// </summary>
    public void InvalidateServerTime()
    {
        IsServerTimeSync = false;
    }

    IEnumerator GetServerUtcTimeCoroutine()
    {
        Task<string> tsk = null;
        isGettingServerTime = true;
        try
        {
            // This will wait for run on cloud 
            tsk = ParseCloud.CallFunctionAsync<string>("getServerUtcDateTime"     /* Name of Cloud Code Function to run */
                                                       , new System.Collections.Generic.Dictionary<string, object>()   /* Optional parameters */
                                                      );
        }
        catch (Exception e)
        {
            Debug.LogWarning("getServerUtcDateTime Error " + e.Message);
            isGettingServerTime = false;
            yield break;
        }

        // Polls once per frame for up to 30 s; after a timeout the result is ignored and the time
        // stays unsynced.
        var timeout = TimeoutHelper.CreateTimeout(30f);
        while (!tsk.IsCompleted && !timeout.HasReached)
        {
            yield return null;
        }
        try
        {
            if (!timeout.HasReached && !tsk.IsCanceled && !tsk.IsFaulted)
            {
                // A server string that fails to parse throws and lands in the catch below, leaving
                // the time unsynced.
                DateTime serverDateTime = DateTime.Parse(tsk.Result).ToUniversalTime();
                _serverUtcTime = serverDateTime;
                IsServerTimeSync = true;
                timeOffset = UnityEngine.Time.realtimeSinceStartup;

                if (OnServerTimeSynced != null)
                {
                    OnServerTimeSynced();
                }
            }
        }
        catch (Exception e)
        {
            Debug.LogWarning("getServerUtcDateTime Error " + e.Message);
            isGettingServerTime = false;
            yield break;
        }
        isGettingServerTime = false;
    }

    void CheckServerTimeSynced()
    {
        if (!IsServerTimeSync)
        {
            SyncServerTime();
        }
    }

    public string GetSaveGameData()
    {
        // Saves the extrapolated current time, not the stored anchor; reading it may also start a
        // sync.
        return JsonConvert.SerializeObject(this.ServerUtcTime);
    }

    public void LoadSaveGameData(int versionNumber, string dataString)
    {
        // Treats the saved time as the server time at this moment, so time spent with the app
        // closed is not counted until a server sync replaces it.
        _serverUtcTime = JsonConvert.DeserializeObject<DateTime>(dataString);
        timeOffset = UnityEngine.Time.realtimeSinceStartup;
        // Try sync again asap
        SyncServerTime();
    }
}
