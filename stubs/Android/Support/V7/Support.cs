// Part of the plain stand-in for the Android support library v7 (appcompat, cardview): AppCompatActivity/ActionBarActivity with SupportActionBar, the support ActionBar, CardView.
using Android.Content;
using Android.Runtime;
using Android.Util;

namespace Android.Support.V7.App
{
	[Register("android/support/v7/app/AppCompatActivity")]
	public class AppCompatActivity : Android.Support.V4.App.FragmentActivity
	{
		public AppCompatActivity()
		{
		}

		// The same object as Activity.ActionBar.
		public ActionBar SupportActionBar
		{
			get { return ActionBarInternal; }
		}
	}

	[Register("android/support/v7/app/ActionBarActivity")]
	public class ActionBarActivity : AppCompatActivity
	{
		public ActionBarActivity()
		{
		}
	}

	[Register("android/support/v7/app/ActionBar")]
	public class ActionBar : global::Android.App.ActionBar
	{
		internal ActionBar()
		{
		}
	}
}

namespace Android.Support.V7.AppCompat
{
	// The appcompat library's resource class; present so that `using Android.Support.V7.AppCompat;` resolves.
	public sealed class Resource
	{
		Resource()
		{
		}
	}
}

namespace Android.Support.V7.Widget
{
	[Register("android/support/v7/widget/CardView")]
	public class CardView : Android.Widget.FrameLayout
	{
		public CardView(Context context) : base(context) { }
		public CardView(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public CardView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }
	}
}
