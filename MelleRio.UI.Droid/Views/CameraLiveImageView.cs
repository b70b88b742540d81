/*
 * A composite view that inflates a layout holding a zoomable image and an overlay of status
 * indicators. It passes ImageUrl and the zoom state and events straight through to the inner
 * image. Each indicator is shown or hidden by its own flag. OnLayout moves the indicator container
 * to the image's bottom-right corner, either inside the image or just below it. Taps on the inner
 * image are raised again as clicks on this view.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using MelleRio.Core;

namespace MelleRio.UI.Droid
{
	/// <summary>
	/// A camera's image (zoomable when zoomEnabled is set) with its loading, disconnected and high priority indicators.
	/// </summary>
	[Register("MelleRio.UI.Droid.CameraLiveImageView")]
	public class CameraLiveImageView : FrameLayout
	{
		/// <summary>
		/// Inside puts the container's bottom edge on the image's bottom edge; Outside puts its top
		/// edge there.
		/// </summary>
		public enum StatusIndicatorPosition
		{
			BottomRightInside,
			BottomRightOutside
		}

		private readonly ZoomableMvxImageView _imageView;
		private readonly View _indicatorContainer;
		private readonly View _loadingIndicator;
		private readonly View _disconnectedIndicator;
		private readonly View _highPriorityIndicator;
		/// <summary>
		/// Defaults to BottomRightInside, the enum's first member.
		/// </summary>
		private StatusIndicatorPosition _cameraStatusIndicatorsPosition;

		public CameraLiveImageView(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			LayoutInflater.From(context).Inflate(Resource.Layout.CameraLiveImageView, this, true);

			_imageView = FindViewById<ZoomableMvxImageView>(Resource.Id.LiveImageView);
			_indicatorContainer = FindViewById(Resource.Id.IndicatorContainer);
			_loadingIndicator = FindViewById(Resource.Id.progressBar);
			_disconnectedIndicator = FindViewById(Resource.Id.DisconnectedIndicator);
			_highPriorityIndicator = FindViewById(Resource.Id.HighPriorityIndicator);
			// Re-raises the tap as this view's click, so click listeners and bindings on this view
			// see taps on the image.
			_imageView.Click += (sender, e) => PerformClick();

			// zoomEnabled defaults to false; the typed array is recycled at once and is not used
			// afterwards.
			var a = context.ObtainStyledAttributes(attrs, Resource.Styleable.CameraLiveImageView);
			_imageView.ZoomEnabled = a.GetBoolean(Resource.Styleable.CameraLiveImageView_zoomEnabled, false);
			a.Recycle();
		}

		public string ImageUrl
		{
			get { return _imageView.ImageUrl; }
			set { _imageView.ImageUrl = value; }
		}

		public bool LoadingIndicatorHidden
		{
			// Reports hidden for Invisible as well as Gone, while the setter only ever uses Gone
			// or Visible.
			get { return _loadingIndicator.Visibility != ViewStates.Visible; }
			set { _loadingIndicator.Visibility = value ? ViewStates.Gone : ViewStates.Visible; }
		}

		public bool DisconnectedIndicatorHidden
		{
			get { return _disconnectedIndicator.Visibility != ViewStates.Visible; }
			set { _disconnectedIndicator.Visibility = value ? ViewStates.Gone : ViewStates.Visible; }
		}

		public bool HighPriorityIndicatorHidden
		{
			get { return _highPriorityIndicator.Visibility != ViewStates.Visible; }
			set { _highPriorityIndicator.Visibility = value ? ViewStates.Gone : ViewStates.Visible; }
		}

		public StatusIndicatorPosition CameraStatusIndicatorsPosition
		{
			get { return _cameraStatusIndicatorsPosition; }
			set
			{
				_cameraStatusIndicatorsPosition = value;
				// Asks for a new layout pass so that OnLayout places the indicators again at the
				// new position.
				RequestLayout();
			}
		}

		#region Zoom

		public ZoomState ZoomState
		{
			get { return _imageView.ZoomState; }
			set { _imageView.ZoomState = value; }
		}

		public event EventHandler ZoomStateChanged
		{
			// Subscriptions go straight to the inner image view; this view keeps no handlers of
			// its own.
			add { _imageView.ZoomStateChanged += value; }
			remove { _imageView.ZoomStateChanged -= value; }
		}

		public bool IsZoomed
		{
			get { return _imageView.IsZoomed; }
		}

		public event EventHandler IsZoomedChanged
		{
			add { _imageView.IsZoomedChanged += value; }
			remove { _imageView.IsZoomedChanged -= value; }
		}

		public bool IsInteracting
		{
			get { return _imageView.IsInteracting; }
		}

		public event EventHandler IsInteractingChanged
		{
			add { _imageView.IsInteractingChanged += value; }
			remove { _imageView.IsInteractingChanged -= value; }
		}

		#endregion

		protected override void OnLayout(bool changed, int left, int top, int right, int bottom)
		{
			// The base lays out the children first, and then the indicator container is moved from
			// where the base placed it.
			base.OnLayout(changed, left, top, right, bottom);

			// Example: with the image's right edge at 600 and bottom at 400, and the container 120
			// by 40, x is 480; Inside gives the box (480, 360, 600, 400) and Outside gives (480,
			// 400, 600, 440).
			int x = _imageView.Right - _indicatorContainer.MeasuredWidth;
			int y = _cameraStatusIndicatorsPosition == StatusIndicatorPosition.BottomRightInside
				? _imageView.Bottom - _indicatorContainer.MeasuredHeight
				: _imageView.Bottom;
			_indicatorContainer.Layout(x, y, x + _indicatorContainer.MeasuredWidth, y + _indicatorContainer.MeasuredHeight);
		}
	}
}
