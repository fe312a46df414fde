using Facebook.Unity;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Friend entry holding the Graph id and display name.
/// </summary>
public class FBUser
{
    public string m_userId;
    public string m_name;

    public FBUser(string _userId, string _name)
    {
        m_userId = _userId;
        m_name = _name;
    }
}

/// <summary>
/// Single-instance wrapper around the Facebook SDK for login, permissions, friends and sharing.
/// </summary>
public class FBAgent : MonoSingleton<FBAgent>
{
    public event System.Action<bool> OnLogin;
    public System.Action<bool> PauseCallback;
    public System.Action<bool, Dictionary<string, FBUser>> FriendsCallback;

    private System.Action<bool> _loginCallback;
    protected float _timeScaleNow = 1f;

    #region PROPERTIES

    /// <summary>
    /// These read the current access token, so they are only meaningful while isFBLogin is true.
    /// </summary>
    public string UserId
    {
        get
        {
            return AccessToken.CurrentAccessToken.UserId;
        }
    }

    public string AccessTokenString
    {
        get
        {
            return AccessToken.CurrentAccessToken.TokenString;
        }
    }

    public DateTime TokenExpiryDate
    {
        get
        {
            return AccessToken.CurrentAccessToken.ExpirationTime;
        }
    }

    public bool isFBLogin
    {
        get
        {
            return FB.IsInitialized && FB.IsLoggedIn;
        }
    }
    #endregion

    #region FB Method
    public void Init()
    {
        if (!FB.IsInitialized)
            FB.Init(new InitDelegate(InitCallback), new HideUnityDelegate(OnHideUnity));
    }

    /// <summary>
    /// If the SDK is not initialized yet, this starts initialization and reports false at once. The
    /// caller has to try again after init finishes.
    /// </summary>
    public void LoginFB(Action<bool> callback = null)
    {
        if (!FB.IsInitialized)
        {
            FB.Init(new InitDelegate(InitCallback), new HideUnityDelegate(OnHideUnity));
            if (callback != null)
                callback.Invoke(false);
            return;
        }

        loginWithReadPermissions(callback);
    }

    public void Logout()
    {

    }

    public bool checkPermissionGranted(string _permissionName)
    {
        if (!isFBLogin)
            return false;

        List<string> permissions = new List<string>();
        permissions.AddRange(AccessToken.CurrentAccessToken.Permissions);
        return permissions.Contains(_permissionName);
    }

    /// <summary>
    /// Nothing is requested, and FriendsCallback is not called, when user_friends is not granted.
    /// </summary>
    public void getFriends()
    {
        if (!checkPermissionGranted("user_friends"))
            return;

        FB.API("me/friends", Facebook.Unity.HttpMethod.GET, new FacebookDelegate<IGraphResult>(OnFriendListReturn));
    }

    #endregion

    #region Login/out

    /// <summary>
    /// Skips the login dialog when every configured read permission is already granted.
    /// </summary>
    protected void loginWithReadPermissions(Action<bool> callback)
    {
        if (FB.IsLoggedIn && CheckReadPermissions())
        {
            if (callback != null)
                callback.Invoke(true);
        }
        else
        {
            // Only one pending login callback is kept; a second login before the first returns
            // replaces it.
            _loginCallback = callback;
            FB.LogInWithReadPermissions(FBSettings.AppReadPermissions, new FacebookDelegate<ILoginResult>(OnLoginCallback));
        }
    }

    protected void loginWithWritePermissions(Action<bool> callback)
    {
        if (FB.IsLoggedIn && CheckWritePermissions())
            callback.Invoke(true);
        else
        {
            _loginCallback = (isLogin) => callback.Invoke(isLogin && CheckWritePermissions());
            FB.LogInWithPublishPermissions(FBSettings.AppWritePermissions, new FacebookDelegate<ILoginResult>(OnLoginCallback));
        }
    }

    protected void internalLoginFB(bool _force = false)
    {
        if (!FB.IsLoggedIn || _force)
            FB.LogInWithReadPermissions(FBSettings.AppReadPermissions, new FacebookDelegate<ILoginResult>(OnLoginCallback));
        else
            CallLoginCallback(true);
    }

    #endregion
    #region Permissions

    public bool CheckReadPermissions()
    {
        if (!isFBLogin)
            return false;

        List<string> permissions = new List<string>();
        permissions.AddRange(AccessToken.CurrentAccessToken.Permissions);
        for (int i = 0; i < FBSettings.AppReadPermissions.Count; i++)
        {
            if (!permissions.Contains(FBSettings.AppReadPermissions[i]))
                return false;
        }

        return true;
    }

    public bool CheckWritePermissions()
    {
        if (!isFBLogin)
            return false;

        List<string> permissions = new List<string>();
        permissions.AddRange(AccessToken.CurrentAccessToken.Permissions);
        for (int i = 0; i < FBSettings.AppWritePermissions.Count; i++)
        {
            if (!permissions.Contains(FBSettings.AppWritePermissions[i]))
                return false;
        }

        return true;
    }
    #endregion

    /// <summary>
    /// Without publish permissions, this asks for them and retries once they are granted. Either
    /// way, callback must be non-null because every path invokes it.
    /// </summary>
    public void PostPhoto(byte[] screenshotData, Action<bool> callback)
    {
        if (!CheckWritePermissions())
        {
            loginWithWritePermissions((isLogin) =>
            {
                if (isLogin)
                    PostPhoto(screenshotData, callback);
                else
                    callback.Invoke(false);
            });
        }
        else
        {
            WWWForm tempForm = new WWWForm();
            tempForm.AddBinaryData("image", screenshotData, "Crab War");

            FB.API("me/photos", HttpMethod.POST, (result) =>
            {
                // Success means only that the response carries an "id".
                if (result.ResultDictionary.ContainsKey("id"))
                    callback.Invoke(true);
                else
                    callback.Invoke(false);
            }, tempForm);
        }
    }

