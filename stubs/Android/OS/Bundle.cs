// Part of the plain stand-in for the Android host (Mono.Android): Android.OS.Bundle, a typed key/value map.
using System.Collections.Generic;
using System.Globalization;

namespace Android.OS
{
	public sealed class Bundle : Java.Lang.Object
	{
		readonly Dictionary<string, object> _values = new Dictionary<string, object>();

		public Bundle()
		{
		}

		public Bundle(Bundle b)
		{
			if (b != null)
				PutAll(b);
		}

		public int Size()
		{
			return _values.Count;
		}

		public bool IsEmpty
		{
			get { return _values.Count == 0; }
		}

		public void Clear()
		{
			_values.Clear();
		}

		public void PutAll(Bundle bundle)
		{
			foreach (var pair in bundle._values)
				_values[pair.Key] = pair.Value;
		}

		public ICollection<string> KeySet()
		{
			// This returns a copy, so removing keys from it leaves the bundle as it was, unlike
			// Android's keySet, which is backed by the map.
			return new List<string>(_values.Keys);
		}

		public Java.Lang.Object Get(string key)
		{
			object value;
			if (!_values.TryGetValue(key, out value) || value == null)
				return null;
			if (value is bool)
				return new Java.Lang.Boolean((bool)value);
			// Strings and ints come back as a private wrapper that only offers ToString, not as
			// Java.Lang.String or Java.Lang.Integer as in Mono.Android.
			return value as Java.Lang.Object ?? new BoxedValue(value);
		}

		public void PutString(string key, string value) { _values[key] = value; }
		public void PutBoolean(string key, bool value) { _values[key] = value; }
		public void PutInt(string key, int value) { _values[key] = value; }

		public string GetString(string key)
		{
			return GetString(key, null);
		}

		public string GetString(string key, string defaultValue)
		{
			object value;
			if (_values.TryGetValue(key, out value) && value is string)
				return (string)value;
			return defaultValue;
		}

		public bool GetBoolean(string key)
		{
			return GetBoolean(key, false);
		}

		public bool GetBoolean(string key, bool defaultValue)
		{
			object value;
			return _values.TryGetValue(key, out value) && value is bool ? (bool)value : defaultValue;
		}

		public int GetInt(string key)
		{
			return GetInt(key, 0);
		}

		public int GetInt(string key, int defaultValue)
		{
			object value;
			return _values.TryGetValue(key, out value) && value is int ? (int)value : defaultValue;
		}

		public float GetFloat(string key)
		{
			return GetFloat(key, 0f);
		}

		public float GetFloat(string key, float defaultValue)
		{
			object value;
			return _values.TryGetValue(key, out value) && value is float ? (float)value : defaultValue;
		}

		public double GetDouble(string key)
		{
			return GetDouble(key, 0d);
		}

		public double GetDouble(string key, double defaultValue)
		{
			object value;
			return _values.TryGetValue(key, out value) && value is double ? (double)value : defaultValue;
		}

		public override string ToString()
		{
			var parts = new List<string>();
			foreach (var pair in _values)
				parts.Add(pair.Key + "=" + System.Convert.ToString(pair.Value, CultureInfo.InvariantCulture));
			return "Bundle[{" + string.Join(", ", parts) + "}]";
		}

		sealed class BoxedValue : Java.Lang.Object
		{
			readonly object _value;

			public BoxedValue(object value)
			{
				_value = value;
			}

			public override string ToString()
			{
				return System.Convert.ToString(_value, CultureInfo.InvariantCulture);
			}
		}
	}
}
