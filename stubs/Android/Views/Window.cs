// Part of the plain stand-in for the Android host (Mono.Android): Android.Views.Window with its decor view tree and the window manager/display.
using System;
using Android.Content;
using Android.OS;
using Android.Util;
using Android.Widget;

namespace Android.Views
{
	public class Window : Java.Lang.Object
	{
		readonly Context _context;
		readonly bool _isDialog;
		DecorView _decor;
		FrameLayout _content;
		bool _attached;
		bool _layoutScheduled;
		int _chainedPasses;

		internal Window(Context context, bool isDialog)
		{
			_context = context;
			_isDialog = isDialog;
		}

		public Context Context
		{
			get { return _context; }
		}

		public View DecorView
		{
			get
			{
				EnsureDecor();
				return _decor;
			}
		}

		internal ViewGroup ContentParent
		{
			get
			{
				EnsureDecor();
				return _content;
			}
		}

		public SoftInput SoftInputMode { get; private set; }

		void EnsureDecor()
		{
			if (_decor != null)
				return;
			_decor = new DecorView(_context, this);
			_content = new FrameLayout(_context);
			_content.Id = Android.Resource.Id.Content;
			_decor.AddView(_content, new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));
		}

		public View FindViewById(int id)
		{
			return DecorView.FindViewById(id);
		}

		/// <summary>
		/// Every feature request is reported as granted and nothing is applied in this stub, while
		/// Android applies the feature and throws if it is requested after content has been added
		/// to the window.
		/// </summary>
		public bool RequestFeature(WindowFeatures featureId)
		{
			return true;
		}

		/// <summary>
		/// The mode is only stored here and layout never shrinks or shifts for a keyboard, whereas
		/// Android resizes or pans the window when the soft keyboard shows.
		/// </summary>
		public void SetSoftInputMode(SoftInput mode)
		{
			SoftInputMode = mode;
		}

		internal void SetContentView(View view, ViewGroup.LayoutParams @params)
		{
			ContentParent.RemoveAllViews();
			ContentParent.AddView(view, @params ?? new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));
		}

		internal bool IsAttached
		{
			get { return _attached; }
			set
			{
				if (_attached == value)
					return;
				EnsureDecor();
				_attached = value;
				if (value) {
					_decor.DispatchAttachedToWindow();
					ScheduleLayout();
				} else {
					_decor.DispatchDetachedFromWindow();
				}
			}
		}

		internal void ScheduleLayout()
		{
			if (_layoutScheduled || !_attached)
				return;
			_layoutScheduled = true;
			new Handler(Looper.MainLooper).Post(PerformLayout);
		}

		// Measures and lays out the tree at the screen size (no drawing). Called on the main thread.
		internal void PerformLayout()
		{
			_layoutScheduled = false;
			if (!_attached)
				return;
			var metrics = Android.App.ActivityThread.Metrics;
			int widthSpec, heightSpec;
			if (_isDialog) {
				widthSpec = View.MeasureSpec.MakeMeasureSpec(metrics.WidthPixels * 9 / 10, MeasureSpecMode.Exactly);
				heightSpec = View.MeasureSpec.MakeMeasureSpec(metrics.HeightPixels * 9 / 10, MeasureSpecMode.AtMost);
			} else {
				widthSpec = View.MeasureSpec.MakeMeasureSpec(metrics.WidthPixels, MeasureSpecMode.Exactly);
				heightSpec = View.MeasureSpec.MakeMeasureSpec(metrics.HeightPixels, MeasureSpecMode.Exactly);
			}
			_decor.Measure(widthSpec, heightSpec);
			_decor.Layout(0, 0, _decor.MeasuredWidth, _decor.MeasuredHeight);
			// a pass that asked for another one gets a few more at most
			if (_layoutScheduled) {
				if (++_chainedPasses > 5) {
					_layoutScheduled = false;
					_chainedPasses = 0;
				}
			} else {
				_chainedPasses = 0;
			}
		}
	}

	// The root of a window's view tree.
	sealed class DecorView : FrameLayout
	{
		internal DecorView(Context context, Window window) : base(context)
		{
			Window = window;
		}

		internal Window Window { get; private set; }
	}

	public enum WindowFeatures
	{
		OptionsPanel = 0,
		NoTitle = 1,
		Progress = 2,
		LeftIcon = 3,
		RightIcon = 4,
		IndeterminateProgress = 5,
		ContextMenu = 6,
		CustomTitle = 7,
		ActionBar = 8,
		ActionBarOverlay = 9,
		ActionModeOverlay = 10
	}

	[Flags]
	public enum SoftInput
	{
		StateUnspecified = 0,
		StateUnchanged = 1,
		StateHidden = 2,
		StateAlwaysHidden = 3,
		StateVisible = 4,
		StateAlwaysVisible = 5,
		AdjustUnspecified = 0,
		AdjustResize = 16,
		AdjustPan = 32,
		AdjustNothing = 48
	}

	public interface IWindowManager
	{
		Display DefaultDisplay { get; }
	}

	sealed class WindowManagerImpl : Java.Lang.Object, IWindowManager
	{
		internal static readonly WindowManagerImpl Instance = new WindowManagerImpl();

		public Display DefaultDisplay
		{
			get { return new Display(); }
		}
	}

	public class Display : Java.Lang.Object
	{
		internal Display()
		{
		}

		public void GetMetrics(DisplayMetrics outMetrics)
		{
			outMetrics.SetTo(Android.App.ActivityThread.Metrics);
		}

		public int Width
		{
			get { return Android.App.ActivityThread.Metrics.WidthPixels; }
		}

		public int Height
		{
			get { return Android.App.ActivityThread.Metrics.HeightPixels; }
		}
	}
}

namespace Android.Views.Animations
{
	// Present so that `using Android.Views.Animations;` resolves; no animation runs here.
	public abstract class Animation : Java.Lang.Object
	{
	}
}

namespace Android.Views
{
	[Flags]
	public enum GravityFlags
	{
		NoGravity = 0,
		CenterHorizontal = 1,
		Left = 3,
		Right = 5,
		FillHorizontal = 7,
		CenterVertical = 16,
		Center = 17,
		Top = 48,
		Bottom = 80,
		FillVertical = 112,
		Fill = 119,
		RelativeLayoutDirection = 8388608,
		Start = 8388611,
		End = 8388613
	}
}
