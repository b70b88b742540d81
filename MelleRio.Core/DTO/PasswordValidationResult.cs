using System.Collections.Generic;

namespace MelleRio.Core
{
	/// <summary>
	/// Filled by PasswordService from the "passwordValidationResult" key of the server response.
	/// </summary>
	public class PasswordValidationResult
	{
		public PasswordValidationResult ()
		{
		}

		public bool Valid { get; set; }

		/// <summary>
		/// One message per rule the password breaks.
		/// </summary>
		public IList<string> ValidationResults { get; set; }
	}
}
