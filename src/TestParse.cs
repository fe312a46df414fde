using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using Parse;
using UnityEngine;

public class TestParse : MonoBehaviour
{
    void Start()
    {
        // CurrentUser is null when no one is logged in, so this shows whether the calls below run
        // with a session.
        Debug.Log(ParseUser.CurrentUser);

        StartCoroutine(CheckServerDate());
    }

    void Update()
    {
        if(Input.GetKeyDown(KeyCode.Space))
        {
            StartCoroutine(TestGetThanks());
        }
        if (Input.GetKeyDown(KeyCode.Alpha1))
        {
            MonoSingleton<TournamentManager>.Instance.JoinTournament(1, "PlayerTest", 1, new List<string>(), (result) => {
                Debug.Log(result);
            });
        }
        if (Input.GetKeyDown(KeyCode.Alpha2))
        {
            MonoSingleton<TournamentManager>.Instance.RetrieveTournamentRoomPlayersRanking(MonoSingleton<TournamentManager>.Instance.TournamentRoomId, (result) => {
                Debug.Log(result);
                MonoSingleton<PopUpManager>.Instance.ShowPopUp(PopUpManager.PopUpType.TOURNAMENT, false);
            });
        }
        if (Input.GetKeyDown(KeyCode.Alpha3))
        {
            StartCoroutine(TestEncCloudCode());
        }
        if (Input.GetKeyDown(KeyCode.Alpha4))
        {
            // Thirty loops start 0.1 s apart (0, 0.1 ... 2.9 s), each named "TestTournament1" to
            // "TestTournament30" and joining every 5 s. They never end on their own; Alpha5 stops
            // them.
            for (int i = 0; i < 30; ++i)
            {
                StartCoroutine(StressTestJoinTournament(0.1f * i, 5f, "TestTournament" + (i + 1), 0));
            }
        }
        if (Input.GetKeyDown(KeyCode.Alpha5))
        {
            // This stops every coroutine on this component, including pending cloud-call waits,
            // not only the stress loops.
            StopAllCoroutines();
        }
        if (Input.GetKeyDown(KeyCode.Alpha6))
        {
            StartCoroutine(TestExtendSessionToken());
        }
        if (Input.GetKeyDown(KeyCode.Alpha7))
        {
            MonoSingleton<EventsManager>.Instance.Load();
        }
        if (Input.GetKeyDown(KeyCode.Alpha8))
        {
            StartCoroutine(TestAddCheaters());
        }
        if (Input.GetKeyDown(KeyCode.Alpha9))
        {
            MonoSingleton<TournamentManager>.Instance.CheckTimeLeftToJoinTournament(result => { Debug.Log(result); });
        }
        if (Input.GetKeyDown(KeyCode.Alpha0))
        {
            MonoSingleton<CloudSaveManager>.Instance.Logout(null);
        }
    }

    /// <summary>
    /// Loops forever, sending count (0, 1, 2 ...) as the first argument so each join differs. Only
    /// StopAllCoroutines or deactivating or destroying the GameObject ends it.
    /// </summary>
    private IEnumerator StressTestJoinTournament(float startDelay, float repeatRate, string playerName, int startingProgress )
    {
        int count = 0;
        // The start delay keeps parallel loops from firing in the same frame.
        yield return new WaitForSeconds(startDelay);
        while (true)
        {
            MonoSingleton<TournamentManager>.Instance.JoinTournament(count, playerName, startingProgress, new List<string>(), (result) => {
                Debug.Log(result);
            });
            ++count;
            yield return new WaitForSeconds(repeatRate);
        }
    }

    private IEnumerator TestEncCloudCode()
    {
        Dictionary<string, object> valueParams = new Dictionary<string, object>();
        valueParams.Add("tournamentRoomPlayerId", "Bvhcy3stS2");
        valueParams.Add("playerName", "ooooooo");
        valueParams.Add("prestigeLevel", 41);
        valueParams.Add("progress", 400);

        // Parameters go through EncryptCloudCodeParams instead of being sent as a plain
        // dictionary.
        var task = ParseCloud.CallFunctionAsync<bool>("updateTournamentRoomPlayerEnc", SecureUtils.EncryptCloudCodeParams(valueParams));

        // Polls once per frame instead of blocking, so the game keeps running while the request is
        // in flight.
        while (!task.IsCompleted)
        {
            yield return null;
        }

        // Faulted and canceled tasks are both reported as failure.
        if (task.IsFaulted || task.IsCanceled)
        {
            Debug.Log("FAILED");
            // The Task wraps the error in an AggregateException, so the first inner exception
            // carries the message.
            Debug.Log(task.Exception.InnerExceptions[0].Message);
            yield break;
        }
        
        Debug.Log("SUCCESS");
    }

