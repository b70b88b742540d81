using System;
using System.Collections.Generic;

namespace MelleRio.Core
{
	/// <summary>
	/// Exception, which is thrown if the server rejects a new password.
	/// </summary>
	public class PasswordValidationException : Exception
	{
		/// <summary>
		/// A null list gives a generic message and an empty list, so ValidationResults is never
		/// null. Otherwise the message is one rule per line.
		/// </summary>
		public PasswordValidationException(IList<string> validationResults)
			: base(validationResults != null ? string.Join("\n", validationResults) : "Invalid password")
		{
			ValidationResults = validationResults ?? new List<string>();
		}

		public IList<string> ValidationResults { get; private set; }
	}
}
