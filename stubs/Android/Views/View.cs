// Part of the plain stand-in for the Android host (Mono.Android): Android.Views.View, the base of every view; holds its state, raises its events, is measured but never drawn.
using System;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Util;

namespace Android.Views
{
	public enum ViewStates
	{
		Visible = 0,
		Invisible = 4,
		Gone = 8
	}

	public enum MeasureSpecMode
	{
		Unspecified = 0,
		Exactly = 1073741824,
		AtMost = -2147483648
	}

	public interface IViewParent
	{
		IViewParent Parent { get; }
		void RequestDisallowInterceptTouchEvent(bool disallowIntercept);
		void RequestLayout();
	}

	[Register("android/view/View")]
	public class View : Java.Lang.Object
	{
		Context _context;
		ViewStates _visibility = ViewStates.Visible;
		ViewGroup.LayoutParams _layoutParams;
		EventHandler _click;
		int _measuredWidth, _measuredHeight;
		int _left, _top, _right, _bottom;

		public View(Context context)
		{
			_context = context;
		}

		public View(Context context, IAttributeSet attrs) : this(context, attrs, 0)
		{
		}

		public View(Context context, IAttributeSet attrs, int defStyle) : this(context)
		{
			if (attrs != null)
				ApplyViewAttributes(attrs);
		}

		#region Attributes

		internal static string AndroidAttr(IAttributeSet attrs, string name)
		{
			return attrs.GetAttributeValue(XmlAttributeSet.AndroidNamespace, name);
		}

		internal static Resources AppResources
		{
			get { return Android.App.ActivityThread.AppResources; }
		}

		internal static InflateException AttributeError(IAttributeSet attrs, string message)
		{
			return new InflateException(attrs.PositionDescription + ": " + message);
		}

		void ApplyViewAttributes(IAttributeSet attrs)
		{
			var id = AndroidAttr(attrs, "id");
			if (id != null) {
				try {
					Id = AppResources.ResolveResourceId(id);
				} catch (Resources.NotFoundException ex) {
					throw AttributeError(attrs, "android:id=\"" + id + "\": " + ex.Message);
				}
			}
			var visibility = AndroidAttr(attrs, "visibility");
			if (visibility != null)
				_visibility = visibility == "gone" ? ViewStates.Gone : visibility == "invisible" ? ViewStates.Invisible : ViewStates.Visible;
			var enabled = AndroidAttr(attrs, "enabled");
			if (enabled != null)
				Enabled = AppResources.ResolveBoolean(enabled);
			var clickable = AndroidAttr(attrs, "clickable");
			if (clickable != null)
				Clickable = AppResources.ResolveBoolean(clickable);
			var background = AndroidAttr(attrs, "background");
			if (background != null && background != "@null") {
				try {
					// Only colors and @ references are handled. A theme reference such as
					// ?attr/... leaves the background unset, where Android resolves it against the
					// theme.
					if (background.StartsWith("#", StringComparison.Ordinal) || background.StartsWith("@color/", StringComparison.Ordinal) || background.StartsWith("@android:color/", StringComparison.Ordinal))
						Background = new ColorDrawable(AppResources.ResolveColor(background));
					else if (background.StartsWith("@", StringComparison.Ordinal))
						Background = new Drawable { ResourceId = AppResources.ResolveResourceId(background) };
				} catch (Resources.NotFoundException ex) {
					throw AttributeError(attrs, "android:background=\"" + background + "\": " + ex.Message);
				}
			}
		}

		#endregion

		public Context Context
		{
			get { return _context; }
		}

		public Resources Resources
		{
			get { return _context != null ? _context.Resources : AppResources; }
		}

		public virtual int Id { get; set; }

		public ViewStates Visibility
		{
			get { return _visibility; }
			set
			{
				if (_visibility == value)
					return;
				_visibility = value;
				RequestLayout();
			}
		}

		public virtual bool Enabled { get; set; } = true;

		public bool Clickable { get; set; }

