/*
 * Image view for bound images that lets the user pinch to zoom and pan while a URL image is shown,
 * and otherwise places the image by fixed rules. All placement goes through one Matrix, whose
 * values are mirrored into a ZoomState. Each transform updates the matrix, copies its values,
 * keeps the image within bounds and hands the matrix to the view. Placement is recalculated when
 * the bitmap size or the measured size changes: a default image is centered, scaled to a set width
 * if one is given; a non-zoomable image is center-cropped; a zoomable image is fit to center
 * unless a zoom above fit should be kept.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using MelleRio.Core;
using Cirrious.MvvmCross.Binding.Droid.Views;
using Android.Util;

namespace MelleRio.UI.Droid
{
	[Register("MelleRio.UI.Droid.ZoomableMvxImageView")]
	public class ZoomableMvxImageView : MvxImageView, ScaleGestureDetector.IOnScaleGestureListener
	{
		private bool _zoomEnabled;
		private PanAndClickGestureDetector _panAndClickDetector;
		private ScaleGestureDetector _scaleDetector;
		/// <summary>
		/// The one transform used for drawing; _zoomState.State holds a copy of its values.
		/// </summary>
		private Matrix _matrix;
		private ZoomState _zoomState;
		/// <summary>
		/// Size in pixels of the last non-null bitmap; both are 0 without a bitmap, which
		/// HasCurrentDrawable treats as having no image.
		/// </summary>
		private int _currentDrawableWidth, _currentDrawableHeight;
		private int _defaultImageWidthInPx;

		private bool _isInteracting;
		private bool _isZoomed;
		/// <summary>
		/// True between OnScaleBegin and OnScaleEnd, and while true, panning is blocked.
		/// </summary>
		private bool _isScaling;

		/// <summary>
		/// The measured size before the latest OnMeasure, kept so a change in bounds can be
		/// detected.
		/// </summary>
		private int _lastMeasuredWidth, _lastMeasuredHeight;

		public ZoomableMvxImageView(Context context) : base(context)
		{ Initialize(); }

		public ZoomableMvxImageView(Context context, IAttributeSet attributes) : base(context, attributes)
		{ Initialize(); }

		private void Initialize()
		{
			// Scale type Matrix makes the view draw through ImageMatrix, which MatrixUpdated has
			// just set from the identity matrix.
			SetBackgroundColor(Color.Transparent);
			Clickable = true;
			_panAndClickDetector = new PanAndClickGestureDetector(OnPan, OnClick);
			_scaleDetector = new ScaleGestureDetector(Context, this);
			_matrix = new Matrix();
			_zoomState = new ZoomState();
			MatrixUpdated();
			SetScaleType(ImageView.ScaleType.Matrix);
		}

		public bool ZoomEnabled
		{
			// Zoom only counts as enabled once an image URL is bound; a default image alone never
			// zooms.
			get { return _zoomEnabled && ImageUrl != null; }
			set { _zoomEnabled = value; }
		}

		public bool IsInteracting
		{
			get { return _isInteracting; }
			private set
			{
				// The event fires only on a real change, so assigning the same value again stays
				// silent.
				if (_isInteracting != value)
				{
					_isInteracting = value;
					OnIsInteractingChanged();
				}
			}
		}
		public event EventHandler IsInteractingChanged;
		private void OnIsInteractingChanged() { if (IsInteractingChanged != null) IsInteractingChanged(this, null); }

		public bool IsZoomed
		{
			get { return _isZoomed; }
			private set
			{
				if (_isZoomed != value)
				{
					_isZoomed = value;
					OnIsZoomedChanged();
				}
			}
		}
		public event EventHandler IsZoomedChanged;
		private void OnIsZoomedChanged() { if (IsZoomedChanged != null) IsZoomedChanged(this, null); }

		private bool IsScaled
		{
			get
			{
				// An unmeasured view or disabled zoom reports not scaled. Otherwise scaled means
				// above fit-to-center: a 2000x1000 image in a 1000x800 view fits at 0.5, so any
				// scale above 0.5 counts.
				if (MeasuredWidth == 0 || MeasuredHeight == 0 || !ZoomEnabled)
					return false;
				return _zoomState.GetScale() > ScaleToFitCenter(MeasuredWidth, MeasuredHeight,
					_currentDrawableWidth, _currentDrawableHeight);
			}
		}

		public ZoomState ZoomState
		{
			get
			{
				// Returns a copy so callers cannot change the live state, and null while no image
				// URL is set.
				return IsDisplayingImage ? new ZoomState(_zoomState) : null;
			}
			set
			{
				// Null is ignored; otherwise a copy replaces the state and is written back into
				// the matrix.
				if (value != null)
				{
					_zoomState = new ZoomState(value);
					ZoomStateUpdated();
				}
			}
		}
		public event EventHandler ZoomStateChanged;

		public int DefaultImageWidthInPx
		{
			get { return _defaultImageWidthInPx; }
			set
			{
				_defaultImageWidthInPx = value;
				// Re-centers at once if the default image is on screen.
				UpdateDefaultImageIfCurrentlyDisplayed();
			}
		}

		public override void SetImageBitmap(Bitmap bm)
		{
			if (bm != null)
			{
				// The old size is kept so that placement is only recalculated, and
				// ImageDimensionsChanged only raised, when the size actually differs; a new bitmap
				// of the same size keeps the current zoom.
				var oldWidth = _currentDrawableWidth;
				var oldHeight = _currentDrawableHeight;
				base.SetImageBitmap(bm);
				_currentDrawableWidth = bm.Width;
				_currentDrawableHeight = bm.Height;

				if (oldWidth != _currentDrawableWidth || oldHeight != _currentDrawableHeight)
				{
					DrawableHasChanged(oldWidth, oldHeight);
					EventHandler<Tuple<int, int>> changed = ImageDimensionsChanged;
					if (changed != null)
					{
						changed(this, Tuple.Create(_currentDrawableWidth, _currentDrawableHeight));
					}
				}
			}
			else
			{
				// A null bitmap clears the size without recalculating placement or raising any
				// event.
				_currentDrawableWidth = 0;
				_currentDrawableHeight = 0;
				base.SetImageBitmap(null);
			}
		}

		public event EventHandler<Tuple<int, int>> ImageDimensionsChanged;

		private void UpdateDefaultImageIfCurrentlyDisplayed()
		{
			// update the image scale if the image is a default image whose bitmap is loaded
			if (IsDisplayingDefaultImage && HasCurrentDrawable)
			{
				UpdateImageTranslationAndScale(MeasuredWidth, MeasuredHeight, _currentDrawableWidth, _currentDrawableHeight);
			}
		}

		protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
		{
			_lastMeasuredWidth = MeasuredWidth;
			_lastMeasuredHeight = MeasuredHeight;

			base.OnMeasure(widthMeasureSpec, heightMeasureSpec);

			if (_lastMeasuredWidth != MeasuredWidth || _lastMeasuredHeight != MeasuredHeight)
			{
				BoundsHaveChanged(_lastMeasuredWidth, _lastMeasuredHeight);
			}
		}

		private void BoundsHaveChanged(int oldBoundsWidth, int oldBoundsHeight)
		{
			// Passes the old bounds so WasZoomedOut judges the zoom against the fit scale of the
			// previous size.
			if (HasCurrentDrawable)
			{
				UpdateImageTranslationAndScale(oldBoundsWidth, oldBoundsHeight, _currentDrawableWidth, _currentDrawableHeight);
			}
		}

		private void DrawableHasChanged(int oldDrawableWidth, int oldDrawableHeight)
		{
			// if DrawableHasChanged is called, but bounds haven't been calculated yet, then request layout, which will result into calling BoundsHaveChanged
			if (HasKnownBounds)
			{
				UpdateImageTranslationAndScale(MeasuredWidth, MeasuredHeight, oldDrawableWidth, oldDrawableHeight);
			}
			else
			{
				RequestLayout();
			}
		}

		/// <summary>
		/// The arguments describe the previous container or drawable and are used only by
		/// WasZoomedOut; the new placement always uses the current measured and bitmap sizes.
		/// </summary>
		private void UpdateImageTranslationAndScale(int containerWidth, int containerHeight, int drawableWidth, int drawableHeight)
		{
			if (IsDisplayingDefaultImage)
			{
				if (_defaultImageWidthInPx > 0)
				{
					// Example: a default width of 200 px on a 100 px wide bitmap gives scale 2.0,
					// and the image is then centered.
					float scale = (float)_defaultImageWidthInPx / _currentDrawableWidth;
					CenterWithScaling(MeasuredWidth, MeasuredHeight, _currentDrawableWidth, _currentDrawableHeight, scale);
				}
				else
				{
					CenterWithoutScaling(MeasuredWidth, MeasuredHeight, _currentDrawableWidth, _currentDrawableHeight);
				}
			}
			else if (!ZoomEnabled)
			{
				CropCenter(MeasuredWidth, MeasuredHeight, _currentDrawableWidth, _currentDrawableHeight);
			}
			else if (IsDisplayingImage)
			{
				// if zoom was never set, let it be
				// if there is already a zoom state setup, and was zoomed out below scale to fit - fit to center
				if (_matrix.IsIdentity || WasZoomedOut(containerWidth, containerHeight, drawableWidth, drawableHeight))
				{
					FitCenter(MeasuredWidth, MeasuredHeight, _currentDrawableWidth, _currentDrawableHeight);
				}
			}

			// IsZoomed is refreshed even when no branch changed the matrix.
			IsZoomed = IsScaled;
		}

		private bool HasCurrentDrawable
		{
			get { return _currentDrawableWidth != 0 && _currentDrawableHeight != 0; }
		}

		private bool HasKnownBounds
		{
			get { return MeasuredWidth != 0 && MeasuredHeight != 0; }
		}

		private bool IsDisplayingDefaultImage
		{
			// A default image counts only while no URL is bound.
			get { return DefaultImagePath != null && ImageUrl == null; }
		}

		private bool IsDisplayingImage
		{
			get { return ImageUrl != null; }
		}

		private bool IsFirstBoundsCalculation(int oldBoundsWidth, int oldBoundsHeight)
		{
			return oldBoundsWidth == 0 && oldBoundsHeight == 0;
		}

		private bool WasZoomedOut(int containerWidth, int containerHeight, int drawableWidth, int drawableHeight)
		{
			// Includes equality, so an image left exactly at fit scale is fit again after a
			// resize.
			return _zoomState.GetScale() <= ScaleToFitCenter(containerWidth, containerHeight, drawableWidth, drawableHeight);
		}

		public override bool OnTouchEvent(MotionEvent e)
		{
			if (ZoomEnabled)
			{
				// Up or Cancel ends the interaction and lets the parent intercept touches again.
				if (e.Action == MotionEventActions.Up || e.Action == MotionEventActions.Cancel)
				{
					// clear interaction flags
					IsInteracting = false;
					Parent.RequestDisallowInterceptTouchEvent(false);
				}
				else if (IsScaled)
				{
					// when is being interacted with, and zoomed in - disable scroll events on parent
					IsInteracting = true;
					Parent.RequestDisallowInterceptTouchEvent(true);
				}

				// The scale detector sees each event before the pan detector, so OnScaleBegin sets
				// _isScaling before OnPan can translate during a pinch.
				_scaleDetector.OnTouchEvent(e);

				// follows every touch, so that a tap clicks and a pan starts from this gesture's last touch
				_panAndClickDetector.OnTouchEvent(e);

				// Returning true claims the whole gesture, so the following Move and Up events
				// keep arriving here.
				return true;
			}
			else
			{
				// when zoom is requested but there is no image yet, consume touches if there is a default image in place
				if (_zoomEnabled && DefaultImagePath != null)
				{
					return true;
				}

				return base.OnTouchEvent(e);
			}
		}

		private void OnPan(float deltaX, float deltaY)
		{
			// can pan image while zoomed in, when not scaling
			if (!_isScaling && IsScaled)
			{
				TryPostTranslate(deltaX, deltaY);
			}
		}

		private void OnClick()
		{
			// Turns a tap reported by the pan detector into a standard click, so the view's click
			// listeners fire.
			PerformClick();
		}

		#region OnScaleGestureListener

		/// <summary>
		/// The start of a pinch takes the touch stream from the parent and blocks panning until
		/// OnScaleEnd.
		/// </summary>
		public bool OnScaleBegin(ScaleGestureDetector gestureDetector)
		{
			IsInteracting = true;
			Parent.RequestDisallowInterceptTouchEvent(true);
			_isScaling = true;
			return true;
		}

		public bool OnScale(ScaleGestureDetector gestureDetector)
		{
			// current scale
			var currentScale = _zoomState.GetScale();

			// gesture scale factor
			var gestureScaleFactor = gestureDetector.ScaleFactor;

			var scaled = currentScale * gestureScaleFactor;

			var fitCenterScale = ScaleToFitCenter(MeasuredWidth, MeasuredHeight, _currentDrawableWidth, _currentDrawableHeight);

			// Zoom-out is clamped to the fit scale: at a current scale of 0.8 with fit 0.5, a
			// factor of 0.5 would give 0.4, so the factor becomes 0.625 and the result is exactly
			// 0.5. Nothing here limits zooming in.
			if (scaled < fitCenterScale)
			{
				gestureScaleFactor = fitCenterScale / currentScale;
				scaled = currentScale * gestureScaleFactor;
			}

			// check image fits with the zoom, if not - zoom focus preferences are reset

			if (_currentDrawableWidth * scaled <= MeasuredWidth || _currentDrawableHeight * scaled <= MeasuredHeight)
			{
				// when image is smaller than container, ignore gesture begin focus by scale from central point, to ensure images stays in center
				TryPostScale(gestureScaleFactor, (float)MeasuredWidth / 2, (float)MeasuredHeight / 2);
			}
			else
			{
				// scale with proper focus, otherwise
				TryPostScale(gestureScaleFactor, gestureDetector.FocusX, gestureDetector.FocusY);
			}

			// Returning true tells the detector the factor was used, so the next ScaleFactor is
			// measured from this event.
			return true;
		}

		public void OnScaleEnd(ScaleGestureDetector gestureDetector)
		{
			_isScaling = false;
		}
		#endregion

		#region transform

		/// <summary>
		/// The translation is applied after the existing transform, in view coordinates, and the
		/// values are copied into the state before KeepInBounds reads them.
		/// </summary>
		private void PostTranslate(float tx, float ty, bool keepInBounds = false)
		{
			_matrix.PostTranslate(tx, ty);
			_matrix.GetValues(_zoomState.State);
			if (keepInBounds) KeepInBounds();
			MatrixUpdated();
		}

		private void TryPostTranslate(float tx, float ty)
		{
			PostTranslate(tx, ty, true);
		}

		private void TryPostScale(float scale)
		{
			_matrix.PostScale(scale, scale);
			_matrix.GetValues(_zoomState.State);
			KeepInBounds();
			MatrixUpdated();
		}

		private void TryPostScale(float scale, float px, float py)
		{
			_matrix.PostScale(scale, scale, px, py);
			_matrix.GetValues(_zoomState.State);
			KeepInBounds();
			MatrixUpdated();
		}

		private void CenterWithoutScaling(int containerWidth, int containerHeight, int imageWidth, int imageHeight)
		{
			CenterWithScaling(containerWidth, containerHeight, imageWidth, imageHeight, 1);
		}

		private void FitCenter(int containerWidth, int containerHeight, int imageWidth, int imageHeight)
		{
			float scale = ScaleToFitCenter(containerWidth, containerHeight, imageWidth, imageHeight);
			CenterWithScaling(containerWidth, containerHeight, imageWidth, imageHeight, scale);
		}

		/// <summary>
		/// Example: scale 0.5 on a 2000x1000 image in a 1000x800 view gives 1000x500, leftovers of
		/// 0 and 300, so the image moves by (0, 150).
		/// </summary>
		private void CenterWithScaling(int containerWidth, int containerHeight, int imageWidth, int imageHeight, float scale)
		{
			_matrix.SetScale(scale, scale);

			float imageScaledWidth = scale * imageWidth;
			float imageScaledHeight = scale * imageHeight;

			float leftoverWidth = containerWidth - imageScaledWidth;
			float leftoverHeight = containerHeight - imageScaledHeight;

			leftoverWidth /= 2;
			leftoverHeight /= 2;

			TryPostTranslate(leftoverWidth, leftoverHeight);
		}

		/**
		 * Calculates minimal zoom scale to show whole image inside container. 
		 */
		private float ScaleToFitCenter(int containerWidth, int containerHeight, int imageWidth, int imageHeight)
		{
			// Example: a 1000x800 view and a 2000x1000 image give 0.5 and 0.8, and the smaller
			// value, 0.5, shows the whole image.
			float scaleX = (float)containerWidth / imageWidth;
			float scaleY = (float)containerHeight / imageHeight;
			return Math.Min(scaleX, scaleY);
		}

		private void CropCenter(int containerWidth, int containerHeight, int imageWidth, int imageHeight)
		{
			float scale = ScaleToCropCenter(containerWidth, containerHeight, imageWidth, imageHeight);
			_matrix.SetScale(scale, scale);

			float imageScaledWidth = scale * imageWidth;
			float imageScaledHeight = scale * imageHeight;

			float leftoverWidth = containerWidth - imageScaledWidth;
			float leftoverHeight = containerHeight - imageScaledHeight;

			leftoverWidth /= 2;
			leftoverHeight /= 2;
			PostTranslate(leftoverWidth, leftoverHeight, false);
		}

		/**
		 * Calculates maximal scale. This snipped will guarantee that no space inside container is free.
		 */
		private float ScaleToCropCenter(int containerWidth, int containerHeight, int imageWidth, int imageHeight)
		{
			// The same example gives the larger value, 0.8: the image becomes 1600x800, fills the
			// height and overflows the width by 300 px on each side.
			float scaleX = (float)containerWidth / imageWidth;
			float scaleY = (float)containerHeight / imageHeight;
			return Math.Max(scaleX, scaleY);
		}

		private void KeepInBounds()
		{
			float scale = _zoomState.GetScale();
			float translationX = _zoomState.GetTranslationX();
			float translationY = _zoomState.GetTranslationY();

			// Each axis gets the correction needed to bring its translation back into the allowed
			// range.
			float fixTransX = GetFixTrans(
				translationX, MeasuredWidth, _currentDrawableWidth * scale);

			float fixTransY = GetFixTrans(
				translationY, MeasuredHeight, _currentDrawableHeight * scale);

			if (fixTransX != 0 || fixTransY != 0)
			{
				// The correction goes only into the matrix; MatrixUpdated, which follows every
				// call here, copies it into the state.
				_matrix.PostTranslate(
					fixTransX != 0 ? fixTransX : 0,
					fixTransY != 0 ? fixTransY : 0);
			}
		}

		/// <summary>
		/// Content no larger than the view must stay fully inside, so the translation must lie in
		/// [0, view-content]; larger content must cover the view, so it must lie in [view-content,
		/// 0]. Example: view 1000, content 1600, translation -700 is below -600, so this returns
		/// 100.
		/// </summary>
		private static float GetFixTrans(float trans, float viewSize, float contentSize)
		{
			float minTrans, maxTrans;

			if (contentSize <= viewSize)
			{
				minTrans = 0;
				maxTrans = viewSize - contentSize;
			}
			else
			{
				minTrans = viewSize - contentSize;
				maxTrans = 0;
			}

			if (trans < minTrans)
				return -trans + minTrans;
			if (trans > maxTrans)
				return -trans + maxTrans;
			return 0;
		}
		#endregion

		/**
		 * Sets imageView matrix with current zoom settings ant invalidates view
		 */
		private void MatrixUpdated()
		{
			// The state is refreshed from the matrix after the assignment, so it includes any
			// KeepInBounds correction.
			ImageMatrix = _matrix;

			_matrix.GetValues(_zoomState.State);

			Invalidate();

			// ZoomStateChanged is raised only for URL images, so placing a default image does not
			// report a zoom.
			if (IsDisplayingImage)
			{
				if (ZoomStateChanged != null)
					ZoomStateChanged(this, null);
			}

			IsZoomed = IsScaled;
		}

		/**
		 * Sets zoom settings to existing matrix ant invalidates view
		 */
		private void ZoomStateUpdated()
		{
			// Works the other way from MatrixUpdated: the state drives the matrix. No
			// ZoomStateChanged is raised and no bounds correction is applied.
			_matrix.SetValues(_zoomState.State);
			ImageMatrix = _matrix;

			Invalidate();

			IsZoomed = IsScaled;
		}
	}
}
