// Stand-in for the Facebook SDK (Facebook.Unity): sign-in answers as the device's player (GAME_ACCOUNT names it), and graph calls are answered
// by a small local graph, with no network. Callbacks come on the next frame, as the SDK's own answers do.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Facebook.Unity
{
	public delegate void InitDelegate();
	public delegate void HideUnityDelegate(bool isUnityShown);
	public delegate void FacebookDelegate<T>(T result) where T : IResult;

	public enum HttpMethod { GET, POST }

	public static class FB
	{
		static int nextObjectId;

		public static bool IsInitialized { get; private set; }
		public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null && AccessToken.CurrentAccessToken.ExpirationTime > DateTime.Now; } }

		/// <summary>
		/// onHideUnity is never called here, while the SDK calls it when its own screens cover the
		/// game.
		/// </summary>
		public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null)
		{
			IsInitialized = true;
			if (onInitComplete != null) NativeCallbacks.Instance.Later(() => onInitComplete());
		}

		/// <summary>
		/// Records no app activation event, unlike the SDK.
		/// </summary>
		public static void ActivateApp() { }

		public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null) { LogIn(permissions, callback); }
		public static void LogInWithPublishPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null) { LogIn(permissions, callback); }

		/// <summary>
		/// No login dialog appears and every asked permission is granted, where the SDK lets the
		/// player cancel or decline.
		/// </summary>
		static void LogIn(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
		{
			var answer = new Dictionary<string, object>();
			string error = null;
			if (!IsInitialized) error = "The SDK is not initialized";
			else
			{
				var granted = IsLoggedIn ? AccessToken.CurrentAccessToken.Permissions : new string[0];
				string account = Environment.GetEnvironmentVariable("GAME_ACCOUNT");
				string id = string.IsNullOrEmpty(account) ? PlayerPrefs.GetString("FB.LocalUserId") : "fb-" + account;
				if (id == "") PlayerPrefs.SetString("FB.LocalUserId", id = System.Random.Shared.NextInt64(100000000000000, 999999999999999).ToString());
				AccessToken.CurrentAccessToken = new AccessToken(Guid.NewGuid().ToString("N"), id, DateTime.Now.AddDays(60), granted.Union(permissions ?? new string[0]).ToList());
				answer["user_id"] = id;
				answer["access_token"] = AccessToken.CurrentAccessToken.TokenString;
				answer["granted_permissions"] = string.Join(",", AccessToken.CurrentAccessToken.Permissions);
			}
			Answer(callback, answer, error);
		}

		/// <summary>A POST creates an object and answers its id (and a uri for a staged resource); GET me/friends answers the local player's empty friend list.</summary>
		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, WWWForm formData = null)
		{
			// formData is ignored, and any other request gets an error instead of going to the
			// Graph API.
			var answer = new Dictionary<string, object>();
			string error = null;
			if (!IsLoggedIn) error = "An active access token must be used to query information about the current user.";
			else if (method == HttpMethod.POST)
			{
				string id = AccessToken.CurrentAccessToken.UserId + "_" + (++nextObjectId);
				answer["id"] = id;
				if (query.EndsWith("staging_resources")) answer["uri"] = "staging_resources/" + id;
			}
			else if (method == HttpMethod.GET && query == "me/friends") answer["data"] = new List<object>();
			else error = "Unsupported request: " + query;
			Answer(callback, answer, error);
		}

		static void Answer<T>(FacebookDelegate<T> callback, Dictionary<string, object> answer, string error) where T : IResult
		{
			if (callback != null) NativeCallbacks.Instance.Later(() => callback((T)(IResult)new Result(answer, error)));
		}
	}
}
