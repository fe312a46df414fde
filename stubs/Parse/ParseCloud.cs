// Stand-in for the Parse .NET SDK: cloud function calls, answered by Parse.LocalServer.
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using System.Threading.Tasks;

namespace Parse
{
	public static class ParseCloud
	{
		public static Task<T> CallFunctionAsync<T>(string name, IDictionary<string, object> parameters)
		{
			return LocalServer.Run(() =>
			{
				JToken result = LocalServer.Call(name, parameters == null ? new JObject() : (JObject)ParseCodec.Encode(parameters), ParseUser.CurrentUser?.SessionToken);
				return result.Type == JTokenType.Null ? default(T) : result.ToObject<T>();
			});
		}
	}
}
