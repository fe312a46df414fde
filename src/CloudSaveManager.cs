/*
 * Keeps a Parse user account in step with the local save game. It signs the player in anonymously
 * or through Facebook, Google Play Games or Game Center, links those identities to an already
 * signed-in account, and merges two accounts when an identity already belongs to another user. It
 * also uploads the save string and decides after login whether the local or the server copy wins.
 * Public entry points check connectivity and login state, then start coroutines that poll Parse
 * tasks once per frame and report a CloudResult through a callback. Login and link flows share the
 * IsLoginInProgress flag and the loginCallback/linkCallback fields, and uploads are serialized
 * with IsSyncInProgress. Handlers near the end react to platform sign-in events and chain logout,
 * re-login and restart pop-ups.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using DG.Tweening;
using Newtonsoft.Json;
using Parse;
using UnityEngine;

/// <summary>
/// Runs as a MonoSingleton so that StartCoroutine is available. Each network step is a coroutine
/// that yields null every frame until its Parse task reports IsCompleted, so all results are
/// handled on Unity's main thread between frames.
/// </summary>
public class CloudSaveManager : MonoSingleton<CloudSaveManager> {

	/// <summary>
	/// Names of the Parse user fields that hold linked identity ids. The same strings are used as
	/// parameter names for the login and link cloud functions and as keys read back from
	/// getUserData, so changing one changes all of those at once.
	/// </summary>
	private const string FACEBOOKID_KEY = "facebookId";
    private const string GOOGLEPLAYID_KEY = "googlePlayId";
    private const string GAMECENTERID_KEY = "gameCenterId";

    /// <summary>
    /// Timeout in seconds for waiting on the Facebook and game service sign-in.
    /// CompareSaveDataCoroutine waits a third of it for each getUserData call, which is 30 / 3 = 10
    /// seconds.
    /// </summary>
    private const float CONNECTION_TIMEOUT = 30f;

    /// <summary>
    /// Holds the caller's callback while a login flow waits for a platform sign-in or a server
    /// reply. Each exit path invokes it and then sets it to null, so a later timeout or a late
    /// event finds nothing to call.
    /// </summary>
    private Action<CloudResult> loginCallback = null;
    /// <summary>
    /// Counterpart of loginCallback for link flows. Login and link flows still share the single
    /// IsLoginInProgress flag, so only one of them can run at a time.
    /// </summary>
    private Action<CloudResult> linkCallback = null;

    /// <summary>
    /// Set by ResetUserIsCheaterServer and sent with every upload. It is cleared only after a
    /// saveUserData call completes without fault or cancellation, so a failed upload sends the
    /// reset request again on the next attempt.
    /// </summary>
    private bool needsResetCheaterServer = false;

    public string Username {
        get {
            // Returns string.Empty rather than null when no Parse user is signed in, so callers
            // can compare the result with other string ids directly.
            if (!IsUserLoggedIn)
                return string.Empty;

            return ParseUser.CurrentUser.Username;
        }
    }

    public string UserId {
        get {
            if (!IsUserLoggedIn)
                return string.Empty;

            return ParseUser.CurrentUser.ObjectId;
        }
    }

    /// <summary>
    /// Only checks that ParseUser.CurrentUser exists. No server call is made, so a cached user
    /// whose session is no longer accepted still counts as logged in here. CompareSaveDataCoroutine
    /// handles that case separately.
    /// </summary>
    public bool IsUserLoggedIn {
        get {
            if (ParseUser.CurrentUser != null)
            {
                return true;
            }
            else
                return false;
        }
    }

    /// <summary>
    /// A missing field and an empty string both count as not linked. Only a non-empty facebookId on
    /// the cached user gives true.
    /// </summary>
    public bool IsUserFacebookLinked {
        get {
            if (IsUserLoggedIn)
            {
                string facebookId;
                if (!ParseUser.CurrentUser.TryGetValue<string>(FACEBOOKID_KEY, out facebookId))
                    return false;
                if (!string.IsNullOrEmpty(facebookId))
                    return true;
            }

            return false;
        }
    }

    /// <summary>
    /// Reads the id a second time after the link check. Any failure, or a null value, collapses to
    /// string.Empty, so callers such as FBAgentLoginHandler can compare the result with the agent's
    /// id without a null check.
    /// </summary>
    public string UserFacebookId {
        get {
            string facebookId = string.Empty;
            if (IsUserFacebookLinked && !ParseUser.CurrentUser.TryGetValue<string>(FACEBOOKID_KEY, out facebookId))
                facebookId = string.Empty;
            if (string.IsNullOrEmpty(facebookId))
                facebookId = string.Empty;

            return facebookId;
        }
    }

    /// <summary>
    /// Only reflects the Google Play id. A Game Center link is not considered here, so
    /// GameAgentLoginHandler and UserGameServiceId both work from the googlePlayId field.
    /// </summary>
    public bool IsUserGameServiceLinked {
        get {
            bool isLinked = false;
            isLinked = IsUserGooglePlayLinked;

            return isLinked;
        }
    }

    public bool IsUserGooglePlayLinked {
        get {
            if (IsUserLoggedIn) {
                string googlePlayId;
                if (!ParseUser.CurrentUser.TryGetValue<string>(GOOGLEPLAYID_KEY, out googlePlayId))
                    return false;
                if (!string.IsNullOrEmpty(googlePlayId))
                    return true;
            }

            return false;
        }
    }

    public bool IsUserGameCenterLinked {
        get {
            if (IsUserLoggedIn) {
                string gameCenterId;
                if (!ParseUser.CurrentUser.TryGetValue<string>(GAMECENTERID_KEY, out gameCenterId))
                    return false;
                if (!string.IsNullOrEmpty(gameCenterId))
                    return true;
            }

            return false;
        }
    }

    /// <summary>
    /// Same pattern as UserFacebookId, applied to googlePlayId. The result is either the stored id
    /// or string.Empty.
    /// </summary>
    public string UserGameServiceId {
        get {
            string googlePlayId = string.Empty;

            if (IsUserGameServiceLinked && !ParseUser.CurrentUser.TryGetValue<string>(GOOGLEPLAYID_KEY, out googlePlayId))
                googlePlayId = string.Empty;

            if (string.IsNullOrEmpty(googlePlayId))
                googlePlayId = string.Empty;

            return googlePlayId;
        }
    }

    public bool IsConnectionReachable {
        get {
            return NetworkUtils.IsConnectionReachable();
        }
    }

    /// <summary>
    /// True while an upload, a logout upload or a post-login save comparison runs. UploadToCloud
    /// refuses to start another upload while it is set.
    /// </summary>
    public bool IsSyncInProgress { get; private set; }
    /// <summary>
    /// Guards every login and link entry point. Each failure or completion path inside the flows
    /// resets it, so a path that exits without resetting it blocks all later logins.
    /// </summary>
    public bool IsLoginInProgress { get; private set; }

	/// <summary>
	/// Starts false in init. It becomes true after an anonymous sign-in or when
	/// LoginCompleteCallback receives SUCCESS. UploadToCloud, GetUserGifts and UploadCheatAttempts
	/// all do nothing while it is false.
	/// </summary>
	private bool isCloudSaveEnabled;

    public bool IsCloudSaveEnabled {
        get {
            return isCloudSaveEnabled;
        }
        set {
            isCloudSaveEnabled = value;
        }
    }

    /// <summary>
    /// REQUIRE_RESTART is reported when the local save has been replaced by server data, or when
    /// the account has been switched. ACCOUNT_INVALID_MERGED is reported when the server data for
    /// the user carries a mergeToUser pointer.
    /// </summary>
    public enum CloudResult {
        SUCCESS = 1,
        FAILED = 2,
        REQUIRE_RESTART = 3,
        ACCOUNT_ALREADY_LINKED = 4,
        NO_INTERNET = 5,
        ACCOUNT_INVALID_MERGED = 6
    }

	override protected void init() {
		base.init();
        // Disabled at startup, so no upload can happen until one of the login paths turns cloud
        // saving on.
        IsCloudSaveEnabled = false;
	}

    /// <summary>
    /// Each failed precondition returns silently and reports nothing to the caller. This includes
    /// no network, no user, cloud save off, a sync already running, or an empty save string.
    /// </summary>
    public void UploadToCloud(string username, string saveDataString, string playerName, bool isCheater, string customCrabData, int saveDataVersion, int coopPlayerLevel) {
        if (!IsConnectionReachable)
            return;

        if (!IsUserLoggedIn)
            return;

        if (!IsCloudSaveEnabled)
            return;

        if (IsSyncInProgress)
            return;

        if (string.IsNullOrEmpty(saveDataString))
            return;

        // The flag is set before the coroutine starts. This makes a second call in the same frame
        // hit the IsSyncInProgress guard above.
        IsSyncInProgress = true;
        StartCoroutine(UploadToCloudInternal(username, saveDataString, playerName, isCheater, customCrabData, saveDataVersion, coopPlayerLevel));
    }

    /// <summary>
    /// Also started directly by LogoutInternal and CompareSaveDataCoroutine, which skip the public
    /// guards. Every exit path clears IsSyncInProgress, including the early returns.
    /// </summary>
    private IEnumerator UploadToCloudInternal(string username, string gameData, string playerName, bool isCheater, string customCrabData, int saveDataVersion, int coopPlayerLevel) {
        // The username argument is the cloud id stored in the local save. If it is not the
        // signed-in user's name, the save belongs to another account, and nothing is uploaded.
        if (username != ParseUser.CurrentUser.Username)
        {
            IsSyncInProgress = false;
            Debug.LogWarning("UploadToCloud Failed! Username is different!");
            yield break;
        }

        if (string.IsNullOrEmpty(gameData)) {
            IsSyncInProgress = false;
            yield break;
        }

        // If the cached user carries a mergeToUser pointer, the upload stops here.
        // CompareSaveDataCoroutine copies that pointer from getUserData into the cached user.
        ParseUser mergeToUser;
        ParseUser.CurrentUser.TryGetValue<ParseUser>("mergeToUser", out mergeToUser);
        if (mergeToUser != null)
        {
            IsSyncInProgress = false;
            yield break;
        }

        // The values are written to the cached ParseUser and then read back into the request, so
        // the local copy matches what was sent. No SaveAsync is called here; storing them is left
        // to saveUserData.
        ParseUser.CurrentUser["gameData"] = gameData;
        ParseUser.CurrentUser["playerName"] = playerName;
        ParseUser.CurrentUser["isCheater"] = isCheater;

        Dictionary<string, object> requestParams = new Dictionary<string, object>();
        requestParams.Add("gameData", ParseUser.CurrentUser["gameData"]);
        requestParams.Add("playerName", ParseUser.CurrentUser["playerName"]);
        requestParams.Add("isCheater", ParseUser.CurrentUser["isCheater"]);
        requestParams.Add("needsResetCheaterServer", needsResetCheaterServer);
        // saveDataVersion is only included when it is positive. CompareSaveDataCoroutine passes 0,
        // so its uploads omit the field. playerLevel is always included, even when it is 0.
        if (saveDataVersion > 0)
            requestParams.Add("saveDataVersion", saveDataVersion);
        if (!string.IsNullOrEmpty(customCrabData))
            requestParams.Add("customCrabData", customCrabData);
        requestParams.Add("playerLevel", coopPlayerLevel);

        // The parameters are encrypted by SecureUtils.EncryptCloudCodeParams before the call. The
        // string result is ignored, and only the task's fault and cancel state matter.
        Task saveTask = ParseCloud.CallFunctionAsync<string>("saveUserData", SecureUtils.EncryptCloudCodeParams(requestParams));
        if (saveTask != null)
        {
            // No timeout is applied here. A call that never completes keeps IsSyncInProgress set,
            // which blocks further uploads.
            while (!saveTask.IsCompleted)
            {
                yield return null;
            }

            if (saveTask.IsFaulted || saveTask.IsCanceled)
            {
                // Exception can be null for a cancelled task, hence the null check before reading
                // InnerExceptions.
                Debug.Log("UploadToCloudInternal Exception : " + (saveTask.Exception != null ? saveTask.Exception.InnerExceptions[0].Message : string.Empty));
            }
            else
            {
                // The reset request has been delivered only when the call succeeds, so the flag is
                // cleared here and nowhere else in the upload.
                needsResetCheaterServer = false;
            }
        }

        IsSyncInProgress = false;
    }

    /// <summary>
    /// Unlike UploadToCloud, this does not check IsCloudSaveEnabled or IsSyncInProgress. It runs
    /// the full download-and-compare in CompareSaveDataCoroutine and reports its result.
    /// </summary>
    public void CheckCloudData(string currentSaveDataString, Action<CloudResult> callback) {
        if (!IsConnectionReachable)
		{
			if (callback != null)
				callback(CloudResult.NO_INTERNET);
            return;
		}

        if (!IsUserLoggedIn)
        {
			if (callback != null)
				callback(CloudResult.FAILED);
            return;
        }

        StartCoroutine(CompareSaveDataCoroutine(currentSaveDataString, callback));
    }

    /// <summary>
    /// A missing connection reports NO_INTERNET and a missing user reports FAILED. Otherwise
    /// LogoutInternal uploads the current save before signing out.
    /// </summary>
    public void Logout(Action<CloudResult> callback = null) {
        if (!IsConnectionReachable)
		{
			if (callback != null)
				callback(CloudResult.NO_INTERNET);
            return;
		}

        if (!IsUserLoggedIn)
        {
			if (callback != null)
				callback(CloudResult.FAILED);
            return;
        }

        StartCoroutine(LogoutInternal(callback));
    }

    /// <summary>
    /// Saves the game locally, waits for the upload, then logs out whatever the upload's outcome,
    /// because UploadToCloudInternal reports nothing back. On success CloudSaveId is cleared, so
    /// the next platform login sees an empty CloudSaveId and runs the save comparison instead of
    /// returning REQUIRE_RESTART.
    /// </summary>
    private IEnumerator LogoutInternal(Action<CloudResult> callback) {
        string saveGameString = SaveGameSystem.Instance.SaveGame();

        // Set before the upload so that UploadToCloud callers are turned away while it runs.
        // UploadToCloudInternal clears the flag when it finishes.
        IsSyncInProgress = true;

        PlayerSystemSaveData playerSaveData = GetPlayerSaveData(saveGameString);
        // yield return on the nested coroutine makes the logout wait until the upload has ended.
        // An empty customCrabData keeps that field out of the request, and playerLevel 0 is sent
        // as is.
        yield return StartCoroutine(UploadToCloudInternal(PlayerSystem.Instance.CloudSaveId, saveGameString, playerSaveData.Name, playerSaveData.Cheat, string.Empty, SaveGameSystem.Instance.CurrentGameDataVersion, 0));

        Task logoutTask = ParseUser.LogOutAsync();
        if (logoutTask != null)
        {
            while (!logoutTask.IsCompleted)
            {
                yield return null;
            }
            if (logoutTask.IsFaulted || logoutTask.IsCanceled)
            {
				if (callback != null)
					callback(CloudResult.FAILED);
            }
            else
            {
                // Clearing the cloud id unties the local save from the account that has just
                // logged out.
                PlayerSystem.Instance.CloudSaveId = null;

				if (callback != null)
					callback(CloudResult.SUCCESS);
            }
        }
        else
        {
			if (callback != null)
				callback(CloudResult.FAILED);
        }
    }

    /// <summary>
    /// Only a signed-out player can take this path. It starts the registerAnonymous2 flow, which on
    /// success sets CloudSaveId and enables cloud saving without comparing saves.
    /// </summary>
    public void SignInAsAnonymous(Action<CloudResult> callback) {
        if (!IsConnectionReachable)
		{
			if (callback != null)
				callback(CloudResult.NO_INTERNET);
            return;
		}

        if (IsUserLoggedIn)
        {
			if (callback != null)
				callback(CloudResult.FAILED);
            return;
        }

		StartCoroutine(SignInAsAnonymousInternal2(callback));
    }

    /// <summary>
    /// Registers with a fresh random GUID. It expects a JSON object of string pairs holding either
    /// an "error" entry or a "sessionToken", and hands the token to LoginWithSessionTokenInternal,
    /// which reports to the same callback.
    /// </summary>
    private IEnumerator SignInAsAnonymousInternal(Action<CloudResult> callback) {
        Dictionary<string, object> requestParams = new Dictionary<string, object>();
        requestParams.Add("guid", Guid.NewGuid().ToString());

        Task<string> getTask = ParseCloud.CallFunctionAsync<string>("registerAnonymousWithSession", requestParams);

        while (!getTask.IsCompleted) {
            yield return null;
        }

        // The try covers the deserialization and the dictionary lookups. Malformed JSON, a null
        // result or a missing "sessionToken" key all end in the catch and report FAILED. yield
        // break is allowed inside a try with a catch; yield return is not.
        try {
            if (getTask.IsFaulted || getTask.IsCanceled) {
                if (callback != null) {
                    callback(CloudResult.FAILED);
                    callback = null;
                }

                yield break;
            }

            Dictionary<string, string> resultDictionary = null;
            string resultString = getTask.Result;

            resultDictionary = JsonConvert.DeserializeObject<Dictionary<string, string>>(resultString);

            // The absence of an "error" key is taken as success. The token lookup then throws if
            // "sessionToken" is missing as well, which the catch turns into FAILED.
            if (!resultDictionary.ContainsKey("error")) {
                string sessionToken = resultDictionary["sessionToken"];

                LoginWithSessionTokenInternal(sessionToken, callback);
            }
            else {
                Debug.LogWarningFormat("Cloud Code registerAnonymousWithSession failed with error : {0}", resultDictionary["error"]);

                if (callback != null) {
                    callback(CloudResult.FAILED);
                    callback = null;
                }
            }
        }
        catch (Exception) {
            if (callback != null) {
                callback(CloudResult.FAILED);
                callback = null;
            }
        }
    }

	/// <summary>
	/// The server reply carries credentials under "x" and "y", which are passed to
	/// ParseUser.LogInAsync as username and password. On success the new username becomes the
	/// save's cloud id and cloud saving is turned on directly, without the save comparison the
	/// platform logins run.
	/// </summary>
	private IEnumerator SignInAsAnonymousInternal2(Action<CloudResult> callback) {
		Task<Dictionary<string, object>> tskGetLogin = ParseCloud.CallFunctionAsync<Dictionary<string, object>>("registerAnonymous2", null);

		while (!tskGetLogin.IsCompleted)
			yield return null;
		if (tskGetLogin.IsFaulted || tskGetLogin.IsCanceled)
		{
			Debug.Log(tskGetLogin.Exception.InnerExceptions[0].Message);
			if (callback != null) {
				callback(CloudResult.FAILED);
				callback = null;
			}
			IsLoginInProgress = false;
			yield break;
		}

		// Both values are turned into strings with ToString, so a missing key throws inside the
		// coroutine rather than reporting FAILED.
		string username = tskGetLogin.Result["x"].ToString();
		string password = tskGetLogin.Result["y"].ToString();

		Task<ParseUser> tskLogin = ParseUser.LogInAsync(username, password);
		while (!tskLogin.IsCompleted)
			yield return null;
		if (tskLogin.IsFaulted || tskLogin.IsCanceled)
		{
			Debug.Log(tskLogin.Exception.InnerExceptions[0].Message);
			if (callback != null) {
				callback(CloudResult.FAILED);
				callback = null;
			}
			IsLoginInProgress = false;
			yield break;
		}


		PlayerSystem.Instance.CloudSaveId = ParseUser.CurrentUser.Username;
		MonoSingleton<CloudSaveManager>.Instance.IsCloudSaveEnabled = true;

		if (callback != null) {
			callback(CloudResult.SUCCESS);
			callback = null;
		}
		IsLoginInProgress = false;
		yield break;
	}

    /// <summary>
    /// Starts the session coroutine without waiting for it. When called from
    /// SignInAsAnonymousInternal, the calling coroutine finishes while this one is still running,
    /// and only this one reports the result.
    /// </summary>
    private void LoginWithSessionTokenInternal(string sessionToken, Action<CloudResult> callback) {
        StartCoroutine(LoginWithSessionTokenInternalCoroutine(sessionToken, callback));
    }

    /// <summary>
    /// C# does not allow yield return inside a try that has a catch. For that reason only the
    /// synchronous BecomeAsync call is wrapped, and errors inside the task surface as IsFaulted
    /// after the polling loop.
    /// </summary>
    private IEnumerator LoginWithSessionTokenInternalCoroutine(string sessionToken, Action<CloudResult> callback) {
        Task<ParseUser> task = null;

        try {
            task = ParseUser.BecomeAsync(sessionToken);
        }
        catch (Exception) {
            if (callback != null)
            {
                callback(CloudResult.FAILED);
                callback = null;
            }
            yield break;
        }

        if (task != null)
        {
            while (!task.IsCompleted)
            {
                yield return null;
            }

            if (task.IsFaulted || task.IsCanceled)
            {
                if (callback != null)
                {
                    callback(CloudResult.FAILED);
                    callback = null;
                }
                yield break;
            }

            if (callback != null) {
                callback(CloudResult.SUCCESS);
                callback = null;
            }
        }
        else {
            if (callback != null)
            {
                callback(CloudResult.FAILED);
                callback = null;
            }
        }
    }

    /// <summary>
    /// Reports nothing, and any exception from starting the login is swallowed.
    /// CompareSaveDataCoroutine uses it to renew a session that was refused, and checks the outcome
    /// only by retrying getUserData.
    /// </summary>
    private IEnumerator LoginWithUsername(string username, string password) {
        Debug.Log("LoginWithUsername");

        Task<ParseUser> task = null;

        try
        {
            task = ParseUser.LogInAsync(username, password);
        }
        catch (Exception)
        {
            yield break;
        }

        if (task != null)
        {
            while (!task.IsCompleted)
            {
                yield return null;
            }
        }
    }

    /// <summary>
    /// Guards run in order: no network gives NO_INTERNET, and an already signed-in user or a
    /// running login gives FAILED. After that the callback is stored in loginCallback and the flow
    /// continues asynchronously.
    /// </summary>
    public void LoginWithFacebook(Action<CloudResult> callback) {
        if (!IsConnectionReachable)
		{
			if (callback != null)
				callback(CloudResult.NO_INTERNET);
            return;
		}

        if (IsUserLoggedIn)
        {
			if (callback != null)
				callback(CloudResult.FAILED);
            return;
        }

        if (IsLoginInProgress)
        {
			if (callback != null)
				callback(CloudResult.FAILED);
            return;
        }

        IsLoginInProgress = true;

        if (callback != null)
            loginCallback = callback;

        // If the Facebook agent is already signed in, the flow goes straight to the server login.
        // Otherwise it waits for either the agent's OnLogin event or the 30-second timeout.
        if (!MonoSingleton<FBAgent>.Instance.isFBLogin)
        {
            // The handler is subscribed before LoginFB is called, so an OnLogin raised during
            // LoginFB is not missed. Both the event and the timeout end in FacebookLoginCallback,
            // which unsubscribes and cancels the timeout, so the first to arrive decides the
            // outcome.
            MonoSingleton<FBAgent>.Instance.OnLogin += FacebookLoginCallback;
            MonoSingleton<FBAgent>.Instance.LoginFB();
            MonoSingleton<TimeoutHelper>.Instance.SetTimeout("FacebookLoginTimeout", CONNECTION_TIMEOUT, FacebookLoginTimeoutCallback);
        }
        else
        {
            StartCoroutine(LoginWithFacebookInternal());
        }
    }

    /// <summary>
    /// A timeout is treated exactly like a failed Facebook sign-in.
    /// </summary>
    private void FacebookLoginTimeoutCallback() {
        FacebookLoginCallback(false);
    }

    /// <summary>
    /// Success requires both the event's flag and the agent's own isFBLogin state. Any other
    /// combination reports FAILED and releases IsLoginInProgress.
    /// </summary>
    private void FacebookLoginCallback(bool isLogin) {
        MonoSingleton<FBAgent>.Instance.OnLogin -= FacebookLoginCallback;
        MonoSingleton<TimeoutHelper>.Instance.CancelTimeout("FacebookLoginTimeout");

        if (isLogin && MonoSingleton<FBAgent>.Instance.isFBLogin)
        {
            StartCoroutine(LoginWithFacebookInternal());
        }
        else
        {
            if (loginCallback != null)
            {
                loginCallback(CloudResult.FAILED);
                loginCallback = null;
            }
            IsLoginInProgress = false;
        }
    }

    /// <summary>
    /// Sends the Facebook user id, the platform and the trimmed key hash to loginFacebook, and
    /// receives credentials under "x" and "y". Those are used for a normal ParseUser.LogInAsync. An
    /// empty Facebook user id fails before any server call.
    /// </summary>
    private IEnumerator LoginWithFacebookInternal() {
        if (MonoSingleton<FBAgent>.Instance.UserId == string.Empty)
        {
            if (loginCallback != null)
            {
                loginCallback(CloudResult.FAILED);
                loginCallback = null;
            }

            IsLoginInProgress = false;
            yield break;
        }

        Dictionary<string, object> paramaters = new Dictionary<string, object>();
        paramaters.Add(FACEBOOKID_KEY, MonoSingleton<FBAgent>.Instance.UserId);
		paramaters.Add("platform", MonoSingleton<GameSettings>.Instance.Platform);
        paramaters.Add("keyhash", PluginAgent.Instance.getAPKKeyHash().Trim());

        Task<Dictionary<string, object>> tskGetLogin = null;

        tskGetLogin = ParseCloud.CallFunctionAsync<Dictionary<string, object>>("loginFacebook", paramaters);

        while (!tskGetLogin.IsCompleted)
            yield return null;
        if (tskGetLogin.IsFaulted || tskGetLogin.IsCanceled)
        {
            Debug.Log (tskGetLogin.Exception.InnerExceptions[0].Message);
            if (loginCallback != null)
            {
                loginCallback(CloudResult.FAILED);
                loginCallback = null;
            }
            IsLoginInProgress = false;
            yield break;
        }

        string username = tskGetLogin.Result ["x"].ToString();
        string password = tskGetLogin.Result ["y"].ToString();

        Task<ParseUser> tskLogin = ParseUser.LogInAsync(username, password);
        while (!tskLogin.IsCompleted)
            yield return null;
        if (tskLogin.IsFaulted || tskLogin.IsCanceled)
        {
            Debug.Log(tskLogin.Exception.InnerExceptions[0].Message);
            if (loginCallback != null) {
                loginCallback (CloudResult.FAILED);
                loginCallback = null;
            }
            IsLoginInProgress = false;
            yield break;
        }


        // An empty CloudSaveId means the local save is not tied to any account, so it is adopted
        // by this account and compared with the server copy. A non-empty id means the save already
        // belongs to an account; the flow then reports REQUIRE_RESTART without comparing or
        // changing the local save.
        if (string.IsNullOrEmpty(PlayerSystem.Instance.CloudSaveId))
        {
            PlayerSystem.Instance.CloudSaveId = ParseUser.CurrentUser.Username;
            IsSyncInProgress = true;
            string saveDataString = SaveGameSystem.Instance.SaveGame();
            // yield return waits for the comparison. The lambda forwards its result to the stored
            // callback and clears both flags, so IsSyncInProgress and IsLoginInProgress are
            // released only when CompareSaveDataCoroutine calls back.
            yield return StartCoroutine(CompareSaveDataCoroutine(saveDataString, (result) => {
                if (loginCallback != null)
                {
                    loginCallback(result);
                    loginCallback = null;
                }
                IsSyncInProgress = false;
                IsLoginInProgress = false;
            }));
        }
        else
        {
            if (loginCallback != null)
            {
                loginCallback(CloudResult.REQUIRE_RESTART);
                loginCallback = null;
            }
            IsLoginInProgress = false;
        }
    }

	/// <summary>
	/// Requires a signed-in user whose account has no Facebook id yet. An account that is already
	/// linked reports FAILED here, before any Facebook sign-in is attempted.
	/// </summary>
	public void LinkWithFacebook(Action<CloudResult> callback) {
        if (!IsConnectionReachable)
		{
			if (callback != null)
				callback(CloudResult.NO_INTERNET);
            return;
		}

		if (!IsUserLoggedIn)
        {
			if (callback != null)
				callback(CloudResult.FAILED);
            return;
        }

        if (IsUserFacebookLinked)
        {
			if (callback != null)
				callback(CloudResult.FAILED);
            return;
        }
			
		if (IsLoginInProgress)
        {
			if (callback != null)
				callback(CloudResult.FAILED);
            return;
        }

        IsLoginInProgress = true;

        if (callback != null)
            linkCallback = callback;

        // Same wait-for-event-or-timeout pattern as LoginWithFacebook, but it uses its own timeout
        // key and handler, so a pending login timeout is not cancelled by a link.
        if (!MonoSingleton<FBAgent>.Instance.isFBLogin)
        {
            MonoSingleton<FBAgent>.Instance.OnLogin += FacebookLoginForLinkCallback;
            MonoSingleton<FBAgent>.Instance.LoginFB();
            MonoSingleton<TimeoutHelper>.Instance.SetTimeout("FacebookLoginForLinkTimeout", CONNECTION_TIMEOUT, FacebookLoginForLinkTimeoutCallback);
        }
        else
        {
            StartCoroutine(LinkWithFacebookInternal());
        }
    }

    private void FacebookLoginForLinkTimeoutCallback() {
        FacebookLoginForLinkCallback(false);
    }

    /// <summary>
    /// Unsubscribes and cancels its own timeout before deciding. This way only the first of the
    /// event and the timeout proceeds to LinkWithFacebookInternal.
    /// </summary>
    private void FacebookLoginForLinkCallback(bool isLogin) {
        MonoSingleton<FBAgent>.Instance.OnLogin -= FacebookLoginForLinkCallback;
        MonoSingleton<TimeoutHelper>.Instance.CancelTimeout("FacebookLoginForLinkTimeout");

        if (isLogin && MonoSingleton<FBAgent>.Instance.isFBLogin)
        {
            StartCoroutine(LinkWithFacebookInternal());
        }
        else
        {
            if (linkCallback != null)
            {
                linkCallback(CloudResult.FAILED);
                linkCallback = null;
            }
            IsLoginInProgress = false;
        }
    }

	/// <summary>
	/// Branches on the facebookId already stored on the cached user. If none is stored, it checks
	/// whether another user owns this Facebook id: if so, the accounts are merged when compatible,
	/// or ACCOUNT_ALREADY_LINKED is reported; if not, the id is linked through linkFacebook. A
	/// stored id equal to the agent's gives SUCCESS with no server call, and a different stored id
	/// gives FAILED.
	/// </summary>
	private IEnumerator LinkWithFacebookInternal() {
        if (MonoSingleton<FBAgent>.Instance.UserId == string.Empty)
        {
            if (linkCallback != null)
            {
                linkCallback(CloudResult.FAILED);
                linkCallback = null;
            }

            IsLoginInProgress = false;
            yield break;
        }

        string facebookId;
        ParseUser.CurrentUser.TryGetValue<string>(FACEBOOKID_KEY, out facebookId);
        if (string.IsNullOrEmpty(facebookId))
        {
            // Searches all users for the agent's Facebook id. FirstOrDefaultAsync yields a null
            // result when no user has it, which leads to the linkFacebook branch.
            Task<ParseUser> checkExistTask = ParseUser.Query.WhereEqualTo(FACEBOOKID_KEY, MonoSingleton<FBAgent>.Instance.UserId).FirstOrDefaultAsync();
            if (checkExistTask != null)
            {
                while (!checkExistTask.IsCompleted)
                {
                    yield return null;
                }

                if (checkExistTask.IsFaulted || checkExistTask.IsCanceled)
                {
                    Debug.Log("LinkWithFacebookInternal CheckExists Exception : " + checkExistTask.Exception.InnerExceptions[0].Message);
                    if (linkCallback != null)
                    {
                        linkCallback(CloudResult.FAILED);
                        linkCallback = null;
                    }

                    IsLoginInProgress = false;
                    yield break;
                }

                if (checkExistTask.Result != null)
                {
                    // Merging is allowed only when the two accounts have no conflicting ids for
                    // the other platforms; see CheckCanMergeAccount.
                    if (CheckCanMergeAccount(ParseUser.CurrentUser, checkExistTask.Result))
                    {
                        // MergeUser reports through the lambda, which also releases
                        // IsLoginInProgress. The yield break afterwards keeps the flow from
                        // reaching the SUCCESS report at the end of the method.
                        yield return StartCoroutine(MergeUser(ParseUser.CurrentUser, checkExistTask.Result, (result) => {
                            if (linkCallback != null)
                            {
                                linkCallback(result);
                                linkCallback = null;
                            }
                            IsLoginInProgress = false;
                        }));
                        yield break;
                    }
                    else
                    {
                        // The other account owns this Facebook id and has a conflicting platform
                        // id, so the accounts cannot be merged. FacebookLinkCompleteCallback
                        // responds to this result by switching to that account.
                        IsLoginInProgress = false;
                        if (linkCallback != null)
                        {
                            linkCallback(CloudResult.ACCOUNT_ALREADY_LINKED);
                            linkCallback = null;
                        }

                        yield break;
                    }
                }
                else
                {
                    // The id is written to the cached user first, so IsUserFacebookLinked reads
                    // true at once. The request then reads the value back from the user.
                    ParseUser.CurrentUser[FACEBOOKID_KEY] = MonoSingleton<FBAgent>.Instance.UserId;

                    Dictionary<string, object> requestParams = new Dictionary<string, object>();
                    requestParams.Add(FACEBOOKID_KEY, ParseUser.CurrentUser[FACEBOOKID_KEY]);
                    requestParams.Add("platform", MonoSingleton<GameSettings>.Instance.Platform);
                    requestParams.Add("keyhash", PluginAgent.Instance.getAPKKeyHash().Trim());
                    Task task1 = ParseCloud.CallFunctionAsync<string>("linkFacebook", requestParams);

                    if (task1 != null)
                    {
                        while (!task1.IsCompleted)
                        {
                            yield return null;
                        }

                        if (task1.IsCanceled || task1.IsFaulted)
                        {
                            Debug.Log("LinkWithFacebookInternal SaveAsync Exception : " + task1.Exception.InnerExceptions[0].Message);
                            if (linkCallback != null)
                            {
                                linkCallback(CloudResult.FAILED);
                                linkCallback = null;
                            }

                            IsLoginInProgress = false;
                            yield break;
                        }
                    }
                    else
                    {
                        if (linkCallback != null)
                        {
                            linkCallback(CloudResult.FAILED);
                            linkCallback = null;
                        }

                        IsLoginInProgress = false;
                        yield break;
                    }
                }
            }
            else
            {
                if (linkCallback != null)
                {
                    linkCallback(CloudResult.FAILED);
                    linkCallback = null;
                }

                IsLoginInProgress = false;
                yield break;
            }
        }
        else if (facebookId != MonoSingleton<FBAgent>.Instance.UserId)
        {
            if (linkCallback != null)
            {
                linkCallback(CloudResult.FAILED);
                linkCallback = null;
            }

            IsLoginInProgress = false;
            yield break;
        }


        if (linkCallback != null)
        {
            linkCallback(CloudResult.SUCCESS);
            linkCallback = null;
        }

        IsLoginInProgress = false;
	}

    /// <summary>
    /// Maps to Google Play Games only. Game Center has its own public methods, but this path and
    /// IsUserGameServiceLinked do not use them.
    /// </summary>
    public void LoginWithGameService(Action<CloudResult> callback) {
                LoginWithGooglePlayGames(callback);
    }

    public void LinkWithGameService(Action<CloudResult> callback) {
                LinkWithGooglePlayGames(callback);
    }

    /// <summary>
    /// Mirrors LoginWithFacebook with GameAgent in place of the Facebook agent. The connect call
    /// receives the callback directly, so there is no event to unsubscribe from later.
    /// </summary>
    public void LoginWithGooglePlayGames(Action<CloudResult> callback) {
        if (!IsConnectionReachable)
		{
			if (callback != null)
				callback(CloudResult.NO_INTERNET);
		    return;
		}

        if (IsUserLoggedIn)
        {
            if (callback != null)
                callback(CloudResult.FAILED);
            return;
        }

        if (IsLoginInProgress)
        {
            if (callback != null)
                callback(CloudResult.FAILED);
            return;
        }

        IsLoginInProgress = true;

        if (callback != null)
            loginCallback = callback;

        // The player must be reconnected if the agent is not signed in or reports an empty account
        // id. Both are needed for the server login.
        if (!GameAgent.Instance.isLogined() || GameAgent.Instance.getAccountId() == string.Empty)
        {
            GameAgent.Instance.connect(GooglePlayGamesLoginCallback, true);
            MonoSingleton<TimeoutHelper>.Instance.SetTimeout("GooglePlayGamesLoginTimeout", CONNECTION_TIMEOUT, GooglePlayGamesLoginTimeoutCallback);
        }
        else
        {
            StartCoroutine(LoginWithGooglePlayGamesInternal());
        }
    }

    /// <summary>
    /// The timeout reuses the normal callback with GSCode.TIME_OUT, which fails the NOERROR check.
    /// </summary>
    private void GooglePlayGamesLoginTimeoutCallback() {
        GooglePlayGamesLoginCallback(GSCode.TIME_OUT);
    }

    /// <summary>
    /// The timeout is cancelled first. Success requires NOERROR, a signed-in agent and a non-empty
    /// account id; anything else reports FAILED and frees IsLoginInProgress.
    /// </summary>
    private void GooglePlayGamesLoginCallback(GSCode loginResult) {
        MonoSingleton<TimeoutHelper>.Instance.CancelTimeout("GooglePlayGamesLoginTimeout");

        if (loginResult == GSCode.NOERROR && GameAgent.Instance.isLogined() && GameAgent.Instance.getAccountId() != string.Empty)
        {
            StartCoroutine(LoginWithGooglePlayGamesInternal());
        }
        else
        {
            if (loginCallback != null)
            {
                loginCallback(CloudResult.FAILED);
                loginCallback = null;
            }
            IsLoginInProgress = false;
        }
    }

    /// <summary>
    /// Same sequence as LoginWithFacebookInternal. The Google Play account id, platform and key
    /// hash go to loginGooglePlay, then the returned "x"/"y" credentials are used to log in. The
    /// same CloudSaveId test then chooses between comparing saves and reporting REQUIRE_RESTART.
    /// </summary>
    private IEnumerator LoginWithGooglePlayGamesInternal() {
        if (GameAgent.Instance.getAccountId() == string.Empty)
        {
            if (loginCallback != null)
            {
                loginCallback(CloudResult.FAILED);
                loginCallback = null;
            }

            IsLoginInProgress = false;
            yield break;
        }

        Dictionary<string, object> paramaters = new Dictionary<string, object>();
        paramaters.Add(GOOGLEPLAYID_KEY, GameAgent.Instance.getAccountId());
		paramaters.Add("platform", MonoSingleton<GameSettings>.Instance.Platform);
        paramaters.Add("keyhash", PluginAgent.Instance.getAPKKeyHash().Trim());

        Task<Dictionary<string, object>> tskGetLogin = null;

        tskGetLogin = ParseCloud.CallFunctionAsync<Dictionary<string, object>>("loginGooglePlay", paramaters);

        while (!tskGetLogin.IsCompleted)
            yield return null;
        if (tskGetLogin.IsFaulted || tskGetLogin.IsCanceled)
        {
            Debug.Log(tskGetLogin.Exception.InnerExceptions[0].Message);
            if (loginCallback != null)
            {
                loginCallback(CloudResult.FAILED);
                loginCallback = null;
            }
            IsLoginInProgress = false;
            yield break;
        }

        string username = tskGetLogin.Result ["x"].ToString();
        string password = tskGetLogin.Result ["y"].ToString();

        Task<ParseUser> tskLogin = ParseUser.LogInAsync(username, password);
        while (!tskLogin.IsCompleted)
            yield return null;
        if (tskLogin.IsFaulted || tskLogin.IsCanceled)
        {
            if (loginCallback != null)
            {
                loginCallback(CloudResult.FAILED);
                loginCallback = null;
            }
            IsLoginInProgress = false;
            yield break;
        }


        // Same decision as in the Facebook login: with no cloud id, the local save is adopted by
        // this account and compared with the server copy.
        if (string.IsNullOrEmpty(PlayerSystem.Instance.CloudSaveId))
        {
            PlayerSystem.Instance.CloudSaveId = ParseUser.CurrentUser.Username;
            IsSyncInProgress = true;
            string saveDataString = SaveGameSystem.Instance.SaveGame();
            yield return StartCoroutine(CompareSaveDataCoroutine(saveDataString, (result) => {
                if (loginCallback != null)
                {
                    loginCallback(result);
                    loginCallback = null;
                }
                IsSyncInProgress = false;
                IsLoginInProgress = false;
            }));
        }
        else
        {
            if (loginCallback != null)
            {
                loginCallback(CloudResult.REQUIRE_RESTART);
                loginCallback = null;
            }
            IsLoginInProgress = false;
        }
    }

    /// <summary>
    /// Unlike LinkWithFacebook, this does not reject an account that already has a Google Play id.
    /// LinkWithGooglePlayGamesInternal sorts out the matching and mismatching cases instead.
    /// </summary>
    public void LinkWithGooglePlayGames(Action<CloudResult> callback) {
        if (!IsConnectionReachable)
		{
			if (callback != null)
				callback(CloudResult.NO_INTERNET);
            return;
		}

        if (!IsUserLoggedIn)
        {
            if (callback != null)
                callback(CloudResult.FAILED);
            return;
        }

        if (IsLoginInProgress)
        {
            if (callback != null)
                callback(CloudResult.FAILED);
            return;
        }

        IsLoginInProgress = true;

        if (callback != null)
            linkCallback = callback;

        if (!GameAgent.Instance.isLogined() || GameAgent.Instance.getAccountId() == string.Empty)
        {
            GameAgent.Instance.connect(GooglePlayGamesLinkCallback, true);
            MonoSingleton<TimeoutHelper>.Instance.SetTimeout("GooglePlayGamesLinkTimeout", CONNECTION_TIMEOUT, GooglePlayGamesLinkTimeoutCallback);
        }
        else
        {
            StartCoroutine(LinkWithGooglePlayGamesInternal());
        }
    }

    private void GooglePlayGamesLinkTimeoutCallback() {
        GooglePlayGamesLinkCallback(GSCode.TIME_OUT);
    }

    private void GooglePlayGamesLinkCallback(GSCode loginResult) {
        MonoSingleton<TimeoutHelper>.Instance.CancelTimeout("GooglePlayGamesLinkTimeout");

        if (loginResult == GSCode.NOERROR && GameAgent.Instance.isLogined() && GameAgent.Instance.getAccountId() != string.Empty)
        {
            StartCoroutine(LinkWithGooglePlayGamesInternal());
        }
        else
        {
            if (linkCallback != null)
            {
                linkCallback(CloudResult.FAILED);
                linkCallback = null;
            }
            IsLoginInProgress = false;
        }
    }

    /// <summary>
    /// Same three-way branch as LinkWithFacebookInternal, keyed on googlePlayId. A stored id that
    /// differs from the device account reports ACCOUNT_ALREADY_LINKED, which LinkCompleteCallback
    /// turns into a logout and a fresh game service login.
    /// </summary>
    private IEnumerator LinkWithGooglePlayGamesInternal() {
        if (GameAgent.Instance.getAccountId() == string.Empty)
        {
            if (linkCallback != null)
            {
                linkCallback(CloudResult.FAILED);
                linkCallback = null;
            }

            IsLoginInProgress = false;
            yield break;
        }

        string googlePlayId;
        ParseUser.CurrentUser.TryGetValue<string>(GOOGLEPLAYID_KEY, out googlePlayId);
        if (string.IsNullOrEmpty(googlePlayId))
        {
            // Searches all users for the device's Google Play account id. A null result means no
            // other account has claimed it.
            Task<ParseUser> checkExistTask = ParseUser.Query.WhereEqualTo(GOOGLEPLAYID_KEY, GameAgent.Instance.getAccountId()).FirstOrDefaultAsync();
            if (checkExistTask != null)
            {
                while (!checkExistTask.IsCompleted)
                {
                    yield return null;
                }

                if (checkExistTask.IsFaulted || checkExistTask.IsCanceled)
                {
                    Debug.Log("LinkWithGooglePlayGamesInternal CheckExists Exception : " + checkExistTask.Exception.InnerExceptions[0].Message);
                    if (linkCallback != null)
                    {
                        linkCallback(CloudResult.FAILED);
                        linkCallback = null;
                    }

                    IsLoginInProgress = false;
                    yield break;
                }

                if (checkExistTask.Result != null)
                {
                    if (CheckCanMergeAccount(ParseUser.CurrentUser, checkExistTask.Result))
                    {
                        // As in the Facebook flow, the merge result goes to linkCallback through
                        // the lambda, and the yield break skips the final SUCCESS block.
                        yield return StartCoroutine(MergeUser(ParseUser.CurrentUser, checkExistTask.Result, (result) => {
                            if (linkCallback != null)
                            {
                                linkCallback(result);
                                linkCallback = null;
                            }
                            IsLoginInProgress = false;
                        }));
                        yield break;
                    }
                    else
                    {
                        if (linkCallback != null)
                        {
                            linkCallback(CloudResult.ACCOUNT_ALREADY_LINKED);
                            linkCallback = null;
                        }

                        IsLoginInProgress = false;
                        yield break;
                    }
                }
                else
                {
                    // Stored on the cached user before the call, so IsUserGameServiceLinked and
                    // UserGameServiceId reflect the new link immediately.
                    ParseUser.CurrentUser[GOOGLEPLAYID_KEY] = GameAgent.Instance.getAccountId();

                    Dictionary<string, object> requestParams = new Dictionary<string, object>();
                    requestParams.Add(GOOGLEPLAYID_KEY, ParseUser.CurrentUser[GOOGLEPLAYID_KEY]);
                    requestParams.Add("platform", MonoSingleton<GameSettings>.Instance.Platform);
                    requestParams.Add("keyhash", PluginAgent.Instance.getAPKKeyHash().Trim());
                    Task task1 = ParseCloud.CallFunctionAsync<string>("linkGooglePlay", requestParams);

                    if (task1 != null)
                    {
                        while (!task1.IsCompleted)
                        {
                            yield return null;
                        }

                        if (task1.IsCanceled || task1.IsFaulted)
                        {
                            Debug.Log("LinkWithGooglePlayGamesInternal SaveAsync Exception : " + task1.Exception.InnerExceptions[0].Message);
                            if (linkCallback != null)
                            {
                                linkCallback(CloudResult.FAILED);
                                linkCallback = null;
                            }

                            IsLoginInProgress = false;
                            yield break;
                        }
                    }
                    else
                    {
                        if (linkCallback != null)
                        {
                            linkCallback(CloudResult.FAILED);
                            linkCallback = null;
                        }

                        IsLoginInProgress = false;
                        yield break;
                    }
                }
            }
            else
            {
                if (linkCallback != null)
                {
                    linkCallback(CloudResult.FAILED);
                    linkCallback = null;
                }

                IsLoginInProgress = false;
                yield break;
            }
        }
        else if (googlePlayId != GameAgent.Instance.getAccountId())
        {
            if (linkCallback != null)
            {
                linkCallback(CloudResult.ACCOUNT_ALREADY_LINKED);
                linkCallback = null;
            }

            IsLoginInProgress = false;
            yield break;
        }


        if (linkCallback != null)
        {
            linkCallback(CloudResult.SUCCESS);
            linkCallback = null;
        }

        IsLoginInProgress = false;
    }

	/// <summary>
	/// Same structure as the Google Play login and the same GameAgent connection, but it uses its
	/// own timeout key and the loginGameCenter function.
	/// </summary>
	public void LoginWithGameCenter(Action<CloudResult> callback) {
        if (!IsConnectionReachable)
		{
			if (callback != null)
				callback(CloudResult.NO_INTERNET);
            return;
		}

        if (IsUserLoggedIn)
        {
            if (callback != null)
                callback(CloudResult.FAILED);
            return;
        }

        if (IsLoginInProgress)
        {
            if (callback != null)
                callback(CloudResult.FAILED);
            return;
        }

        IsLoginInProgress = true;

        if (callback != null)
            loginCallback = callback;

        if (!GameAgent.Instance.isLogined() || GameAgent.Instance.getAccountId() == string.Empty)
        {
            GameAgent.Instance.connect(GameCenterLoginCallback, true);
            MonoSingleton<TimeoutHelper>.Instance.SetTimeout("GameCenterLoginTimeout", CONNECTION_TIMEOUT, GameCenterLoginTimeoutCallback);
        }
        else
        {
            StartCoroutine(LoginWithGameCenterInternal());
        }
    }

    private void GameCenterLoginTimeoutCallback() {
        GameCenterLoginCallback(GSCode.TIME_OUT);
    }

    private void GameCenterLoginCallback(GSCode loginResult) {
        MonoSingleton<TimeoutHelper>.Instance.CancelTimeout("GameCenterLoginTimeout");

        if (loginResult == GSCode.NOERROR && GameAgent.Instance.isLogined() && GameAgent.Instance.getAccountId() != string.Empty)
        {
            StartCoroutine(LoginWithGameCenterInternal());
        }
        else
        {
            if (loginCallback != null)
            {
                loginCallback(CloudResult.FAILED);
                loginCallback = null;
            }
            IsLoginInProgress = false;
        }
    }

    private IEnumerator LoginWithGameCenterInternal() {
        if (GameAgent.Instance.getAccountId() == string.Empty)
        {
            if (loginCallback != null)
            {
                loginCallback(CloudResult.FAILED);
                loginCallback = null;
            }

            IsLoginInProgress = false;
            yield break;
        }

        // Only the Game Center id is sent; there is no platform or key hash, unlike the other two
        // login functions. The indexer has the same effect as Add on this new dictionary.
        Dictionary<string, object> paramaters = new Dictionary<string, object>();
        paramaters[GAMECENTERID_KEY] = GameAgent.Instance.getAccountId();

        Task<Dictionary<string, object>> tskGetLogin = null;

        tskGetLogin = ParseCloud.CallFunctionAsync<Dictionary<string, object>>("loginGameCenter", paramaters);

        while (!tskGetLogin.IsCompleted)
            yield return null;
        if (tskGetLogin.IsFaulted || tskGetLogin.IsCanceled)
        {
            Debug.Log(tskGetLogin.Exception.InnerExceptions[0].Message);
            if (loginCallback != null)
            {
                loginCallback(CloudResult.FAILED);
                loginCallback = null;
            }
            IsLoginInProgress = false;
            yield break;
        }

        // As in the other logins, the reply's "x" and "y" entries are passed to LogInAsync as
        // username and password.
        string username = tskGetLogin.Result ["x"].ToString();
        string password = tskGetLogin.Result ["y"].ToString();

        Task<ParseUser> tskLogin = ParseUser.LogInAsync(username, password);
        while (!tskLogin.IsCompleted)
            yield return null;
        if (tskLogin.IsFaulted || tskLogin.IsCanceled)
        {
            Debug.Log(tskLogin.Exception.InnerExceptions[0].Message);
            if (loginCallback != null)
            {
                loginCallback(CloudResult.FAILED);
                loginCallback = null;
            }
            IsLoginInProgress = false;
            yield break;
        }


        // Same adopt-or-restart decision as the Facebook and Google Play logins.
        if (string.IsNullOrEmpty(PlayerSystem.Instance.CloudSaveId))
        {
            PlayerSystem.Instance.CloudSaveId = ParseUser.CurrentUser.Username;
            IsSyncInProgress = true;
            string saveDataString = SaveGameSystem.Instance.SaveGame();
            yield return StartCoroutine(CompareSaveDataCoroutine(saveDataString, (result) => {
                if (loginCallback != null)
                {
                    loginCallback(result);
                    loginCallback = null;
                }
                IsSyncInProgress = false;
                IsLoginInProgress = false;
            }));
        }
        else
        {
            if (loginCallback != null)
            {
                loginCallback(CloudResult.REQUIRE_RESTART);
                loginCallback = null;
            }
            IsLoginInProgress = false;
        }
    }

    /// <summary>
    /// Same guards as LinkWithGooglePlayGames. An already linked Game Center id is sorted out in
    /// LinkWithGameCenterInternal.
    /// </summary>
    public void LinkWithGameCenter(Action<CloudResult> callback) {
        if (!IsConnectionReachable)
		{
			if (callback != null)
				callback(CloudResult.NO_INTERNET);
            return;
		}

        if (!IsUserLoggedIn)
        {
            if (callback != null)
                callback(CloudResult.FAILED);
            return;
        }

        if (IsLoginInProgress)
        {
            if (callback != null)
                callback(CloudResult.FAILED);
            return;
        }

        IsLoginInProgress = true;

        if (callback != null)
            linkCallback = callback;

        if (!GameAgent.Instance.isLogined() || GameAgent.Instance.getAccountId() == string.Empty)
        {
            GameAgent.Instance.connect(GameCenterLinkCallback, true);
            MonoSingleton<TimeoutHelper>.Instance.SetTimeout("GameCenterLinkTimeout", CONNECTION_TIMEOUT, GameCenterLinkTimeoutCallback);
        }
        else
        {
            StartCoroutine(LinkWithGameCenterInternal());
        }
    }

    private void GameCenterLinkTimeoutCallback() {
        GameCenterLinkCallback(GSCode.TIME_OUT);
    }

    private void GameCenterLinkCallback(GSCode loginResult) {
        MonoSingleton<TimeoutHelper>.Instance.CancelTimeout("GameCenterLinkTimeout");

        if (loginResult == GSCode.NOERROR && GameAgent.Instance.isLogined() && GameAgent.Instance.getAccountId() != string.Empty)
        {
            StartCoroutine(LinkWithGameCenterInternal());
        }
        else
        {
            if (linkCallback != null)
            {
                linkCallback(CloudResult.FAILED);
                linkCallback = null;
            }
            IsLoginInProgress = false;
        }
    }

    /// <summary>
    /// Same three-way branch as the other link flows, keyed on gameCenterId. linkGameCenter
    /// receives only the id, with no platform or key hash parameters.
    /// </summary>
    private IEnumerator LinkWithGameCenterInternal() {
        if (GameAgent.Instance.getAccountId() == string.Empty)
        {
            if (linkCallback != null)
            {
                linkCallback(CloudResult.FAILED);
                linkCallback = null;
            }

            IsLoginInProgress = false;
            yield break;
        }

        string gameCenterId;
        ParseUser.CurrentUser.TryGetValue<string>(GAMECENTERID_KEY, out gameCenterId);
        if (string.IsNullOrEmpty(gameCenterId))
        {
            // Searches all users for this Game Center id. A non-null result leads to the merge
            // check.
            Task<ParseUser> checkExistTask = ParseUser.Query.WhereEqualTo(GAMECENTERID_KEY, GameAgent.Instance.getAccountId()).FirstOrDefaultAsync();
            if (checkExistTask != null)
            {
                while (!checkExistTask.IsCompleted)
                {
                    yield return null;
                }

                if (checkExistTask.IsFaulted || checkExistTask.IsCanceled)
                {
                    Debug.Log("LinkWithGameCenterInternal CheckExists Exception : " + checkExistTask.Exception.InnerExceptions[0].Message);
                    if (linkCallback != null)
                    {
                        linkCallback(CloudResult.FAILED);
                        linkCallback = null;
                    }

                    IsLoginInProgress = false;
                    yield break;
                }

                if (checkExistTask.Result != null)
                {
                    if (CheckCanMergeAccount(ParseUser.CurrentUser, checkExistTask.Result))
                    {
                        yield return StartCoroutine(MergeUser(ParseUser.CurrentUser, checkExistTask.Result, (result) => {
                            if (linkCallback != null)
                            {
                                linkCallback(result);
                                linkCallback = null;
                            }
                            IsLoginInProgress = false;
                        }));
                        yield break;
                    }
                    else
                    {
                        if (linkCallback != null)
                        {
                            linkCallback(CloudResult.ACCOUNT_ALREADY_LINKED);
                            linkCallback = null;
                        }

                        IsLoginInProgress = false;
                        yield break;
                    }
                }
                else
                {
                    // Set on the cached user before linkGameCenter, so IsUserGameCenterLinked
                    // reads true during and after the call.
                    ParseUser.CurrentUser[GAMECENTERID_KEY] = GameAgent.Instance.getAccountId();

                    Dictionary<string, object> requestParams = new Dictionary<string, object>();
                    requestParams.Add(GAMECENTERID_KEY, ParseUser.CurrentUser[GAMECENTERID_KEY]);
                    Task task1 = ParseCloud.CallFunctionAsync<string>("linkGameCenter", requestParams);

                    if (task1 != null)
                    {
                        while (!task1.IsCompleted)
                        {
                            yield return null;
                        }

                        if (task1.IsCanceled || task1.IsFaulted)
                        {
                            Debug.Log("LinkWithGameCenterInternal SaveAsync Exception : " + task1.Exception.InnerExceptions[0].Message);
                            if (linkCallback != null)
                            {
                                linkCallback(CloudResult.FAILED);
                                linkCallback = null;
                            }

                            IsLoginInProgress = false;
                            yield break;
                        }
                    }
                    else
                    {
                        if (linkCallback != null)
                        {
                            linkCallback(CloudResult.FAILED);
                            linkCallback = null;
                        }

                        IsLoginInProgress = false;
                        yield break;
                    }
                }
            }
            else
            {
                if (linkCallback != null)
                {
                    linkCallback(CloudResult.FAILED);
                    linkCallback = null;
                }

                IsLoginInProgress = false;
                yield break;
            }
        }
        else if (gameCenterId != GameAgent.Instance.getAccountId())
        {
            if (linkCallback != null)
            {
                linkCallback(CloudResult.ACCOUNT_ALREADY_LINKED);
                linkCallback = null;
            }

            IsLoginInProgress = false;
            yield break;
        }


        if (linkCallback != null)
        {
            linkCallback(CloudResult.SUCCESS);
            linkCallback = null;
        }

        IsLoginInProgress = false;
    }

    /// <summary>
    /// Fetches the server copy with getUserData, refreshes the cached user's fields from it, and
    /// then decides which save wins. On an InvalidSessionToken error it logs in again with the
    /// username and the cached user's "duplicateP" value and retries once. Every path that ends in
    /// a result uses the callback when one is supplied.
    /// </summary>
    private IEnumerator CompareSaveDataCoroutine(string currentSaveDataString, Action<CloudResult> callback = null) {
        Task<string> getTask = ParseCloud.CallFunctionAsync<string>("getUserData", null);
        // 30 / 3 gives a 10-second limit. The wait loop below stops when either the task completes
        // or this timeout is reached.
        Timeout timeout = TimeoutHelper.CreateTimeout(CONNECTION_TIMEOUT/3);

        while (!getTask.IsCompleted && !timeout.HasReached) {
            yield return null;
        }

        // A timeout reports FAILED without looking at the task. A fault or cancellation is
        // examined only when the timeout has not been reached.
        if (getTask.IsFaulted || getTask.IsCanceled || timeout.HasReached) {
            if (!timeout.HasReached) {
                // Only an InvalidSessionToken ParseException leads to the retry. Any other error
                // code reports FAILED.
                var ex = getTask.Exception.InnerExceptions[0] as ParseException;

                if (ex.Code == ParseException.ErrorCode.InvalidSessionToken) {
                    // LoginWithUsername returns nothing, so the second getUserData call below is
                    // the only test of whether the renewed login worked.
                    yield return StartCoroutine(LoginWithUsername(ParseUser.CurrentUser.Username, ParseUser.CurrentUser.Get<string>("duplicateP")));

                    getTask = ParseCloud.CallFunctionAsync<string>("getUserData", null);

                    // The retry gets a fresh 10-second timeout. A failure this time is final.
                    timeout = TimeoutHelper.CreateTimeout(CONNECTION_TIMEOUT/3);

                    while (!getTask.IsCompleted && !timeout.HasReached) {
                        yield return null;
                    }

                    if (getTask.IsFaulted || getTask.IsCanceled || timeout.HasReached) {
                        if (callback != null)
                            callback(CloudResult.FAILED);
                        yield break;
                    }
                }
                else {
                    if (callback != null)
                        callback(CloudResult.FAILED);
                    yield break;
                }
            }
            else {
                if (callback != null)
                    callback(CloudResult.FAILED);
                yield break;
            }
        }

        // The server result is an encrypted string that SecureUtils turns into a dictionary of
        // fields.
        Dictionary<string, object> resultDictionary = SecureUtils.DecryptDictionary(getTask.Result);

        ParseUser user = ParseUser.CurrentUser;
        // A key the server leaves out is written as null, not skipped. This clears a stale cached
        // value such as a removed link id or mergeToUser pointer, and the Is...Linked properties
        // then read false.
        user["gameData"] = resultDictionary.ContainsKey("gameData") ? resultDictionary["gameData"] : null;
        user["mergeToUser"] = resultDictionary.ContainsKey("mergeToUser") ? resultDictionary["mergeToUser"] : null;
        user[FACEBOOKID_KEY] = resultDictionary.ContainsKey(FACEBOOKID_KEY) ? resultDictionary[FACEBOOKID_KEY] : null;
        user[GAMECENTERID_KEY] = resultDictionary.ContainsKey(GAMECENTERID_KEY) ? resultDictionary[GAMECENTERID_KEY] : null;
        user[GOOGLEPLAYID_KEY] = resultDictionary.ContainsKey(GOOGLEPLAYID_KEY) ? resultDictionary[GOOGLEPLAYID_KEY] : null;
        user["isCheaterServer"] = resultDictionary.ContainsKey("isCheaterServer") ? resultDictionary["isCheaterServer"] : null;

        string serverSaveDataString = user.Get<string>("gameData");
        ParseUser mergeToUser = user.Get<ParseUser>("mergeToUser");

        // Compare Save Data
        PlayerSystemSaveData currentPlayerSaveData = GetPlayerSaveData(currentSaveDataString);
        // Cases are checked in order. A mergeToUser pointer reports ACCOUNT_INVALID_MERGED. A
        // local save owned by another cloud id takes the server copy, an empty server copy uploads
        // the local save, and an empty local save takes the server copy. Otherwise CompareSaveData
        // picks a side. For example, local with 120 relics and server with 150 makes
        // CompareSaveData(local, server) false, so the server save is written locally and
        // REQUIRE_RESTART is reported.
        if (mergeToUser != null) {
            if (callback != null) {
                callback(CloudResult.ACCOUNT_INVALID_MERGED);
                yield break;
            }
        }
        else if (currentPlayerSaveData.CloudId != user.Username && !string.IsNullOrEmpty(currentPlayerSaveData.CloudId)) {
            if (string.IsNullOrEmpty(serverSaveDataString))
                serverSaveDataString = string.Empty;
            
            user["gameData"] = serverSaveDataString;
            SaveGameSystem.Instance.SetSaveData(serverSaveDataString);

            if (callback != null) {
                callback(CloudResult.REQUIRE_RESTART);
                yield break;
            }
        }
        else if (string.IsNullOrEmpty(serverSaveDataString)) {
            // Upload local save data
            StartCoroutine(UploadToCloudInternal(currentPlayerSaveData.CloudId, currentSaveDataString, currentPlayerSaveData.Name, currentPlayerSaveData.Cheat, string.Empty, 0, 0));
        }
        else if (string.IsNullOrEmpty(currentSaveDataString)) {
            // No local save but a server save: the server copy is written into SaveGameSystem, and
            // the game must restart to load it.
            user["gameData"] = serverSaveDataString;
            SaveGameSystem.Instance.SetSaveData(serverSaveDataString);

            if (callback != null) {
                callback(CloudResult.REQUIRE_RESTART);
                yield break;
            }
        }
        else {
            // The server player data is only needed for its timestamp, which decides whether a
            // winning local save gets uploaded.
            PlayerSystemSaveData serverPlayerSaveData = GetPlayerSaveData(serverSaveDataString);

            bool haveToUseServerData = false;
            // CompareSaveData(local, server) is true when the local save should be kept, so its
            // negation means the server copy wins.
            haveToUseServerData = !CompareSaveData(currentSaveDataString, serverSaveDataString);

            if (haveToUseServerData) {
                user["gameData"] = serverSaveDataString;
                SaveGameSystem.Instance.SetSaveData(serverSaveDataString);

                if (callback != null) {
                    callback(CloudResult.REQUIRE_RESTART);
                    yield break;
                }
            }
            else {
                // When the local save wins, it is uploaded only if the server timestamp is
                // earlier. An equal or later server timestamp leaves both copies as they are. The
                // upload is started without waiting, with version 0, so saveDataVersion is not
                // sent.
                if (serverPlayerSaveData.Timestamp.CompareTo(currentPlayerSaveData.Timestamp) < 0) {
                    // Upload local save data
                    StartCoroutine(UploadToCloudInternal(currentPlayerSaveData.CloudId, currentSaveDataString, currentPlayerSaveData.Name, currentPlayerSaveData.Cheat, string.Empty, 0, 0));
                }
            }
        }

		#pragma warning disable 4014
        ParseCloud.CallFunctionAsync<Dictionary<string, object>>("extendSessionToken", null);

        // Reached when the local save is kept, whether or not an upload was started above.
        if (callback != null)
            callback(CloudResult.SUCCESS);
    }

    /// <summary>
    /// The save string is a JSON object whose values are strings. "VERSION" holds a JSON-encoded
    /// int, and "Player" holds the player section, parsed by PlayerSystem for that version. An
    /// empty string gives a default PlayerSystemSaveData, while a missing key throws
    /// KeyNotFoundException.
    /// </summary>
    private PlayerSystemSaveData GetPlayerSaveData(string saveDataString) {
        if (string.IsNullOrEmpty(saveDataString))
            return new PlayerSystemSaveData();

        Dictionary<string, string> dictionary = JsonConvert.DeserializeObject<Dictionary<string, string>>(saveDataString);
        int playerSaveVersion = JsonConvert.DeserializeObject<int>(dictionary["VERSION"]);
        PlayerSystemSaveData playerSaveData = PlayerSystem.ParseSaveData(playerSaveVersion, dictionary["Player"]);

        return playerSaveData;
    }

	/// <summary>
	/// Reads the "Statistics" section of the same JSON layout. Empty input gives a default
	/// StatisticsSaveData, and a missing key throws.
	/// </summary>
	private StatisticsSaveData GetStatisticsData(string saveDataString) {
		if (string.IsNullOrEmpty(saveDataString))
			return new StatisticsSaveData();

		Dictionary<string, string> dictionary = JsonConvert.DeserializeObject<Dictionary<string, string>>(saveDataString);
		StatisticsSaveData statisticsData = JsonConvert.DeserializeObject<StatisticsSaveData>(dictionary["Statistics"]);

		return statisticsData;
	}

    /// <summary>
    /// Needs a connection, a signed-in user and cloud saving enabled. If any is missing it returns
    /// without calling back.
    /// </summary>
    public void GetUserGifts(Action<string, int> callback) {
        if (!IsConnectionReachable)
            return;
        
        if (!IsUserLoggedIn)
            return;
        
        if (!IsCloudSaveEnabled)
            return;
        
        StartCoroutine(GetUserGiftsInternal(callback));
    }

    /// <summary>
    /// Fetches at most one unclaimed UserGifts row for the current user per call. The row is marked
    /// claimed and saved before its giftData is handed to the callback, so a failed save skips the
    /// callback and leaves the gift unclaimed on the server for a later call.
    /// </summary>
    private IEnumerator GetUserGiftsInternal(Action<string, int> callback) {
		ParseQuery<ParseObject> query = ParseObject.GetQuery("UserGifts")
			.WhereEqualTo ("user", ParseUser.CurrentUser)
			.WhereEqualTo("claimed", false);
		Task<ParseObject> task = query.FirstOrDefaultAsync();
		while (!task.IsCompleted)
			yield return null;
		if (task.IsFaulted || task.IsCanceled)
		{
			Debug.LogWarning("GetUserGiftsInternal Get Error " + task.Exception.InnerExceptions[0].Message);
			yield break;
		}
		if (task.Result != null) {
			string giftData = task.Result.Get<string>("giftData");
			int messageType = 1;
			// The claimed flag is set before messageType is read. Both come from the same fetched
			// object, and the save sends only what is stored on it.
			task.Result["claimed"] = true;
			task.Result.TryGetValue<int>("messageType", out messageType);
			Task saveTask = task.Result.SaveAsync();
			while (!saveTask.IsCompleted)
				yield return null;
			if (saveTask.IsFaulted || saveTask.IsCanceled)
			{
				Debug.LogWarning("GetUserGiftsInternal Delete Error " + (saveTask.Exception != null ? saveTask.Exception.InnerExceptions[0].Message : string.Empty));
				yield break;
			}
			callback(giftData, messageType);
		}
    }

    /// <summary>
    /// Only needs a connection. Server gifts are requested by date and language, not by the
    /// signed-in user.
    /// </summary>
    public void GetServerGifts(Action<List<ServerGiftData>> callback) {
        if (!IsConnectionReachable)
            return;
        
        StartCoroutine(GetServerGiftsInternal(callback));
    }

    /// <summary>
    /// Sends the last gift check time as a Unix value, plus the current language code, in encrypted
    /// form. A result of "0" or an empty array leaves the callback uncalled, so callers get a list
    /// only when at least one gift exists.
    /// </summary>
    private IEnumerator GetServerGiftsInternal(Action<List<ServerGiftData>> callback) {
        string languageCode = Language.CurrentLanguage().ToString();
        Dictionary<string, object> requestParams = new Dictionary<string, object> ();
        requestParams.Add ("lastCheckedDateInUnix", PlayerSystem.Instance.LastGiftCheckDate.ToUnix());
        requestParams.Add ("languageCode", languageCode);
        Task<string> getGiftsTask = ParseCloud.CallFunctionAsync<string> ("getServerGifts", SecureUtils.EncryptCloudCodeParams(requestParams));
        if (getGiftsTask != null)
        {
            while (!getGiftsTask.IsCompleted)
            {
                yield return null;
            }
            if (getGiftsTask.IsFaulted || getGiftsTask.IsCanceled)
            {
                Debug.Log("GetServerGiftsInternal Exception : " + getGiftsTask.Exception.InnerExceptions[0].Message);
            }
            else if (getGiftsTask.Result != "0")
            {
                Dictionary<string, object>[] parseResults = SecureUtils.DecryptAndDeserialize<Dictionary<string, object>[]>(getGiftsTask.Result);
                if (parseResults.Length > 0)
                {
                    List<ServerGiftData> giftDataList = new List<ServerGiftData>();
                    for (int i = 0; i < parseResults.Length; i++)
                    {
                        string giftLanguageCode = string.Empty;
                        // The message key is "message" followed by the language code string, with
                        // "messageEN" as the fallback. A gift with neither key throws, and that
                        // ends the coroutine before the callback.
                        if (parseResults[i].ContainsKey("message" + languageCode))
                            giftLanguageCode = parseResults[i]["message" + languageCode].ToString();
                        else
                            giftLanguageCode = parseResults[i]["messageEN"].ToString();
						ServerGiftData data = new ServerGiftData();
						data.id = parseResults[i]["objectId"].ToString();
						// startDate arrives as a JSON object whose "iso" entry holds the date
						// string. Convert.ToDateTime parses it using the current culture.
						Newtonsoft.Json.Linq.JObject giftDate = (Newtonsoft.Json.Linq.JObject)parseResults[i]["startDate"];
						data.giftDate = Convert.ToDateTime(giftDate["iso"].ToString());
						data.message = giftLanguageCode;
						data.giftDataList = JsonConvert.DeserializeObject<List<GiftData>>(parseResults[i]["giftData"].ToString());
						giftDataList.Add(data);
                    }
					if (callback != null)
						callback(giftDataList);
                }
            }
        }
    }

    /// <summary>
    /// Checks Google Play, Game Center and Facebook ids in turn. Merging is refused only when both
    /// users have a non-empty value for the same key and the values differ; a missing or empty
    /// value on either side passes. For example, googlePlayId "A" on both users with facebookId set
    /// on only one gives true, while gameCenterId "C" against "D" gives false.
    /// </summary>
    private bool CheckCanMergeAccount(ParseUser user1, ParseUser user2) {
        string user1_gpid, user2_gpid;
        if (user1.TryGetValue<string>(GOOGLEPLAYID_KEY, out user1_gpid) && user2.TryGetValue<string>(GOOGLEPLAYID_KEY, out user2_gpid))
        {
            if (!string.IsNullOrEmpty(user1_gpid) && !string.IsNullOrEmpty(user2_gpid) && user1_gpid != user2_gpid)
                return false;
        }
        string user1_gcid, user2_gcid;
        if (user1.TryGetValue<string>(GAMECENTERID_KEY, out user1_gcid) && user2.TryGetValue<string>(GAMECENTERID_KEY, out user2_gcid))
        {
            if (!string.IsNullOrEmpty(user1_gcid) && !string.IsNullOrEmpty(user2_gcid) && user1_gcid != user2_gcid)
                return false;
        }
        string user1_fbid, user2_fbid;
        if (user1.TryGetValue<string>(FACEBOOKID_KEY, out user1_fbid) && user2.TryGetValue<string>(FACEBOOKID_KEY, out user2_fbid))
        {
            if (!string.IsNullOrEmpty(user1_fbid) && !string.IsNullOrEmpty(user2_fbid) && user1_fbid != user2_fbid)
                return false;
        }

        return true;
    }

	/// <summary>
	/// Returns true when the primary save should be kept over the secondary. An empty primary gives
	/// false and an empty secondary gives true, before any parsing. Otherwise more accumulated
	/// relics wins, then a higher distance, then a later player timestamp, and a full tie keeps the
	/// primary. For example, equal relics of 50 with distances of 300 (primary) and 420 (secondary)
	/// gives false.
	/// </summary>
	private bool CompareSaveData(string primarySaveDataString, string secondarySaveDataString) {
		if (string.IsNullOrEmpty(primarySaveDataString))
			return false;

		if (string.IsNullOrEmpty(secondarySaveDataString))
			return true;

		StatisticsSaveData primaryStatisticsData = GetStatisticsData(primarySaveDataString);
		StatisticsSaveData secondaryStatisticsData = GetStatisticsData(secondarySaveDataString);

		// A fresh statistics system is set up from the enum for each save, so each save's imported
		// all-time data is read without touching the game's live statistics.
		StatisticsSystem<StatisticsManager.AllTimeStatisticsType> primaryStatisticsSystem = new StatisticsSystem<StatisticsManager.AllTimeStatisticsType>();
		primaryStatisticsSystem.InitStatisticsFromEnum();
		primaryStatisticsSystem.ImportStatistics(primaryStatisticsData.AllTimeData);

		StatisticsSystem<StatisticsManager.AllTimeStatisticsType> secondaryStatisticsSystem = new StatisticsSystem<StatisticsManager.AllTimeStatisticsType>();
		secondaryStatisticsSystem.InitStatisticsFromEnum();
		secondaryStatisticsSystem.ImportStatistics(secondaryStatisticsData.AllTimeData);

		double primaryAccumulatedRelicsCollected = primaryStatisticsSystem.GetProgress(StatisticsManager.AllTimeStatisticsType.AccumulatedRelicsCollected);
		double secondaryAccumulatedRelicsCollected = secondaryStatisticsSystem.GetProgress(StatisticsManager.AllTimeStatisticsType.AccumulatedRelicsCollected);

		double primaryHighestDistanceReached = primaryStatisticsSystem.GetProgress(StatisticsManager.AllTimeStatisticsType.HighestDistanceReached);
		double secondaryHighestDistanceReached = secondaryStatisticsSystem.GetProgress(StatisticsManager.AllTimeStatisticsType.HighestDistanceReached);

		if (secondaryAccumulatedRelicsCollected > primaryAccumulatedRelicsCollected) {
			return false;
		}
		else if (secondaryAccumulatedRelicsCollected == primaryAccumulatedRelicsCollected) {
			if (secondaryHighestDistanceReached > primaryHighestDistanceReached) {
				return false;
			}
			else if (secondaryHighestDistanceReached == primaryHighestDistanceReached) {
				PlayerSystemSaveData primaryPlayerSaveData = GetPlayerSaveData(primarySaveDataString);
				PlayerSystemSaveData secondaryPlayerSaveData = GetPlayerSaveData(secondarySaveDataString);

				if (secondaryPlayerSaveData.Timestamp.CompareTo(primaryPlayerSaveData.Timestamp) > 0)
					return false;
			}
		}

		return true;
	}

    /// <summary>
    /// The local save, not the current account's server copy, is compared with the other user's
    /// gameData. The other user becomes primary only when its gameData is non-empty and wins
    /// CompareSaveData. mergeUser then runs with the primary and secondary object ids. If the other
    /// account won, the player is logged out and back in as that account. Otherwise the cached user
    /// is refreshed from getUserData.
    /// </summary>
    private IEnumerator MergeUser(ParseUser currentUser, ParseUser otherUser, Action<CloudResult> callback) {
		// Get local save data string
        string currentSaveDataString = SaveGameSystem.Instance.SaveGame();

		bool isOtherVersionHigher = false;

		// Get parse saved data string from other ParseUser
		string otherSaveDataString;
		// If the other user has no gameData field, or an empty one, isOtherVersionHigher stays
		// false, and the current account becomes primary.
		if (otherUser.TryGetValue<string>("gameData", out otherSaveDataString)) {
			if (!string.IsNullOrEmpty(otherSaveDataString)) {
				isOtherVersionHigher = !CompareSaveData(currentSaveDataString, otherSaveDataString);
			}
		}

		ParseUser primaryUser = null;
		ParseUser secondaryUser = null;

		// Check which has higher save version, and marks it as primary
		if (isOtherVersionHigher) {
			primaryUser = otherUser;
			secondaryUser = currentUser;
		}
		else {
			primaryUser = currentUser;
			secondaryUser = otherUser;
		}

        Task<bool> mergeUserTask = ParseCloud.CallFunctionAsync<bool>("mergeUser", new Dictionary<string, object> {
            { "primaryUserId", primaryUser.ObjectId },
            { "secondaryUserId", secondaryUser.ObjectId }
        });
				
        if (mergeUserTask != null)
        {
            while (!mergeUserTask.IsCompleted)
            {
                yield return null;
            }

            if (mergeUserTask.IsCanceled || mergeUserTask.IsFaulted)
            {
                Debug.Log("MergeUser CloudCode Exception : " + (mergeUserTask.Exception != null ? mergeUserTask.Exception.InnerExceptions[0].Message : string.Empty));
				if (callback != null) {
					callback(CloudResult.FAILED);
				}
                yield break;
            }
            
            // A false result from mergeUser reports FAILED, and the current user is left
            // unchanged.
            if (mergeUserTask.Result)
            {
				// Once the merge has succeeded, every outcome on this branch reports
				// REQUIRE_RESTART, including failed logout and failed login. The caller cannot
				// tell which account is signed in afterwards.
				if (isOtherVersionHigher)
				{
					Task logoutTask = ParseUser.LogOutAsync();
					while (!logoutTask.IsCompleted)
					{
						yield return null;
					}
					if (logoutTask.IsCanceled || logoutTask.IsFaulted)
					{
						Debug.Log("MergeUser LogOut Exception : " + logoutTask.Exception.InnerExceptions[0].Message);
						if (callback != null) {
							callback(CloudResult.REQUIRE_RESTART);
						}
						yield break;
					}
					
					string username = primaryUser.Username;
					// The password is read from the "duplicateP" field of the other user object
					// returned by the earlier query, and the username from the same object.
					string password = primaryUser.Get<string>("duplicateP");
					Task<ParseUser> loginTask = ParseUser.LogInAsync(username, password);
					while (!loginTask.IsCompleted)
						yield return null;
					if (loginTask.IsCanceled || loginTask.IsFaulted)
					{
						Debug.Log("MergeUser LogIn Exception : " + loginTask.Exception.InnerExceptions[0].Message);
						if (callback != null) {
							callback(CloudResult.REQUIRE_RESTART);
						}
						yield break;
					}
					
					if (callback != null) {
						callback(CloudResult.REQUIRE_RESTART);
					}
					yield break;
				}
				else {
					// The current account stays signed in, so only its cached fields are refreshed
					// from getUserData. A failure here reports REQUIRE_RESTART instead of SUCCESS.
					Task<string> updateUserTask = ParseCloud.CallFunctionAsync<string>("getUserData", null);
					while (!updateUserTask.IsCompleted) {
						yield return null;
					}

					if (updateUserTask.IsFaulted || updateUserTask.IsCanceled) {
						if (callback != null)
							callback(CloudResult.REQUIRE_RESTART);
						yield break;
					}
					
					Dictionary<string, object> resultDictionary = SecureUtils.DecryptDictionary(updateUserTask.Result);

					ParseUser user = ParseUser.CurrentUser;
					// Same field refresh as in CompareSaveDataCoroutine. Keys missing from the
					// result clear the cached values.
					user["gameData"] = resultDictionary.ContainsKey("gameData") ? resultDictionary["gameData"] : null;
					user["mergeToUser"] = resultDictionary.ContainsKey("mergeToUser") ? resultDictionary["mergeToUser"] : null;
					user[FACEBOOKID_KEY] = resultDictionary.ContainsKey(FACEBOOKID_KEY) ? resultDictionary[FACEBOOKID_KEY] : null;
					user[GAMECENTERID_KEY] = resultDictionary.ContainsKey(GAMECENTERID_KEY) ? resultDictionary[GAMECENTERID_KEY] : null;
					user[GOOGLEPLAYID_KEY] = resultDictionary.ContainsKey(GOOGLEPLAYID_KEY) ? resultDictionary[GOOGLEPLAYID_KEY] : null;
					user["isCheaterServer"] = resultDictionary.ContainsKey("isCheaterServer") ? resultDictionary["isCheaterServer"] : null;

					if (callback != null) {
						callback(CloudResult.SUCCESS);
					}
					yield break;
				}
			}
			else if (callback != null) {
				callback(CloudResult.FAILED);
			}
        }
    }

    /// <summary>
    /// Returns null when there is no user, or when the field is missing or cannot be read as a
    /// bool. Only a readable isCheaterServer value gives true or false.
    /// </summary>
    public bool? CheckUserIsCheaterServer(ParseUser user = null) {
        if (user == null)
            user = ParseUser.CurrentUser;

        if (user == null)
            return null;

        bool isCheaterServer;
        if (user.TryGetValue<bool>("isCheaterServer", out isCheaterServer))
        {
            return isCheaterServer;
        }

        return null;
    }

    /// <summary>
    /// Clears the cached flag and marks the reset to be sent with the next successful upload. The
    /// server value changes only when saveUserData receives needsResetCheaterServer true.
    /// </summary>
    public void ResetUserIsCheaterServer(ParseUser user = null) {
        if (user == null)
            user = ParseUser.CurrentUser;

        user["isCheaterServer"] = null;
        needsResetCheaterServer = true;
    }

    /// <summary>
    /// Reacts to a game service sign-in that happens outside a running login or link. For an
    /// unlinked account it logs in when signed out, or links when signed in. A matching linked id
    /// just restores a missing CloudSaveId, and a different linked id offers to switch accounts.
    /// </summary>
    public void GameAgentLoginHandler(GSCode gameAgentLoginResult) {
        if (gameAgentLoginResult == GSCode.NOERROR && !MonoSingleton<CloudSaveManager>.Instance.IsLoginInProgress && GameAgent.Instance.isLogined() && GameAgent.Instance.getAccountId() != string.Empty)
        {
            if (!MonoSingleton<CloudSaveManager>.Instance.IsUserGameServiceLinked)
            {
                if (!MonoSingleton<CloudSaveManager>.Instance.IsUserLoggedIn)
                {
                    // Cloud saving is switched off before the login, so nothing is uploaded until
                    // LoginCompleteCallback sees SUCCESS.
                    MonoSingleton<CloudSaveManager>.Instance.IsCloudSaveEnabled = false;
                    MonoSingleton<CloudSaveManager>.Instance.LoginWithGameService(LoginCompleteCallback);
                }
                else
                {
                    MonoSingleton<CloudSaveManager>.Instance.LinkWithGameService(LinkCompleteCallback);
                }
            }
            else if (GameAgent.Instance.getAccountId() == MonoSingleton<CloudSaveManager>.Instance.UserGameServiceId)
            {
				if (string.IsNullOrEmpty(PlayerSystem.Instance.CloudSaveId))
					PlayerSystem.Instance.CloudSaveId = MonoSingleton<CloudSaveManager>.Instance.Username;
            }
            else
            {
                // The device is signed in to another account than the linked one: the player is
                // asked before the game switches to that account and its save.
                MonoSingleton<UIManager>.Instance.ShowChangeAccountPopUp(() => {
                    MonoSingleton<PopUpManager>.Instance.HidePopUp(PopUpManager.PopUpType.CHANGE_ACCOUNT);
                    MonoSingleton<CloudSaveManager>.Instance.IsCloudSaveEnabled = false;
                    // The switch runs in order: logout, which first uploads the current save, then
                    // a game service login. The restart pop-up appears only when that login ends
                    // in SUCCESS or REQUIRE_RESTART.
                    MonoSingleton<CloudSaveManager>.Instance.Logout((logoutResult) => {
                        if (logoutResult == CloudResult.SUCCESS)
                        {
                            MonoSingleton<CloudSaveManager>.Instance.LoginWithGameService((loginResult) => {
                                if (loginResult == CloudResult.SUCCESS || loginResult == CloudResult.REQUIRE_RESTART)
                                {
									// Saving is turned off before the local data is cleared, and
									// the restart pop-up is shown with false as its second
									// argument.
									SaveGameSystem.Instance.IsSaveEnabled = false;
                                    SaveGameSystem.Instance.ClearSaveData();
                                    MonoSingleton<PopUpManager>.Instance.ShowPopUp(PopUpManager.PopUpType.RESTART, false);
                                }
                            });
                        }
                    });
                });
            }
        }
    }

    /// <summary>
    /// Facebook counterpart of GameAgentLoginHandler. When the account is linked to a different
    /// Facebook id, nothing happens, and no account switch is offered.
    /// </summary>
    public void FBAgentLoginHandler(bool isLogin) {
        if (isLogin && !MonoSingleton<CloudSaveManager>.Instance.IsLoginInProgress)
        {
            if (!MonoSingleton<CloudSaveManager>.Instance.IsUserFacebookLinked)
            {
                if (!MonoSingleton<CloudSaveManager>.Instance.IsUserLoggedIn)
                {
                    MonoSingleton<CloudSaveManager>.Instance.IsCloudSaveEnabled = false;
                    MonoSingleton<CloudSaveManager>.Instance.LoginWithFacebook(LoginCompleteCallback);
                }
                else
                {
                    MonoSingleton<CloudSaveManager>.Instance.LinkWithFacebook(FacebookLinkCompleteCallback);
                }
            }
            else if (MonoSingleton<FBAgent>.Instance.UserId == MonoSingleton<CloudSaveManager>.Instance.UserFacebookId)
            {
				if (string.IsNullOrEmpty(PlayerSystem.Instance.CloudSaveId))
					PlayerSystem.Instance.CloudSaveId = MonoSingleton<CloudSaveManager>.Instance.Username;
            }
        }
    }

    /// <summary>
    /// Only SUCCESS turns cloud saving on. REQUIRE_RESTART shows the restart pop-up and leaves
    /// cloud saving off, and every other result is ignored.
    /// </summary>
    private void LoginCompleteCallback(CloudSaveManager.CloudResult result) {
        if (result == CloudResult.SUCCESS) {
            MonoSingleton<CloudSaveManager>.Instance.IsCloudSaveEnabled = true;
        }
        else if (result == CloudResult.REQUIRE_RESTART)
        {
            // Repeats the outer condition, so inside this branch the pop-up is always shown.
            if (result == CloudResult.REQUIRE_RESTART) {
                MonoSingleton<PopUpManager>.Instance.ShowPopUp(PopUpManager.PopUpType.RESTART, false);
            }
        }
    }

    /// <summary>
    /// ACCOUNT_ALREADY_LINKED means the game service id belongs to another account, so the player
    /// is logged out and signed in through the game service, which picks up that account. SUCCESS
    /// and FAILED need no action here.
    /// </summary>
    private void LinkCompleteCallback(CloudResult linkResult) {
        if (linkResult == CloudResult.REQUIRE_RESTART) {
            MonoSingleton<PopUpManager>.Instance.ShowPopUp(PopUpManager.PopUpType.RESTART, false);
        }
        else if (linkResult == CloudResult.ACCOUNT_ALREADY_LINKED) {
            MonoSingleton<CloudSaveManager>.Instance.IsCloudSaveEnabled = false;
            MonoSingleton<CloudSaveManager>.Instance.Logout((logoutResult) => {
                if (logoutResult == CloudResult.SUCCESS) {
                    MonoSingleton<CloudSaveManager>.Instance.LoginWithGameService((loginResult) => {
                        if (loginResult == CloudResult.SUCCESS || loginResult == CloudResult.REQUIRE_RESTART) {
							SaveGameSystem.Instance.IsSaveEnabled = false;
                            SaveGameSystem.Instance.ClearSaveData();
							MonoSingleton<PopUpManager>.Instance.ShowPopUp(PopUpManager.PopUpType.RESTART, false);
                        }
                    });
                }
            });
        }
    }

    /// <summary>
    /// Routes every result except ACCOUNT_ALREADY_LINKED to LinkCompleteCallback. That one result
    /// is handled here with a Facebook login instead of a game service login, so the switch lands
    /// on the account that owns the Facebook id.
    /// </summary>
    private void FacebookLinkCompleteCallback(CloudResult linkResult) {
        if (linkResult != CloudResult.ACCOUNT_ALREADY_LINKED) {
            LinkCompleteCallback(linkResult);
            return;
        }
        MonoSingleton<CloudSaveManager>.Instance.IsCloudSaveEnabled = false;
        MonoSingleton<CloudSaveManager>.Instance.Logout((logoutResult) => {
            if (logoutResult == CloudResult.SUCCESS) {
                MonoSingleton<CloudSaveManager>.Instance.LoginWithFacebook((loginResult) => {
                    if (loginResult == CloudResult.SUCCESS || loginResult == CloudResult.REQUIRE_RESTART) {
                        SaveGameSystem.Instance.IsSaveEnabled = false;
                        SaveGameSystem.Instance.ClearSaveData();
                        MonoSingleton<PopUpManager>.Instance.ShowPopUp(PopUpManager.PopUpType.RESTART, false);
                    }
                });
            }
        });
    }

    /// <summary>
    /// Needs a connection, a signed-in user and cloud saving enabled. An empty list starts nothing,
    /// and no path calls back on failure.
    /// </summary>
    public void UploadCheatAttempts(List<string> cheatAttempts, Action<List<string>> callback) {
        if (!IsConnectionReachable)
            return;
        
        if (!IsUserLoggedIn)
            return;
        
        if (!IsCloudSaveEnabled)
            return;

        if (cheatAttempts.Count > 0)
            StartCoroutine(UploadCheatAttemptsInternal(cheatAttempts, callback));
    }

    /// <summary>
    /// Sends the reasons as an encrypted array to addCheater and ignores the int result. On success
    /// the callback receives the same list object that was sent; on failure the error is only
    /// logged.
    /// </summary>
    private IEnumerator UploadCheatAttemptsInternal(List<string> cheatAttempts, Action<List<string>> callback) {
        Dictionary<string, object> valueParams = new Dictionary<string, object> ();
        valueParams.Add ("reasons", cheatAttempts.ToArray());
        Task<int> getTask = ParseCloud.CallFunctionAsync<int> ("addCheater", SecureUtils.EncryptCloudCodeParams(valueParams));
        if (getTask != null) {
            while (!getTask.IsCompleted) {
                yield return null;
            }

            if (getTask.IsFaulted || getTask.IsCanceled) {
                Debug.Log("UploadCheatAttemptsInternal Exception : " + getTask.Exception.InnerExceptions[0].Message);
            }
            else {
                Debug.LogFormat("{0} Cheat Attempts Uploaded!", cheatAttempts.Count);
                if (callback != null)
                    callback(cheatAttempts);
            }
        }
    }
}
