// Part of the plain stand-in for the Android host (Mono.Android): Android.Widget ImageView/ImageButton/ProgressBar (they hold their image and state), Toast.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
	[Register("android/widget/ImageView")]
	public class ImageView : View
	{
		readonly Matrix _matrix = new Matrix();
		ScaleType _scaleType = ScaleType.FitCenter;

		public ImageView(Context context) : base(context)
		{
		}

		public ImageView(Context context, IAttributeSet attrs) : this(context, attrs, 0)
		{
		}

		public ImageView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
		{
			if (attrs == null)
				return;
			var src = AndroidAttr(attrs, "src");
			if (src != null && src != "@null") {
				try {
					Drawable = new Drawable { ResourceId = AppResources.ResolveResourceId(src) };
				} catch (Android.Content.Res.Resources.NotFoundException ex) {
					throw AttributeError(attrs, "android:src=\"" + src + "\": " + ex.Message);
				}
			}
			var scaleType = AndroidAttr(attrs, "scaleType");
			if (scaleType != null)
				_scaleType = ScaleType.Parse(scaleType);
		}

		protected ImageView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}

		public sealed class ScaleType : Java.Lang.Object
		{
			public static readonly ScaleType Matrix = new ScaleType("MATRIX");
			public static readonly ScaleType FitXy = new ScaleType("FIT_XY");
			public static readonly ScaleType FitStart = new ScaleType("FIT_START");
			public static readonly ScaleType FitCenter = new ScaleType("FIT_CENTER");
			public static readonly ScaleType FitEnd = new ScaleType("FIT_END");
			public static readonly ScaleType Center = new ScaleType("CENTER");
			public static readonly ScaleType CenterCrop = new ScaleType("CENTER_CROP");
			public static readonly ScaleType CenterInside = new ScaleType("CENTER_INSIDE");

			readonly string _name;

			ScaleType(string name)
			{
				_name = name;
			}

			internal static ScaleType Parse(string xmlName)
			{
				foreach (var type in new[] { Matrix, FitXy, FitStart, FitCenter, FitEnd, Center, CenterCrop, CenterInside })
					if (string.Equals(type._name.Replace("_", ""), xmlName.Replace("_", ""), StringComparison.OrdinalIgnoreCase))
						return type;
				return FitCenter;
			}

			public override string ToString()
			{
				return _name;
			}
		}

		// What it shows: a BitmapDrawable (SetImageBitmap), a resource drawable (SetImageResource/android:src) or null.
		public Drawable Drawable { get; private set; }

		public virtual void SetImageBitmap(Bitmap bm)
		{
			Drawable = bm == null ? null : new BitmapDrawable(Resources, bm);
		}

		public virtual void SetImageResource(int resId)
		{
			Drawable = resId == 0 ? null : new Drawable { ResourceId = resId };
		}

		public virtual void SetImageDrawable(Drawable drawable)
		{
			Drawable = drawable;
		}

		public Matrix ImageMatrix
		{
			get { return _matrix; }
			set { _matrix.Set(value); }
		}

		public virtual void SetScaleType(ScaleType scaleType)
		{
			_scaleType = scaleType;
		}

		public ScaleType GetScaleType()
		{
			return _scaleType;
		}
	}

	[Register("android/widget/ImageButton")]
	public class ImageButton : ImageView
	{
		public ImageButton(Context context) : base(context) { Clickable = true; }
		public ImageButton(Context context, IAttributeSet attrs) : this(context, attrs, 0) { }
		public ImageButton(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
		{
			if (attrs == null || AndroidAttr(attrs, "clickable") == null)
				Clickable = true;
		}
	}

	[Register("android/widget/ProgressBar")]
	public class ProgressBar : View
	{
		public ProgressBar(Context context) : base(context) { }
		public ProgressBar(Context context, IAttributeSet attrs) : this(context, attrs, 0) { }
		public ProgressBar(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
		{
			var indeterminate = attrs == null ? null : AndroidAttr(attrs, "indeterminate");
			Indeterminate = indeterminate == null || indeterminate == "true";
		}

		public bool Indeterminate { get; set; } = true;
		public int Progress { get; set; }
		public int Max { get; set; } = 100;
	}

	public enum ToastLength
	{
		Short = 0,
		Long = 1
	}

	public class Toast : Java.Lang.Object
	{
		Toast(Context context, string text, ToastLength duration)
		{
			Context = context;
			Text = text;
			Duration = duration;
		}

		public static Toast MakeText(Context context, string text, ToastLength duration)
		{
			return new Toast(context, text, duration);
		}

		public static Toast MakeText(Context context, int resId, ToastLength duration)
		{
			return new Toast(context, context.Resources.GetString(resId), duration);
		}

		public Context Context { get; private set; }

		public string Text { get; private set; }

		public ToastLength Duration { get; set; }

		public void SetText(string s)
		{
			Text = s;
		}

		public virtual void Show()
		{
			Android.App.ActivityThread.RecordToast(this);
		}

		public virtual void Cancel()
		{
		}
	}

	[Register("android/widget/VideoView")]
	public class VideoView : View
	{
		public VideoView(Context context) : base(context) { }
		public VideoView(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public VideoView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }

		public event EventHandler Prepared;
		public event EventHandler Completion;

		// What it was asked to play (SetVideoURI/SetVideoPath), for the host's printing.
		public Android.Net.Uri VideoUri { get; private set; }

		public bool IsPlaying { get; private set; }

		public MediaController MediaController { get; private set; }

		public virtual void SetVideoURI(Android.Net.Uri uri)
		{
			VideoUri = uri;
			IsPlaying = false;
			if (uri != null)
				Post(() => {
					if (VideoUri == uri && Prepared != null)
						Prepared(this, EventArgs.Empty);
				});
		}

		public virtual void SetVideoPath(string path)
		{
			SetVideoURI(path == null ? null : Android.Net.Uri.Parse(path));
		}

		public virtual void SetMediaController(MediaController controller)
		{
			MediaController = controller;
			if (controller != null)
				controller.SetAnchorView(this);
		}

		public virtual void Start()
		{
			if (VideoUri != null)
				IsPlaying = true;
		}

		public virtual void Pause()
		{
			IsPlaying = false;
		}

		public virtual void StopPlayback()
		{
			IsPlaying = false;
		}

		// Host: the clip ends (raises Completion).
		public void CompletePlayback()
		{
			IsPlaying = false;
			if (Completion != null)
				Completion(this, EventArgs.Empty);
		}
	}

	[Register("android/widget/MediaController")]
	public class MediaController : FrameLayout
	{
		public MediaController(Context context) : base(context) { }
		public MediaController(Context context, IAttributeSet attrs) : base(context, attrs) { }

		public View AnchorView { get; private set; }

		public bool IsShowing { get; private set; }

		public virtual void SetAnchorView(View view)
		{
			AnchorView = view;
		}

		public virtual void Show()
		{
			IsShowing = true;
		}

		public virtual void Hide()
		{
			IsShowing = false;
		}
	}
}