    private IEnumerator TestCloudCode2()
    {
        Task<Dictionary<string, string>> tsk = null;

        Debug.Log("Testing Xiaomi Login...");
        Debug.Log(ParseUser.CurrentUser);
        // C# forbids yield inside a try that has a catch, so the try covers only starting the call
        // and the wait loop sits outside. A synchronous throw ends the coroutine here; a failed
        // request shows up as a faulted task below.
        try
        {
            Dictionary<string, object> valParams = new Dictionary<string, object>();

            valParams["xiaomiId"] = "TESTORZZ3";

            tsk = ParseCloud.CallFunctionAsync<Dictionary<string, string>>("loginXiaomi", valParams);
        }
        catch (Exception ex)
        {
            Debug.LogException(ex);
            yield break;
        }

        while (!tsk.IsCompleted)
        {
            yield return null;
        }

        if (tsk.IsFaulted)
        {
            Debug.Log(tsk.Exception.InnerExceptions[0].Message);
        }
        else
        {
            // Indexing throws KeyNotFoundException if the result lacks "x" or "y".
            Debug.Log(tsk.Result["x"]);
            Debug.Log(tsk.Result["y"]);
        }
    }

    private IEnumerator TestCloudCode()
    {
        Task<string> tsk = null;

        Debug.Log("Testing Cloud Function...");
        Debug.Log(ParseUser.CurrentUser);

        try
        {
            tsk = ParseCloud.CallFunctionAsync<string>("getServerDateUTC", new Dictionary<string, object>());
        }
        catch (Exception ex)
        {
            Debug.LogException(ex);
            yield break;
        }

        while (!tsk.IsCompleted)
        {
            yield return null;
        }

        if (tsk.IsFaulted)
        {
            Debug.Log(tsk.Exception.InnerExceptions[0].Message);
        }
        else
        {
            // Parse returns local time for a string carrying an offset, and ToUniversalTime turns
            // it back to UTC. A string without an offset is taken as local and shifted by the
            // machine's offset.
            DateTime res = DateTime.Parse(tsk.Result).ToUniversalTime();
            Debug.Log(tsk.Result);
            Debug.Log(res);
        }
    }

    private IEnumerator CheckQuery()
    {
        List<ParseObject> userList = new List<ParseObject>();
        // CreateWithoutData builds an object from the id alone, with no fetch.
        userList.Add(ParseObject.CreateWithoutData<ParseObject>("mV8NShX0eE"));

        Task<IEnumerable<ParseObject>> tsk = ParseObject.GetQuery("UserGifts").WhereContainedIn("user", userList).FindAsync();

        while(!tsk.IsCompleted)
        {
            yield return null;
        }

        List<ParseObject> result = new List<ParseObject>(tsk.Result);

        Debug.Log(result.Count);
    }

    private IEnumerator CheckQuery2()
    {
        List<string> userList = new List<string>();
        // Same query as CheckQuery, but with the id as a plain string instead of an object.
        userList.Add("mV8NShX0eE");

        Task<IEnumerable<ParseObject>> tsk = ParseObject.GetQuery("UserGifts").WhereContainedIn("user", userList).FindAsync();

        while (!tsk.IsCompleted)
        {
            yield return null;
        }

        List<ParseObject> result = new List<ParseObject>(tsk.Result);

        Debug.Log(result.Count);
    }

    private IEnumerator CheckQuery3()
    {
        Task<ParseObject> tsk = ParseObject.GetQuery("TournamentRooms").GetAsync("2F4caZVJ15");

        while (!tsk.IsCompleted)
        {
            yield return null;
        }

        Debug.Log(tsk.Result.Get<DateTime>("tournamentDate"));
        // ToUniversalTime leaves the value unchanged if its Kind is already Utc.
        Debug.Log(tsk.Result.Get<DateTime>("tournamentDate").ToUniversalTime());
    }

    private IEnumerator TestAddCheaters()
    {
        Dictionary<string, object> valueParams = new Dictionary<string, object>();
        valueParams.Add("reasons", new List<string> { "REASON1", "REASON2", "REASON3" }.ToArray());

        var task = ParseCloud.CallFunctionAsync<int>("addCheater", SecureUtils.EncryptCloudCodeParams(valueParams));

        while (!task.IsCompleted)
        {
            yield return null;
        }

        if (task.IsFaulted || task.IsCanceled)
        {
            Debug.Log("FAILED");
            Debug.Log(task.Exception.InnerExceptions[0].Message);
        }
        else
        {
            Debug.Log("SUCCESS");
        }
    }

    private IEnumerator CheckServerDate()
    {
        // The cast gives null a type so the compiler can pick an overload.
        var task = ParseCloud.CallFunctionAsync<string>("getServerDateTime", null);

        while (!task.IsCompleted)
        {
            yield return null;
        }

        if (task.IsFaulted || task.IsCanceled)
        {
            Debug.Log(task.Exception.InnerExceptions[0].Message);
        }
        else
        {
            Debug.LogFormat("Server Time Result : {0}", task.Result);
        }
    }

