using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using System.Threading.Tasks;
using System.Collections;

/// <summary>
/// Compares a client estimate of elapsed time against fresh server time and counts gaps above
/// threshold. DetectionEvent fires once the count passes falsePositive.
/// </summary>
public class CustomSpeedHackDetector : MonoBehaviour
{

    public bool autoStart = true;

    [Space(5)]
    [Range(0.01f, 60.0f)]
    [Tooltip("The time interval for the checks to run")]
    public float interval = 1.0f;

    [Tooltip("The amount of chances before the ban")]
    public int falsePositive = 3;

    [Space(5)]
    [Tooltip("The callback when cheat is detected")]
    public UnityEvent DetectionEvent;

    [Range(0, 3600)]
    [Tooltip("The maximum allowed difference in seconds")]
    public int threshold = 60;

    [Space(10f)]
    public float tempSpeedHackValueOffset;

    [Header("Debug")]
    [Space(10f)]
    public bool manualSpeedCheck;
    public bool resetFalsePositives;
    [Space(5f)]
    public int hacksDetected;

    private DateTime initialUtcTime;
    public DateTime serverUtcTime
    {
        get;
        set;
    }

    private float serverInitialTime;

    private float timeOffset;

    private bool isInitialized = false;
    private bool isInitializing = false;
    private bool isChecking = false;
    private bool isGettingServerTime = false;
    private bool lastFetchSucceeded = false;

    /// <summary>
    /// serverUtcTime and serverInitialTime change only on success. On a 30 s timeout, a cancel or a fault
    /// they keep their previous values.
    /// </summary>
    IEnumerator GetServerUtcTimeCoroutine()
    {
        Task<string> tsk = null;
        this.isGettingServerTime = true;
        this.lastFetchSucceeded = false;

        try
        {
            tsk = Parse.ParseCloud.CallFunctionAsync<string>("getServerUtcDateTime", new Dictionary<string, object>());
        }
        catch (Exception ex)
        {
            Debug.LogWarning("getServerUtcDateTime Error " + ex.Message);
            this.isGettingServerTime = false;
            yield break;
        }

        Timeout timeout = TimeoutHelper.CreateTimeout(30f);

        // Polls once per frame so the main thread is never blocked on the task.
        while (!tsk.IsCompleted && (!timeout.HasReached))
        {
            yield return null;
        }

        try
        {
            bool hasTimedOut = timeout.HasReached;

            if (hasTimedOut)
            {

            }
            else
            {
                if (tsk.IsCanceled)
                {

                }
                else if (tsk.IsFaulted)
                {

                }
                else
                {
                    var result = tsk.Result;

                    // DateTime.Parse uses the current culture, and ToUniversalTime treats a result
                    // without a zone as local time.
                    DateTime serverTimeRetrieved = DateTime.Parse(result).ToUniversalTime();
                    serverUtcTime = serverTimeRetrieved;
                    // Pairs the local realtime clock with the server time just received.
                    this.serverInitialTime = Time.realtimeSinceStartup;
                    this.lastFetchSucceeded = true;
                }
            }
        }
        catch (Exception ex)
        {
            Debug.LogWarning("getServerUtcDateTime Error " + ex.Message);
            this.isGettingServerTime = false;
            yield break;
        }

        this.isGettingServerTime = false;

    }

    IEnumerator Initialize()
    {
        isInitializing = true;
        // If a fetch is already in flight, this waits for it and reuses its result instead of
        // starting a second one.
        if (!this.isGettingServerTime)
        {
            yield return this.GetServerUtcTimeCoroutine();
        }
        else
        {
            yield return new WaitUntil(() => !this.isGettingServerTime);
        }

        // If the fetch failed, the previous reference is kept.
        if (!this.lastFetchSucceeded)
        {
            isInitializing = false;
            yield break;
        }
        this.initialUtcTime = this.serverUtcTime;
        this.timeOffset = this.serverInitialTime;
        isInitialized = true;

        Debug.LogWarning("Server Initial Time : " + initialUtcTime);
        Debug.LogWarning("Initial Real Time : " + timeOffset);

        isInitializing = false;
        yield break;
    }

    void ServerTimeCheck()
    {
        if (!isInitialized && !isInitializing)
        {
            StartCoroutine(Initialize());
            return;
        }

        // Stops checks from overlapping when a fetch lasts longer than interval.
        if (!isChecking)
            StartCoroutine(SpeedHackRoutine());
    }

    IEnumerator SpeedHackRoutine()
    {
        this.isChecking = true;

        if (!this.isGettingServerTime)
        {
            yield return this.GetServerUtcTimeCoroutine();
        }
        else
        {
            yield return new WaitUntil(() => !this.isGettingServerTime);
        }

        if (!this.lastFetchSucceeded)
        {
            isChecking = false;
            yield break;
        }

        float realTimeSinceStartUp = Time.realtimeSinceStartup;

        var currentServerTime = serverUtcTime;

        // tempSpeedHackValueOffset shifts the client estimate by that many seconds.
        var clientTimePass = initialUtcTime.AddSeconds(realTimeSinceStartUp + tempSpeedHackValueOffset - timeOffset);

        Debug.LogWarning("Current Server Time : " + currentServerTime);
        Debug.LogWarning("Current Client Time : " + clientTimePass);
        Debug.LogWarning("Seconds passed since game launch : " + (realTimeSinceStartUp - timeOffset));

        TimeSpan timePassDiff = currentServerTime - clientTimePass;
        // Duration makes the check symmetric, so clocks running ahead or behind both count.
        timePassDiff = timePassDiff.Duration();

        // threshold is in seconds. For example, with 60 any gap over a minute counts once and
        // re-fetches the reference.
        if (timePassDiff.TotalSeconds > threshold)
        {
            hacksDetected++;
            Debug.LogFormat("Speed Hacking Counts Detected {0}", this.hacksDetected);

            //Re-set param 
            StartCoroutine(Initialize());
        }

        // With falsePositive 3, the fourth detection fires the event, and every later check fires
        // it while the count stays above 3.
        if (hacksDetected > falsePositive && DetectionEvent != null)
        {
            DetectionEvent.Invoke();
        }

        isChecking = false;
    }


    IEnumerator Start()
    {
        yield return Initialize();

        if (autoStart)
        {
            // The first check runs 3 s after the initial fetch finishes, then every interval
            // seconds. With autoStart off, nothing here schedules checks.
            InvokeRepeating("ServerTimeCheck", 3.0f, interval);
        }
    }

    private void OnDestroy()
    {
        CancelInvoke("ServerTimeCheck");
    }
}
