/*
 * Gives the user's preferred language as a string.
 */
namespace QuasaDex.Core.Localization
{
	public interface IPreferredLanguageService
	{
		string PreferredLanguage { get; }
	}
}
