/*
 * Runs the coop server calls as coroutines that poll a Parse cloud task once per frame until it
 * completes, then map it to SUCCESS or FAILED. Entering a battle calls checkCoopInfo to store the
 * contribution token and date, and only on success fetches the helpers. Retrieving thanks pools
 * ally exp for the growth of the thanks total since the last retrieval. Both build helpers the
 * same way and report the result through an optional callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Parse;

/// <summary>
/// CoopManager's server calls for entering a battle (its contribution token and helpers) and for
/// the thanks other players sent.
/// </summary>
public partial class CoopManager
{
    public void AddEventChest()
    {
        AddEventChest(1);
    }

    static ServerResult ResultOf(Task task)
    {
        return TournamentManager.ResultOf(task, ServerResult.SUCCESS, ServerResult.FAILED);
    }

    static CoopHelper NewHelper(IDictionary<string, object> data, Action<CoopHelper, int, string> helperInitFunction)
    {
        var helper = new CoopHelper((string)data["userId"], (string)data["playerName"]);
        // With no init function the helper keeps only its id and name; the level and crab data are
        // not read.
        if (helperInitFunction != null)
            helperInitFunction(helper, Convert.ToInt32(data["playerLevel"]), (string)data["customCrabData"]);
        return helper;
    }

    IEnumerator EnterCoopBattleCoroutine(Action<CoopHelper, int, string> helperInitFunction, Action<ServerResult> callback)
    {
        var valueParams = new Dictionary<string, object>
        {
            { "platform", MonoSingleton<GameSettings>.Instance.Platform },
        };
        Task<string> checkCoopInfoTask = ParseCloud.CallFunctionAsync<string>("checkCoopInfo", SecureUtils.EncryptCloudCodeParams(valueParams));
        while (!checkCoopInfoTask.IsCompleted)
        {
            yield return null;
        }
        ServerResult result = ResultOf(checkCoopInfoTask);
        // Stays null when checkCoopInfo fails, but the helper block below then does not run, so it
        // is never read.
        Task<string> getHelpersTask = null;
        if (result == ServerResult.SUCCESS)
        {
            var coopInfo = SecureUtils.DecryptDictionary(checkCoopInfoTask.Result);
            contributionToken = (long)coopInfo["contributionToken"];
            // A null date stays null; otherwise the parsed string is converted to UTC.
            lastContributionDate = coopInfo["lastContributionDate"] == null ? (DateTime?)null : DateTime.Parse((string)coopInfo["lastContributionDate"]).ToUniversalTime();

            getHelpersTask = ParseCloud.CallFunctionAsync<string>("getHelpers", null);
            while (!getHelpersTask.IsCompleted)
            {
                yield return null;
            }
            result = ResultOf(getHelpersTask);
        }
        if (result == ServerResult.SUCCESS)
        {
            // Each helper comes with the token that thanking it needs.
            var helpers = SecureUtils.DecryptDictionaryList(getHelpersTask.Result);
            // helpersList and thanksTokens are rebuilt together, so index i in both refers to the
            // same helper.
            helpersList.Clear();
            thanksTokens = new int[helpers.Count];
            for (int i = 0; i < helpers.Count; i++)
            {
                helpersList.Add(NewHelper(helpers[i], helperInitFunction));
                thanksTokens[i] = Convert.ToInt32(helpers[i]["thankToken"]);
            }
        }
        if (callback != null)
            callback(result);
    }

    /// <summary>
    /// The thanks received since the last retrieval are new; each gives ally exp to the pool.
    /// </summary>
    IEnumerator GetRecentThanksCoroutine(Action<CoopHelper, int, string> helperInitFunction, Action<ServerResult> callback)
    {
        Task<string> getThanksTask = ParseCloud.CallFunctionAsync<string>("getThanks", null);
        while (!getThanksTask.IsCompleted)
        {
            yield return null;
        }
        // Cleared as soon as the task completes, before the result is checked, so a failed call
        // clears it too.
        isGettingThanks = false;
        ServerResult result = ResultOf(getThanksTask);
        if (result == ServerResult.SUCCESS)
        {
            var thanks = SecureUtils.DecryptDictionary(getThanksTask.Result);
            long totalAmount = (long)thanks["totalAmount"];
            // With 40 last retrieved and 55 now, 15 thanks are new; if the total fell to 30, Max
            // gives 0, and 30 is still stored as the new baseline.
            newThanksAmount = (int)Math.Max(totalAmount - lastRetrievedThanksTotalAmount, 0);
            lastRetrievedThanksTotalAmount = totalAmount;
            PoolAllyExp(FormulaCalculations.CalculateExpForThanks(newThanksAmount));
            recentThanksList.Clear();
            foreach (JObject thank in (JArray)thanks["thanks"])
            {
                recentThanksList.Add(NewHelper(thank.ToObject<Dictionary<string, object>>(), helperInitFunction));
            }
            // Set only on success; a failed call leaves the previous retrieval date.
            lastThanksRetrieveDate = MonoSingleton<TimeManager>.Instance.ServerUtcTime;
        }
        if (callback != null)
            callback(result);
    }
}
