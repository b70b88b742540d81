// Part of the plain stand-in for the Android host (Mono.Android): Android.Content.Context/ContextWrapper, ComponentName, ContentResolver and their enums.
using System;
using System.IO;
using Android.App;
using Android.Content.PM;
using Android.Content.Res;
using Android.Util;
using Android.Views;

namespace Android.Content
{
	public abstract class Context : Java.Lang.Object
	{
		public const string WindowService = "window";
		public const string NotificationService = "notification";
		public const string LayoutInflaterService = "layout_inflater";
		public const string AccountService = "account";

		LayoutInflater _inflater;

		protected Context()
		{
		}

		public virtual Context ApplicationContext
		{
			get { return ActivityThread.ApplicationContext; }
		}

		public virtual string PackageName
		{
			get { return ActivityThread.PackageName; }
		}

		public virtual Resources Resources
		{
			get { return ActivityThread.AppResources; }
		}

		public virtual AssetManager Assets
		{
			get { return ActivityThread.AppAssets; }
		}

		public virtual PackageManager PackageManager
		{
			get { return ActivityThread.AppPackageManager; }
		}

		public virtual ContentResolver ContentResolver
		{
			get { return ContentResolver.Instance; }
		}

		public virtual Java.IO.File FilesDir
		{
			get { return Dir(Path.Combine(ActivityThread.AppDataPath, "files")); }
		}

		static Java.IO.File Dir(string path)
		{
			Directory.CreateDirectory(path);
			return new Java.IO.File(path);
		}

		public virtual ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode)
		{
			// This stub ignores the mode and picks the preferences by name alone, unlike Android,
			// which rejects the world-readable and world-writeable modes on newer releases.
			return SharedPreferencesImpl.Get(name);
		}

		public virtual Java.Lang.Object GetSystemService(string name)
		{
			switch (name) {
			case LayoutInflaterService:
				if (_inflater == null)
					_inflater = new LayoutInflater(this);
				return _inflater;
			case WindowService:
				return WindowManagerImpl.Instance;
			case NotificationService:
				return NotificationManager.Instance;
			case AccountService:
				return Android.Accounts.AccountManager.Get(this);
			default:
				return null;
			}
		}

		public virtual void StartActivity(Intent intent)
		{
			ActivityThread.StartActivityFrom(this, intent);
		}

		public TypedArray ObtainStyledAttributes(IAttributeSet set, int[] attrs)
		{
			return TypedArray.Obtain(Resources, set, attrs);
		}

		public string GetString(int resId)
		{
			return Resources.GetString(resId);
		}

		public string GetString(int resId, params object[] formatArgs)
		{
			return Resources.GetString(resId, formatArgs);
		}
	}

	public class ContextWrapper : Context
	{
		/// <summary>
		/// This stub drops the base context, so every member comes from the shared host defaults,
		/// unlike Android, where a ContextWrapper forwards its calls to the base.
		/// </summary>
		public ContextWrapper(Context @base)
		{
		}
	}

	public sealed class ComponentName : Java.Lang.Object
	{
		public ComponentName(string pkg, string cls)
		{
			PackageName = pkg;
			ClassName = cls;
		}

		public ComponentName(Context pkg, Type cls) : this(pkg == null ? ActivityThread.PackageName : pkg.PackageName, cls.FullName)
		{
			ManagedType = cls;
		}

		public string PackageName { get; private set; }

		public string ClassName { get; private set; }

		internal Type ManagedType { get; set; }

		public override string ToString()
		{
			return "ComponentInfo{" + PackageName + "/" + ClassName + "}";
		}
	}

	public class ContentResolver : Java.Lang.Object
	{
		internal static readonly ContentResolver Instance = new ContentResolver();

		internal ContentResolver()
		{
		}
	}

	public enum FileCreationMode
	{
		Private = 0,
		WorldReadable = 1,
		WorldWriteable = 2,
		Append = 32768,
		MultiProcess = 4
	}

	[Flags]
	public enum ActivityFlags
	{
		TaskOnHome = 0x00004000,
		ClearTask = 0x00008000,
		NoAnimation = 0x00010000,
		ReorderToFront = 0x00020000,
		NoUserAction = 0x00040000,
		ClearWhenTaskReset = 0x00080000,
		LaunchedFromHistory = 0x00100000,
		ResetTaskIfNeeded = 0x00200000,
		BroughtToFront = 0x00400000,
		ExcludeFromRecents = 0x00800000,
		PreviousIsTop = 0x01000000,
		ForwardResult = 0x02000000,
		ClearTop = 0x04000000,
		MultipleTask = 0x08000000,
		NewTask = 0x10000000,
		SingleTop = 0x20000000,
		NoHistory = 0x40000000
	}

	public interface IDialogInterface
	{
		void Cancel();
		void Dismiss();
	}

	public enum DialogButtonType
	{
		Positive = -1,
		Negative = -2,
		Neutral = -3
	}

	public class DialogClickEventArgs : EventArgs
	{
		public DialogClickEventArgs(int which)
		{
			Which = which;
		}

		public int Which { get; private set; }
	}

	public abstract class BroadcastReceiver : Java.Lang.Object
	{
		public abstract void OnReceive(Context context, Intent intent);
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
	public sealed class BroadcastReceiverAttribute : Attribute
	{
		public string Name { get; set; }
		public bool Enabled { get; set; }
		public bool Exported { get; set; }
		public string Label { get; set; }
		public string Permission { get; set; }
		public string Process { get; set; }
	}
}
