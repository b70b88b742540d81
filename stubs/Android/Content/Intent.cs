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
		public const string CategoryLauncher = "android.intent.category.LAUNCHER";

		Bundle _extras;
		readonly List<string> _categories = new List<string>();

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

		public Intent SetAction(string action)
		{
			Action = action;
			return this;
		}

		public Intent AddFlags(ActivityFlags flags)
		{
			Flags |= flags;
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

		public string GetStringExtra(string name)
		{
			return _extras == null ? null : _extras.GetString(name);
		}

		/// <summary>
		/// Categories are left out here, and cmp shows only Component.ClassName. Android's
		/// Intent.toString differs: it also lists cat=[...] and gives cmp as the package and class.
		/// </summary>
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

	// What StartActivity throws when no activity handles the intent.
	public class ActivityNotFoundException : Java.Lang.RuntimeException
	{
		public ActivityNotFoundException(string message) : base(message) { }
	}
}
