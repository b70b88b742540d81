/*
 * Frame layout that forces its measured size to a width-to-height ratio, 4:3 by default, which can
 * be set from XML attributes or through the public properties. Each property setter requests a new
 * layout. When the restriction is disabled, measuring is left entirely to FrameLayout; otherwise
 * the layout takes the largest box with that ratio that fits the offered size.
 */
using Android.Content;
using Android.Content.Res;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace MelleRio.UI.Droid
{
	public class FixedAspectRatioFrameLayout : FrameLayout
	{
		private bool _disableAspectRatioRestriction;
		private int _aspectRatioWidth = 4;
		private int _aspectRatioHeight = 3;

		/// <summary>
		/// Construction from code keeps the 4:3 defaults.
		/// </summary>
		public FixedAspectRatioFrameLayout(Context context) : base(context)
		{
		}

		public FixedAspectRatioFrameLayout(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			ReadCustomAttributes(context, attrs);
		}

		public FixedAspectRatioFrameLayout(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
		{
			ReadCustomAttributes(context, attrs);
		}

		private void ReadCustomAttributes(Context context, IAttributeSet attributes)
		{
			TypedArray a = context.ObtainStyledAttributes(
					attributes, Resource.Styleable.FixedAspectRatioFrameLayout);

			// Only attributes that actually carry a value are visited, so any missing one keeps
			// its field default.
			for (int i = 0; i < a.IndexCount; ++i)
			{
				int attr = a.GetIndex(i);
				if (attr == Resource.Styleable.FixedAspectRatioFrameLayout_aspectRatioWidth)
				{
					AspectRatioWidth = a.GetInt(attr, 4);
				}
				else if (attr == Resource.Styleable.FixedAspectRatioFrameLayout_aspectRatioHeight)
				{
					AspectRatioHeight = a.GetInt(attr, 3);
				}
			}
			// Recycle returns the TypedArray to the system pool, so it must not be read
			// afterwards.
			a.Recycle();
		}

		public int AspectRatioWidth
		{
			get { return _aspectRatioWidth; }
			set
			{
				_aspectRatioWidth = value;
				RequestLayout();
			}
		}

		public int AspectRatioHeight
		{
			get { return _aspectRatioHeight; }
			set
			{
				_aspectRatioHeight = value;
				RequestLayout();
			}
		}

		public bool DisableAspectRatioRestriction
		{
			get { return _disableAspectRatioRestriction; }
			set
			{
				_disableAspectRatioRestriction = value;
				RequestLayout();
			}
		}

		protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
		{
			if (_disableAspectRatioRestriction)
			{
				base.OnMeasure(widthMeasureSpec, heightMeasureSpec);
			}
			else
			{
				int width = MeasureSpec.GetSize(widthMeasureSpec);
				int height = MeasureSpec.GetSize(heightMeasureSpec);

				// Example: an offered width of 800 at 4:3 gives 800*3/4 = 600; the integer
				// division truncates.
				int heightForWidth = width * _aspectRatioHeight / _aspectRatioWidth;

				int finalWidth, finalHeight;

				// An offered height of 0 never constrains. If the height the ratio needs exceeds
				// the offered height, the width shrinks instead: for an offer of 800x500, 600 >
				// 500, so the result is 500*4/3 = 666 by 500.
				if (height > 0 && heightForWidth > height)
				{
					finalWidth = height * _aspectRatioWidth / _aspectRatioHeight;
					finalHeight = height;
				}
				else
				{
					finalWidth = width;
					finalHeight = heightForWidth;
				}

				// The computed size is passed on as exact specs, so FrameLayout takes exactly that
				// size.
				base.OnMeasure(
						MeasureSpec.MakeMeasureSpec(finalWidth, MeasureSpecMode.Exactly),
						MeasureSpec.MakeMeasureSpec(finalHeight, MeasureSpecMode.Exactly));
			}
		}
	}
}
