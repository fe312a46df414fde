// Stand-in for the Facebook SDK (Facebook.Unity): the access token and the result types of its calls.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Facebook.Unity
{
	public interface IResult
	{
		string Error { get; }
		IDictionary<string, object> ResultDictionary { get; }
		string RawResult { get; }
		bool Cancelled { get; }
	}

	public interface IGraphResult : IResult { }

	public interface ILoginResult : IResult { }

	class Result : IGraphResult, ILoginResult
	{
		public Result(Dictionary<string, object> answer, string error)
		{
			ResultDictionary = answer;
			Error = error;
			RawResult = JsonConvert.SerializeObject(error == null ? answer : new Dictionary<string, object> { { "error", error } });
		}

		public string Error { get; private set; }
		public IDictionary<string, object> ResultDictionary { get; private set; }
		public string RawResult { get; private set; }
		/// <summary>
		/// Cancelled is always false in this stub, unlike the Facebook SDK, where it is true when
		/// the player closes the dialog without finishing.
		/// </summary>
		public bool Cancelled { get { return false; } }
	}

	public class AccessToken
	{
		public static AccessToken CurrentAccessToken { get; internal set; }

		public AccessToken(string tokenString, string userId, DateTime expirationTime, IEnumerable<string> permissions)
		{
			TokenString = tokenString;
			UserId = userId;
			ExpirationTime = expirationTime;
			Permissions = permissions;
		}

		public string TokenString { get; private set; }
		public string UserId { get; private set; }
		public DateTime ExpirationTime { get; private set; }
		public IEnumerable<string> Permissions { get; private set; }
	}
}
