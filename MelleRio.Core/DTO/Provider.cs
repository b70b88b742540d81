namespace MelleRio.Core
{
	/// <summary>
	/// The provider operating the site monitor server.
	/// </summary>
	public class Provider
	{
		public Provider ()
		{
		}

		public string Name { get; set; }

		public string Email { get; set; }

		public string PhoneNumber { get; set; }
	}
}