    private IEnumerator TestGetHelpers()
    {
        var task = ParseCloud.CallFunctionAsync<string>("getHelpers", null);

        while (!task.IsCompleted)
        {
            yield return null;
        }

        if (task.IsFaulted || task.IsCanceled)
        {
            Debug.Log(task.Exception.InnerExceptions[0].Message);
        }
        else
        {
            Debug.LogFormat("Get Helpers : {0}", SecureUtils.Decrypt(task.Result));
        }
    }

    private IEnumerator TestGetThanks()
    {
        var task = ParseCloud.CallFunctionAsync<string>("getThanks", null);

        while (!task.IsCompleted)
        {
            yield return null;
        }

        if (task.IsFaulted || task.IsCanceled)
        {
            Debug.Log(task.Exception.InnerExceptions[0].Message);
        }
        else
        {
            // The same result is logged twice, once decrypted as a string and once as a
            // dictionary.
            Debug.LogFormat("Get Thanks : {0}, {1}", SecureUtils.Decrypt(task.Result), SecureUtils.DecryptDictionary(task.Result));
        }
    }

    private IEnumerator TestCheckCoopInfo()
    {
        Dictionary<string, object> valueParams = new Dictionary<string, object>();
        valueParams.Add("platform", "editor");
        var task = ParseCloud.CallFunctionAsync<string>("checkCoopInfo", SecureUtils.EncryptCloudCodeParams(valueParams));

        while (!task.IsCompleted)
        {
            yield return null;
        }

        if (task.IsFaulted || task.IsCanceled)
        {
            Debug.Log(task.Exception.InnerExceptions[0].Message);
        }
        else
        {
            Debug.LogFormat("Check Coop Info : {0}", SecureUtils.Decrypt(task.Result));
        }
    }

    private IEnumerator TestSendThanks(string thankUserId, int thankToken)
    {
        Dictionary<string, object> valueParams = new Dictionary<string, object>();
        valueParams.Add("thankUserId", thankUserId);
        valueParams.Add("thankToken", thankToken);
        var task = ParseCloud.CallFunctionAsync<bool>("sendThanks", SecureUtils.EncryptCloudCodeParams(valueParams));

        while (!task.IsCompleted)
        {
            yield return null;
        }

        if (task.IsFaulted || task.IsCanceled)
        {
            Debug.Log(task.Exception.InnerExceptions[0].Message);
        }
        else
        {
            Debug.LogFormat("Send Thanks : {0}", task.Result);
        }
    }

    private IEnumerator TestSendContribution(long contributionToken, int difficulty, bool isBoss)
    {
        Dictionary<string, object> valueParams = new Dictionary<string, object>();
        valueParams.Add("contributionToken", contributionToken);
        valueParams.Add("difficulty", difficulty);
        valueParams.Add("isBoss", isBoss);
        valueParams.Add("platform", "editor");
        var task = ParseCloud.CallFunctionAsync<string>("sendContribution", SecureUtils.EncryptCloudCodeParams(valueParams));

        while (!task.IsCompleted)
        {
            yield return null;
        }

        if (task.IsFaulted || task.IsCanceled)
        {
            Debug.Log(task.Exception.InnerExceptions[0].Message);
        }
        else
        {
            // Parse throws FormatException if the result is not a date string, which ends the
            // coroutine.
            DateTime res = DateTime.Parse(task.Result).ToUniversalTime();
            Debug.LogFormat("Send Contribution : {0}", res);
        }
    }

    private IEnumerator TestGetCurrentTotalContribution()
    {
        var task = ParseCloud.CallFunctionAsync<string>("getCurrentTotalContribution", null);

        while (!task.IsCompleted)
        {
            yield return null;
        }

        if (task.IsFaulted || task.IsCanceled)
        {
            Debug.Log(task.Exception.InnerExceptions[0].Message);
        }
        else
        {
            // Logs the raw result next to the value decrypted and read as a long.
            Debug.LogFormat("Get Current Total Contribution : {0} = {1}", task.Result, SecureUtils.DecryptAndDeserialize<long>(task.Result));
        }
    }

    private IEnumerator TestExtendSessionToken()
    {
        Task< Dictionary<string, object> > tsk = null;

        Debug.Log("Testing Cloud Function...");
        Debug.Log(ParseUser.CurrentUser);

        try
        {
            tsk = ParseCloud.CallFunctionAsync<Dictionary<string, object>>("extendSessionToken", new Dictionary<string, object>());
        }
        catch (Exception ex)
        {
            Debug.LogException(ex);
            yield break;
        }

        while (!tsk.IsCompleted)
        {
            yield return null;
        }

        if (tsk.IsFaulted)
        {
            Debug.Log(tsk.Exception.InnerExceptions[0].Message);
        }
        else
        {
            // Throws KeyNotFoundException if the result has no "status" key.
            Debug.Log(tsk.Result["status"]);
        }
    }
}
