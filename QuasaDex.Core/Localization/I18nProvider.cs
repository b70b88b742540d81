using QuasaDex.Resources.Core;

namespace QuasaDex.Core.Localization
{
	/// <summary>
	/// Localized texts by key, from the platform's string resources (QuasaDex.Resources).
	/// </summary>
	public static class I18nProvider
	{
		public static string GetString(string key)
		{
			return NMResources.GetString(key);
		}
	}
}
