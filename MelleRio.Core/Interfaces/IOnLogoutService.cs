/*
 * Declares one awaitable logout hook taking no arguments.
 */
using System.Threading.Tasks;

namespace MelleRio.Core
{
	public interface IOnLogoutService
	{
		Task OnLogout();
	}
}
