// Stand-in for the Parse .NET SDK: a query over one class of Parse.LocalServer's objects. Like
// the SDK's, each Where call gives a new query.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Parse
{
	public class ParseQuery<T> where T : ParseObject
	{
		readonly string className;
		readonly Func<ParseObject, bool> filter;

		public ParseQuery(string className) : this(className, o => true)
		{
		}

		ParseQuery(string className, Func<ParseObject, bool> filter)
		{
			this.className = className;
			this.filter = filter;
		}

		ParseQuery<T> Where(string key, Func<object, bool> test)
		{
			return new ParseQuery<T>(className, o => filter(o) && o.TryGetValue(key, out object value) && test(value));
		}

		public ParseQuery<T> WhereEqualTo(string key, object value)
		{
			return Where(key, v => ParseCodec.Compare(v, value) == 0);
		}

		public ParseQuery<T> WhereLessThanOrEqualTo(string key, object value)
		{
			return Where(key, v => ParseCodec.Compare(v, value) <= 0);
		}

		public ParseQuery<T> WhereGreaterThanOrEqualTo(string key, object value)
		{
			return Where(key, v => ParseCodec.Compare(v, value) >= 0);
		}

		public ParseQuery<T> WhereContainedIn<TIn>(string key, IEnumerable<TIn> values)
		{
			return Where(key, v => values.Any(x => ParseCodec.Compare(v, x) == 0));
		}

		List<T> Find()
		{
			// Every matching object comes back here. A Parse server caps a find at 100 results
			// unless the query sets its own limit.
			return LocalServer.Find(className).Where(filter).Cast<T>().ToList();
		}

		public Task<IEnumerable<T>> FindAsync()
		{
			return LocalServer.Run(() => (IEnumerable<T>)Find());
		}

		public Task<T> FirstOrDefaultAsync()
		{
			return LocalServer.Run(() => Find().FirstOrDefault());
		}

		public Task<T> GetAsync(string objectId)
		{
			return LocalServer.Run(() => Find().FirstOrDefault(o => o.ObjectId == objectId) ?? throw new ParseException(ParseException.ErrorCode.ObjectNotFound, "No object " + objectId));
		}
	}
}