		public virtual bool Selected { get; set; }

		public virtual bool Activated { get; set; }

		public Java.Lang.Object Tag { get; set; }

		public Drawable Background { get; set; }

		public virtual void SetBackgroundColor(Color color)
		{
			Background = new ColorDrawable(color);
		}

		/// <summary>
		/// Always 0 in this stub, because nothing sets the padding and the android:padding
		/// attributes are never read, unlike Android.
		/// </summary>
		public int PaddingLeft { get; private set; }
		public int PaddingTop { get; private set; }
		public int PaddingRight { get; private set; }
		public int PaddingBottom { get; private set; }

		#region Tree

		public IViewParent Parent { get; internal set; }

		public View RootView
		{
			get
			{
				var view = this;
				while (view.Parent is View)
					view = (View)view.Parent;
				return view;
			}
		}

		internal Window AttachedWindow
		{
			get
			{
				var decor = RootView as DecorView;
				return decor != null && decor.Window.IsAttached ? decor.Window : null;
			}
		}

		public bool IsAttachedToWindow
		{
			get { return AttachedWindow != null; }
		}

		// Visible, and so are all its ancestors up to an attached window.
		public bool IsShown
		{
			get
			{
				View view = this;
				while (true) {
					if (view._visibility != ViewStates.Visible)
						return false;
					var parent = view.Parent as View;
					if (parent == null)
						return view is DecorView && ((DecorView)view).Window.IsAttached;
					view = parent;
				}
			}
		}

		public ViewGroup.LayoutParams LayoutParameters
		{
			get { return _layoutParams; }
			set
			{
				_layoutParams = value;
				RequestLayout();
			}
		}

		internal ViewGroup.LayoutParams LayoutParametersInner
		{
			set { _layoutParams = value; }
		}

		public View FindViewById(int id)
		{
			if (id == 0)
				return null;
			return FindViewTraversal(id);
		}

		public T FindViewById<T>(int id) where T : View
		{
			return (T)FindViewById(id);
		}

		internal virtual View FindViewTraversal(int id)
		{
			return Id == id ? this : null;
		}

		protected virtual void OnFinishInflate()
		{
		}

		internal void PerformFinishInflate()
		{
			OnFinishInflate();
		}

		protected virtual void OnAttachedToWindow()
		{
		}

		protected virtual void OnDetachedFromWindow()
		{
		}

		internal virtual void DispatchAttachedToWindow()
		{
			OnAttachedToWindow();
		}

		internal virtual void DispatchDetachedFromWindow()
		{
			OnDetachedFromWindow();
		}

		#endregion

		#region Measure and layout

		public static class MeasureSpec
		{
			const int ModeMask = unchecked((int)0xC0000000);

			public static int GetSize(int measureSpec)
			{
				return measureSpec & ~ModeMask;
			}

			public static MeasureSpecMode GetMode(int measureSpec)
			{
				return (MeasureSpecMode)(measureSpec & ModeMask);
			}

			public static int MakeMeasureSpec(int size, MeasureSpecMode mode)
			{
				return (size & ~ModeMask) | ((int)mode & ModeMask);
			}
		}

		public int MeasuredWidth { get { return _measuredWidth; } }
		public int MeasuredHeight { get { return _measuredHeight; } }
		public int Width { get { return _right - _left; } }
		public int Height { get { return _bottom - _top; } }
		public int Left { get { return _left; } }
		public int Top { get { return _top; } }
		public int Right { get { return _right; } }
		public int Bottom { get { return _bottom; } }

		protected virtual int SuggestedMinimumWidth { get { return 0; } }
		protected virtual int SuggestedMinimumHeight { get { return 0; } }

		public void Measure(int widthMeasureSpec, int heightMeasureSpec)
		{
			// Calls OnMeasure directly, with no caching and no check that OnMeasure called
			// SetMeasuredDimension. Android enforces that check with an IllegalStateException.
			OnMeasure(widthMeasureSpec, heightMeasureSpec);
		}

