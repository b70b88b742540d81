/*
 * Cache contract: typed look-up by key, plus sync and async puts.
 */
using System.Threading.Tasks;

namespace QuasaDex.Core.Caching
{
	public interface ICacheService
	{
		bool TryGetObject<T>(string key, out T value);

		void PutObject(string key, object value);

		Task PutObjectAsync(string key, object value);
	}
}
