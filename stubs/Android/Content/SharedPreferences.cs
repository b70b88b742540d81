// Part of the plain stand-in for the Android host (Mono.Android): ISharedPreferences kept in a JSON file per name in the app's data folder.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Android.Content
{
	public interface ISharedPreferences
	{
		IDictionary<string, object> All { get; }
		bool Contains(string key);
		ISharedPreferencesEditor Edit();
		bool GetBoolean(string key, bool defValue);
		float GetFloat(string key, float defValue);
		int GetInt(string key, int defValue);
		long GetLong(string key, long defValue);
		string GetString(string key, string defValue);
	}

	public interface ISharedPreferencesEditor
	{
		void Apply();
		ISharedPreferencesEditor Clear();
		bool Commit();
		ISharedPreferencesEditor PutBoolean(string key, bool value);
		ISharedPreferencesEditor PutFloat(string key, float value);
		ISharedPreferencesEditor PutInt(string key, int value);
		ISharedPreferencesEditor PutLong(string key, long value);
		ISharedPreferencesEditor PutString(string key, string value);
		ISharedPreferencesEditor Remove(string key);
	}

	sealed class SharedPreferencesImpl : Java.Lang.Object, ISharedPreferences
	{
		static readonly Dictionary<string, SharedPreferencesImpl> _all = new Dictionary<string, SharedPreferencesImpl>();

		readonly string _file;
		readonly object _lock = new object();
		Dictionary<string, object> _values;

		SharedPreferencesImpl(string file)
		{
			_file = file;
			_values = Load(file);
		}

		internal static SharedPreferencesImpl Get(string name)
		{
			var file = Path.Combine(Android.App.ActivityThread.AppDataPath, "shared_prefs", name + ".json");
			lock (_all) {
				SharedPreferencesImpl prefs;
				if (!_all.TryGetValue(file, out prefs)) {
					prefs = new SharedPreferencesImpl(file);
					_all[file] = prefs;
				}
				return prefs;
			}
		}

		internal static void ForgetAll()
		{
			lock (_all)
				_all.Clear();
		}

		static Dictionary<string, object> Load(string file)
		{
			var values = new Dictionary<string, object>();
			if (!File.Exists(file))
				return values;
			var json = JObject.Parse(File.ReadAllText(file));
			foreach (var property in json.Properties()) {
				var entry = (JObject)property.Value;
				var type = (string)entry["type"];
				var value = entry["value"];
				switch (type) {
				case "string": values[property.Name] = (string)value; break;
				case "boolean": values[property.Name] = (bool)value; break;
				case "int": values[property.Name] = (int)value; break;
				case "long": values[property.Name] = (long)value; break;
				case "float": values[property.Name] = (float)value; break;
				}
			}
			return values;
		}

		void Save(Dictionary<string, object> values)
		{
			var json = new JObject();
			foreach (var pair in values) {
				string type = pair.Value is string ? "string" : pair.Value is bool ? "boolean" : pair.Value is int ? "int" : pair.Value is long ? "long" : "float";
				json[pair.Key] = new JObject { ["type"] = type, ["value"] = JToken.FromObject(pair.Value) };
			}
			Directory.CreateDirectory(Path.GetDirectoryName(_file));
			var temp = _file + ".tmp";
			File.WriteAllText(temp, json.ToString(Formatting.Indented));
			File.Move(temp, _file, true);
		}

		public IDictionary<string, object> All
		{
			get { lock (_lock) return new Dictionary<string, object>(_values); }
		}

		public bool Contains(string key)
		{
			lock (_lock) return _values.ContainsKey(key);
		}

		public ISharedPreferencesEditor Edit()
		{
			return new Editor(this);
		}

		T GetValue<T>(string key, T defValue)
		{
			lock (_lock) {
				object value;
				if (!_values.TryGetValue(key, out value))
					return defValue;
				if (value is T)
					return (T)value;
				throw new InvalidCastException(string.Format("Preference '{0}' is a {1}, not a {2}", key, value.GetType().Name, typeof(T).Name));
			}
		}

		public bool GetBoolean(string key, bool defValue) { return GetValue(key, defValue); }
		public float GetFloat(string key, float defValue) { return GetValue(key, defValue); }
		public int GetInt(string key, int defValue) { return GetValue(key, defValue); }
		public long GetLong(string key, long defValue) { return GetValue(key, defValue); }
		public string GetString(string key, string defValue) { return GetValue(key, defValue); }

		sealed class Editor : Java.Lang.Object, ISharedPreferencesEditor
		{
			readonly SharedPreferencesImpl _prefs;
			readonly Dictionary<string, object> _changes = new Dictionary<string, object>();
			bool _clear;

			public Editor(SharedPreferencesImpl prefs)
			{
				_prefs = prefs;
			}

			ISharedPreferencesEditor Put(string key, object value)
			{
				_changes[key] = value;
				return this;
			}

			public ISharedPreferencesEditor PutBoolean(string key, bool value) { return Put(key, value); }
			public ISharedPreferencesEditor PutFloat(string key, float value) { return Put(key, value); }
			public ISharedPreferencesEditor PutInt(string key, int value) { return Put(key, value); }
			public ISharedPreferencesEditor PutLong(string key, long value) { return Put(key, value); }
			public ISharedPreferencesEditor PutString(string key, string value) { return Put(key, value); }
			public ISharedPreferencesEditor Remove(string key) { return Put(key, this); }

			public ISharedPreferencesEditor Clear()
			{
				_clear = true;
				return this;
			}

			public bool Commit()
			{
				lock (_prefs._lock) {
					var values = _clear ? new Dictionary<string, object>() : new Dictionary<string, object>(_prefs._values);
					foreach (var pair in _changes) {
						if (pair.Value == this || pair.Value == null)
							values.Remove(pair.Key);
						else
							values[pair.Key] = pair.Value;
					}
					_prefs.Save(values);
					_prefs._values = values;
				}
				_changes.Clear();
				_clear = false;
				// This stub always returns true here, and a failed write throws from Save instead;
				// Android's commit returns false when the values could not be written.
				return true;
			}

			/// <summary>
			/// Apply only calls Commit, so the file is written before Apply returns; Android's
			/// apply updates the in-memory values at once and writes the file in the background.
			/// </summary>
			public void Apply()
			{
				Commit();
			}
		}
	}
}

namespace Android.Preferences
{
	public sealed class PreferenceManager : Java.Lang.Object
	{
		PreferenceManager()
		{
		}

		public static Android.Content.ISharedPreferences GetDefaultSharedPreferences(Android.Content.Context context)
		{
			return context.GetSharedPreferences(context.PackageName + "_preferences", Android.Content.FileCreationMode.Private);
		}
	}
}
