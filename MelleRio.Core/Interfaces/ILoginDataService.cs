/*
 * Declares stored login data (server URL, username, last username and password) with URL
 * normalization, validity and request-readiness checks, first-launch setup, 1.x migration and
 * account saving.
 */
namespace MelleRio.Core
{
	public interface ILoginDataService
	{
		string ServerUrl { get; set; }

		string Username { get; set; }

		string LastUsername { get; }

		string Password { get; set; }

		string GetNormalizedServerUrl (string serverUrl);

		bool HasUsernameChangedSinceLastLogin ();

		void ResetPassword();

		bool IsValid { get; }

		void InitializeLoginDataForFirstLaunch();

		void MigrateLoginDataFromVersion1x();

		bool CanAttemptServerRequests();

		void SaveAccount ();
	}
}
