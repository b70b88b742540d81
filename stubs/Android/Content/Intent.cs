// Part of the plain stand-in for the Android host (Mono.Android): Android.Content.Intent with its action, data, component, flags and extras.
using System;
using System.Collections.Generic;
using Android.OS;

namespace Android.Content
{
	public class Intent : Java.Lang.Object
	{
		public const string ActionMain = "android.intent.action.MAIN";
		public const string ActionView = "android.intent.action.VIEW";
		public const string ActionSend = "android.intent.action.SEND";
		public const string CategoryLauncher = "android.intent.category.LAUNCHER";
		public const string CategoryDefault = "android.intent.category.DEFAULT";

		Bundle _extras;
		readonly List<string> _categories = new List<string>();

		public Intent()
		{
		}

		public Intent(Intent o)
		{
			Action = o.Action;
			Data = o.Data;
			Component = o.Component;
			Flags = o.Flags;
			_categories.AddRange(o._categories);
			if (o._extras != null)
				_extras = new Bundle(o._extras);
		}

		public Intent(Context packageContext, Type type)
		{
			Component = new ComponentName(packageContext, type);
		}

		public Intent(string action)
		{
			Action = action;
		}

		public Intent(string action, Android.Net.Uri uri)
		{
			Action = action;
			Data = uri;
		}

		public string Action { get; set; }

		public Android.Net.Uri Data { get; set; }

		public ComponentName Component { get; set; }

		public ActivityFlags Flags { get; set; }

		public ICollection<string> Categories
		{
			get { return _categories.Count == 0 ? null : new List<string>(_categories); }
		}

		public Bundle Extras
		{
			get { return _extras == null ? null : new Bundle(_extras); }
		}

		public Intent SetAction(string action)
		{
			Action = action;
			return this;
		}

		public Intent SetData(Android.Net.Uri data)
		{
			Data = data;
			return this;
		}

		public Intent SetComponent(ComponentName component)
		{
			Component = component;
			return this;
		}

		public Intent SetClass(Context packageContext, Type type)
		{
			Component = new ComponentName(packageContext, type);
			return this;
		}

		public Intent AddFlags(ActivityFlags flags)
		{
			Flags |= flags;
			return this;
		}

		public Intent SetFlags(ActivityFlags flags)
		{
			Flags = flags;
			return this;
		}

		public Intent AddCategory(string category)
		{
			if (!_categories.Contains(category))
				_categories.Add(category);
			return this;
		}

		Bundle EnsureExtras()
		{
			if (_extras == null)
				_extras = new Bundle();
			return _extras;
		}

		public Intent PutExtra(string name, string value) { EnsureExtras().PutString(name, value); return this; }
		public Intent PutExtra(string name, bool value) { EnsureExtras().PutBoolean(name, value); return this; }
		public Intent PutExtra(string name, int value) { EnsureExtras().PutInt(name, value); return this; }
		public Intent PutExtra(string name, long value) { EnsureExtras().PutLong(name, value); return this; }
		public Intent PutExtra(string name, float value) { EnsureExtras().PutFloat(name, value); return this; }
		public Intent PutExtra(string name, double value) { EnsureExtras().PutDouble(name, value); return this; }
		public Intent PutExtra(string name, string[] value) { EnsureExtras().PutStringArray(name, value); return this; }
		public Intent PutExtra(string name, Bundle value) { EnsureExtras().PutBundle(name, value); return this; }

		public Intent PutExtras(Bundle extras)
		{
			if (extras != null)
				EnsureExtras().PutAll(extras);
			return this;
		}

		public void RemoveExtra(string name)
		{
			if (_extras != null)
				_extras.Remove(name);
		}

		public bool HasExtra(string name)
		{
			return _extras != null && _extras.ContainsKey(name);
		}

		public string GetStringExtra(string name)
		{
			return _extras == null ? null : _extras.GetString(name);
		}

		public bool GetBooleanExtra(string name, bool defaultValue)
		{
			return _extras == null ? defaultValue : _extras.GetBoolean(name, defaultValue);
		}

		public int GetIntExtra(string name, int defaultValue)
		{
			return _extras == null ? defaultValue : _extras.GetInt(name, defaultValue);
		}

		public long GetLongExtra(string name, long defaultValue)
		{
			return _extras == null ? defaultValue : _extras.GetLong(name, defaultValue);
		}

		public string[] GetStringArrayExtra(string name)
		{
			return _extras == null ? null : _extras.GetStringArray(name);
		}

		public Bundle GetBundleExtra(string name)
		{
			return _extras == null ? null : _extras.GetBundle(name);
		}

		public override string ToString()
		{
			var parts = new List<string>();
			if (Action != null) parts.Add("act=" + Action);
			if (Data != null) parts.Add("dat=" + Data);
			if (Flags != 0) parts.Add("flg=0x" + ((int)Flags).ToString("x"));
			if (Component != null) parts.Add("cmp=" + Component.ClassName);
			if (_extras != null) parts.Add("(has extras)");
			return "Intent { " + string.Join(" ", parts) + " }";
		}
	}
}
