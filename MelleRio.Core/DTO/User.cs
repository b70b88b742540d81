/*
 * A user's name and the flag for manual arming.
 */
namespace MelleRio.Core
{
	public class User
	{
		public User ()
		{
		}

		public string Username { get; set; }

		public bool ManualArmingAllowed { get; set; }
	}
}
