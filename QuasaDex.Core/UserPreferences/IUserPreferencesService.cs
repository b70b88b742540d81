/*
 * Key-value store for user settings of string, bool, float and string-list types; every getter
 * except the string one takes a default value.
 */
using System.Collections.Generic;

namespace QuasaDex.Core.UserPreferences
{
	public interface IUserPreferencesService
	{
		void PutString(string key, string value);

		string GetString(string key);

		void PutBool(string key, bool value);

		bool GetBool(string key, bool defaultValue);

		void PutFloat(string key, float value);

		float GetFloat(string key, float defaultValue);

		void PutList(string key, IList<string> value);

		IList<string> GetList(string key, IList<string> defaultValue);
	}
}
