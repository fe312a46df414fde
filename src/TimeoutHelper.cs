using UnityEngine; 
using System.Collections;
using System.Collections.Generic; 

public class TimeoutHelper : MonoSingleton<TimeoutHelper> {

    private Dictionary<string, IEnumerator> timeCoroutineList = new Dictionary<string, IEnumerator>(); 

    #region static 

    /// <summary>
    /// A Timeout is polled through HasReached and never calls back on its own.
    /// </summary>
    public static Timeout CreateTimeout(float timeout) {
        return new Timeout(timeout); 
    }
    #endregion 

    public void SetTimeout(string key, float time, System.Action callback) {
        // A key is unique while pending. A second call with a live key only logs a warning, and
        // the first callback stands.
        if (!timeCoroutineList.ContainsKey(key)) {
            IEnumerator timeoutCoorotine = TimeoutCoroutine(key, time, callback); 
            timeCoroutineList.Add(key, timeoutCoorotine); 
            StartCoroutine(timeoutCoorotine);
        } else {
            Debug.LogWarningFormat("TimeoutHelper.SetTimeout : Key {0} already exists.", key); 
        }
    }

    /// <summary>
    /// Cancels the timeout.
    /// </summary>
    /// <param name="key">Key.</param>
    public void CancelTimeout(string key) 
    {
        if (timeCoroutineList.ContainsKey (key)) 
        {
            IEnumerator enumerator = timeCoroutineList [key];
            // Removing before stopping frees the key at once for reuse.
            timeCoroutineList.Remove (key);
            StopCoroutine (enumerator);
        }
    }

    IEnumerator TimeoutCoroutine(string key, float timeout, System.Action callback) {
        float startTime = Time.time; 
        // Uses scaled Time.time, so a timeScale of 0 holds the callback back. The check runs once
        // per frame, so the callback fires on the first frame at or past the deadline.
        while (Time.time < startTime + timeout) {
            yield return null; 
        }
        // The key is removed before the callback, so the callback may set a new timeout under the
        // same key.
        if (timeCoroutineList.ContainsKey(key)) {
            timeCoroutineList.Remove(key); 
        }
        if (callback != null)
            callback();
    }
}
public class Timeout
{
    float startTime;
    float timeout;
    bool ignoreTimescale;

    public Timeout(float timeout, bool ignoreTimescale = false)
    {
        this.timeout = timeout;
        this.ignoreTimescale = ignoreTimescale;
        // Real time is unaffected by Time.timeScale.
        if (ignoreTimescale)
        {
            startTime = Time.realtimeSinceStartup;
        }
        else
        {
            startTime = Time.time;
        }
    }

    public bool HasReached
    {
        get {
            if (ignoreTimescale)
            {
                // For example, a start of 10.0 with a timeout of 2.5 counts as reached from 12.5
                // on.
                return Time.realtimeSinceStartup >= startTime + timeout;
            }
            else
            {
                return Time.time >= startTime + timeout;
            } 
        }
    }
}
