// Part of the plain stand-in for the Android host (Mono.Android): Android.App.ActionBar, one per activity, holding its title, subtitle, visibility and home settings.
using Android.Runtime;

namespace Android.App
{
	[Register("android/app/ActionBar")]
	public class ActionBar : Java.Lang.Object
	{
		internal ActionBar()
		{
			IsShowing = true;
		}

		public virtual string Title { get; set; }

		public virtual string Subtitle { get; set; }

		public bool IsShowing { get; private set; }

		// Host: whether the up (home) button shows.
		public bool DisplayHomeAsUpEnabled { get; private set; }

		public int IconResourceId { get; private set; }

		public virtual void Show()
		{
			IsShowing = true;
		}

		public virtual void Hide()
		{
			IsShowing = false;
		}

		public virtual void SetDisplayHomeAsUpEnabled(bool showHomeAsUp)
		{
			DisplayHomeAsUpEnabled = showHomeAsUp;
		}

		public virtual void SetIcon(int resId)
		{
			IconResourceId = resId;
		}
	}
}
