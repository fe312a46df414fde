// Stand-in for the Parse .NET SDK: the error every failed call carries.
using System;

namespace Parse
{
	public class ParseException : Exception
	{
		public enum ErrorCode
		{
			OtherCause = -1,
			ConnectionFailed = 100,
			ObjectNotFound = 101,
			ScriptFailed = 141,
			AccountAlreadyLinked = 208,
			InvalidSessionToken = 209
		}

		public ErrorCode Code { get; private set; }

		public ParseException(ErrorCode code, string message) : base(message)
		{
			Code = code;
		}
	}
}
