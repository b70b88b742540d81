/*
 * Declares an awaitable fetch of the User with no parameters.
 */
using System.Threading.Tasks;

namespace MelleRio.Core
{
	public interface IUserService
	{
		Task<User> GetUser();
	}
}
