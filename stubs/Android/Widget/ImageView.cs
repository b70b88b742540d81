// Part of the plain stand-in for the Android host (Mono.Android): Android.Widget ImageView/ImageButton/ProgressBar (they hold their image and state).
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
		}

		public sealed class ScaleType : Java.Lang.Object
		{
			public static readonly ScaleType Matrix = new ScaleType("MATRIX");

			readonly string _name;

			ScaleType(string name)
			{
				_name = name;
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

		public Matrix ImageMatrix
		{
			get { return _matrix; }
			set { _matrix.Set(value); }
		}

		/// <summary>
		/// The scale type is ignored in this stub and leaves ImageMatrix as it was, whereas Android
		/// keeps it and uses it to fit the drawable into the view.
		/// </summary>
		public virtual void SetScaleType(ScaleType scaleType)
		{
		}
	}

	[Register("android/widget/ImageButton")]
	public class ImageButton : ImageView
	{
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

	[Register("android/widget/VideoView")]
	public class VideoView : View
	{
		public VideoView(Context context, IAttributeSet attrs) : base(context, attrs) { }

		public event EventHandler Prepared;

		// What it was asked to play (SetVideoURI/SetVideoPath), for the host's printing.
		public Android.Net.Uri VideoUri { get; private set; }

		public bool IsPlaying { get; private set; }

		/// <summary>
		/// No media is opened here: Prepared is posted for any non-null URI, whereas Android raises
		/// it only after the player has loaded the video.
		/// </summary>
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

		public virtual void Start()
		{
			if (VideoUri != null)
				IsPlaying = true;
		}
	}
}
