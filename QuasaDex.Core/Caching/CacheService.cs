/*
 * An in-memory store of objects by key, held in a ConcurrentDictionary; a put replaces any value
 * under the same key, and the async put has finished when it returns.
 */
using System.Collections.Concurrent;
using System.Threading.Tasks;

namespace QuasaDex.Core.Caching
{
	/// <summary>
	/// Keeps objects in memory by key for the lifetime of the app.
	/// </summary>
	public class CacheService : ICacheService
	{
		private readonly ConcurrentDictionary<string, object> _objects = new ConcurrentDictionary<string, object>();

		public bool TryGetObject<T>(string key, out T value)
		{
			object cached;
			// A value under the key of another type counts as a miss, giving false and default(T).
			if (_objects.TryGetValue(key, out cached) && cached is T)
			{
				value = (T)cached;
				return true;
			}
			value = default(T);
			return false;
		}

		public void PutObject(string key, object value)
		{
			_objects[key] = value;
		}

		public Task PutObjectAsync(string key, object value)
		{
			PutObject(key, value);
			return Task.FromResult(0);
		}
	}
}
