/*
 * Stores user preferences in the application's default Android shared preferences. Each write
 * opens a new editor and commits it synchronously before returning. Lists are stored as JSON
 * strings, and a null string value removes its key.
 */
using System.Collections.Generic;
using Android.Content;
using Android.Preferences;
using Android.Util;
using Newtonsoft.Json;
using Cirrious.CrossCore;
using QuasaDex.Core.UserPreferences;

namespace QuasaDex.UI.Droid
{
    public class UserPreferencesService : IUserPreferencesService
    {
        private const string PreferencesName = "UserPreferences";

        private Context _applicationContext;

        public UserPreferencesService(Context applicationContext)
        {
            _applicationContext = applicationContext;
        }

        public void PutString(string key, string value)
        {
            var editor = GetSharedPreferencesEditor();
            // A null value deletes the key, so GetString afterwards returns null as if the key had
            // never been set.
            if (value != null)
            {
                editor.PutString(key, value);
            }
            else
            {
                editor.Remove(key);
            }
            // Commit writes synchronously, so every Put call persists on its own before returning.
            editor.Commit();
        }

        public string GetString(string key)
        {
            return GetSharedPreferences().GetString(key, null);
        }

        public void PutBool(string key, bool value)
        {
            var editor = GetSharedPreferencesEditor();
            editor.PutBoolean(key, value);
            editor.Commit();
        }

        public bool GetBool(string key, bool defaultValue)
        {
            return GetSharedPreferences().GetBoolean(key, defaultValue);    
        }

        public void PutFloat(string key, float value)
        {
            var editor = GetSharedPreferencesEditor();
            editor.PutFloat(key, value);
            editor.Commit();
        }

        public float GetFloat(string key, float defaultValue)
        {
            return GetSharedPreferences().GetFloat(key, defaultValue);
        }

        public void PutList(string key, IList<string> value)
        {
            var editor = GetSharedPreferencesEditor();
            // Stored as a JSON array string, for example ["a","b"]. A null list is stored as the
            // text null, and GetList then returns null rather than the default.
            editor.PutString(key, JsonConvert.SerializeObject(value));
            editor.Commit();
        }

        public IList<string> GetList(string key, IList<string> defaultValue)
        {
            // Only a missing key falls back to defaultValue. A stored string that is not a JSON
            // string array makes deserialization throw.
            var serializedList = GetSharedPreferences().GetString(key, null);
            if (serializedList != null)
            {
                return JsonConvert.DeserializeObject<IList<string>>(serializedList);
            }
            return defaultValue;
        }

        private ISharedPreferences GetSharedPreferences()
        {
            // The app's default preferences file is fetched again on every call, and all getters
            // and setters share it.
            return PreferenceManager.GetDefaultSharedPreferences(_applicationContext);
        }

        private ISharedPreferencesEditor GetSharedPreferencesEditor()
        {
            return GetSharedPreferences().Edit();
        }
    }
}