		protected virtual void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
		{
			SetMeasuredDimension(GetDefaultSize(SuggestedMinimumWidth, widthMeasureSpec), GetDefaultSize(SuggestedMinimumHeight, heightMeasureSpec));
		}

		protected void SetMeasuredDimension(int measuredWidth, int measuredHeight)
		{
			_measuredWidth = measuredWidth;
			_measuredHeight = measuredHeight;
		}

		public static int GetDefaultSize(int size, int measureSpec)
		{
			var mode = MeasureSpec.GetMode(measureSpec);
			return mode == MeasureSpecMode.Unspecified ? size : MeasureSpec.GetSize(measureSpec);
		}

		public void Layout(int l, int t, int r, int b)
		{
			var oldWidth = Width;
			var oldHeight = Height;
			var changed = l != _left || t != _top || r != _right || b != _bottom;
			_left = l;
			_top = t;
			_right = r;
			_bottom = b;
			if (changed && (oldWidth != Width || oldHeight != Height))
				OnSizeChanged(Width, Height, oldWidth, oldHeight);
			OnLayout(changed, l, t, r, b);
		}

		protected virtual void OnLayout(bool changed, int left, int top, int right, int bottom)
		{
		}

		protected virtual void OnSizeChanged(int w, int h, int oldw, int oldh)
		{
		}

		public virtual void RequestLayout()
		{
			var window = AttachedWindow;
			if (window != null)
				window.ScheduleLayout();
		}

		/// <summary>
		/// Empty: this stub never draws anything, while Android schedules a redraw.
		/// </summary>
		public void Invalidate()
		{
		}

		#endregion

		#region Threading

		public bool Post(Action action)
		{
			return new Handler(Looper.MainLooper).Post(action);
		}

		public bool PostDelayed(Action action, long delayMillis)
		{
			return new Handler(Looper.MainLooper).PostDelayed(action, delayMillis);
		}

		public bool RemoveCallbacks(Action action)
		{
			new Handler(Looper.MainLooper).RemoveCallbacks(action);
			return true;
		}

		#endregion

		#region Click and touch

		public event EventHandler Click
		{
			add
			{
				_click += value;
				Clickable = true;
			}
			remove { _click -= value; }
		}

		public virtual bool PerformClick()
		{
			var handler = _click;
			if (handler == null)
				return false;
			handler(this, EventArgs.Empty);
			return true;
		}

		public event EventHandler<TouchEventArgs> Touch;

		public class TouchEventArgs : EventArgs
		{
			public TouchEventArgs(bool handled, MotionEvent e)
			{
				Handled = handled;
				Event = e;
			}

			public bool Handled { get; set; }

			public MotionEvent Event { get; private set; }
		}

		public virtual bool DispatchTouchEvent(MotionEvent e)
		{
			var touch = Touch;
			if (touch != null && Enabled) {
				var args = new TouchEventArgs(true, e);
				touch(this, args);
				if (args.Handled)
					return true;
			}
			return OnTouchEvent(e);
		}

		public virtual bool OnTouchEvent(MotionEvent e)
		{
			if (!Enabled)
				return Clickable;
			// Any Up event on an enabled, clickable view clicks it. There is no pressed state, no
			// long-click and no check that the Down landed on the view, all of which Android has.
			if (Clickable && e.ActionMasked == MotionEventActions.Up)
				PerformClick();
			return Clickable;
		}

		#endregion

		public override string ToString()
		{
			var name = GetType().Name;
			if (Id != 0) {
				string entry;
				if (AppResources != null && AppResources.Table.TryGetName(Id, "id", out entry))
					return name + "{#" + entry + "}";
			}
			return name;
		}
	}

	public class InflateException : Java.Lang.RuntimeException
	{
		public InflateException(string message) : base(message)
		{
		}

		public InflateException(string message, Exception inner) : base(message, inner)
		{
		}
	}
}