    /// <summary>
    /// Three Graph calls run in a chain: upload the image to staging, create an object pointing at
    /// the returned uri, then publish an action that references the object id. Each step needs the
    /// previous result, and a missing key at any step reports false.
    /// </summary>
    public void PostStatStory(byte[] screenshotData, string title, Action<bool> callback)
    {
        if (!CheckWritePermissions())
        {
            loginWithWritePermissions((isLogin) =>
            {
                if (isLogin)
                    PostStatStory(screenshotData, title, callback);
                else
                    callback.Invoke(false);
            });
        }
        else
        {
            WWWForm tempForm = new WWWForm();
            tempForm.AddBinaryData("image", screenshotData);

            FB.API("me/staging_resources", HttpMethod.POST, (result) =>
            {
                Debug.LogFormat("Staging Resources : {0}", result.RawResult);

                string uri;
                try
                {
                    uri = result.ResultDictionary["uri"].ToString();
                }
                catch
                {
                    callback.Invoke(false);
                    return;
                }

                Dictionary<string, string> dicObject = new Dictionary<string, string>();
                dicObject["og:image"] = uri;
                dicObject["og:image:user_generated"] = "true";
                dicObject["og:title"] = title;
                dicObject["og:type"] = "crabwar:crab";
                dicObject["og:description"] = "Crab Object Description";
                WWWForm formObject = new WWWForm();
                formObject.AddField("object", JsonConvert.SerializeObject(dicObject));

                FB.API("me/objects/crabwar:crab", HttpMethod.POST, (result2) =>
                {
                    Debug.LogFormat("Object : {0}", result2.RawResult);

                    string resultID;
                    try
                    {
                        resultID = result2.ResultDictionary["id"].ToString();
                    }
                    catch
                    {
                        callback.Invoke(false);
                        return;
                    }

                    WWWForm formAction = new WWWForm();
                    formAction.AddField("crab", resultID);
                    formAction.AddField("no_feed_story", "false");
                    formAction.AddField("fb:explicitly_shared", "true");

                    FB.API("me/crabwar:spawn", HttpMethod.POST, (result3) =>
                    {
                        Debug.LogFormat("Action : {0}", result3.RawResult);

                        if (result3.ResultDictionary.ContainsKey("id"))
                            callback.Invoke(true);
                        else
                            callback.Invoke(false);
                    }, formAction);
                }, formObject);
            }, tempForm);
        }
    }

    #region Callbacks

    /// <summary>
    /// The login callback fires once and is then cleared, while the OnLogin event fires on every
    /// result.
    /// </summary>
    protected void CallLoginCallback(bool _returnResult)
    {
        if (_loginCallback != null)
        {
            _loginCallback(_returnResult);
            _loginCallback = null;
        }
        if (OnLogin != null)
            OnLogin(_returnResult);
    }

    protected void CallPauseCallback(bool _returnResult)
    {
        if (PauseCallback != null)
            PauseCallback(_returnResult);
    }

    /// <summary>
    /// FriendsCallback is one-shot, so it must be assigned again before each getFriends.
    /// </summary>
    protected void CallFriendsCallback(bool _success, Dictionary<string, FBUser> _returnResult)
    {
        if (FriendsCallback != null)
        {
            FriendsCallback(_success, _returnResult);
            FriendsCallback = null;
        }
    }

    #endregion

    #region Facebook Callbacks

    private void InitCallback()
    {
        if (FB.IsInitialized)
            FB.ActivateApp();
        else
            Debug.Log("Failed to Initialize the Facebook SDK");
    }

    /// <summary>
    /// The SDK calls this when its UI hides or shows the game. The previous timeScale is saved so
    /// it is restored on show rather than forced to 1.
    /// </summary>
    private void OnHideUnity(bool isGameShown)
    {
        if (!isGameShown)
        {
            if (FBSettings.SetTimeScalePauseZero)
            {
                _timeScaleNow = Time.timeScale;
                Time.timeScale = 0f;
            }

            CallPauseCallback(true);
        }
        else
        {
            if (FBSettings.SetTimeScalePauseZero)
                Time.timeScale = _timeScaleNow;

            CallPauseCallback(false);
        }
    }

    private void OnLoginCallback(ILoginResult _result)
    {
        // Success is judged by FB.IsLoggedIn, not by the contents of the result.
        if (FB.IsLoggedIn)
            CallLoginCallback(true);
        else
            CallLoginCallback(false);
    }

    private void OnFriendListReturn(IResult _result)
    {
        if (!string.IsNullOrEmpty(_result.Error))
            CallFriendsCallback(false, null);
        else if (_result.Cancelled)
            CallFriendsCallback(false, null);
        else
        {
            List<object> friends = _result.ResultDictionary["data"] as List<object>;
            Dictionary<string, FBUser> allFriends = new Dictionary<string, FBUser>();

            string tempName, tempID;
            foreach (Dictionary<string, object> eachResult in friends)
            {
                tempID = eachResult["id"].ToString();
                tempName = eachResult["name"].ToString();
                allFriends.Add(tempID, new FBUser(tempID, tempName));
            }

            CallFriendsCallback(true, allFriends);
        }
    }
    #endregion
}
