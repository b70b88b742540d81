// Part of the plain stand-in for the Android host (Mono.Android): Android.Views.MotionEvent (one or more pointers, made by the host) and ScaleGestureDetector.
using System;
using Android.Content;

namespace Android.Views
{
	public enum MotionEventActions
	{
		Down = 0,
		Up = 1,
		Move = 2,
		Cancel = 3,
		Outside = 4,
		PointerDown = 5,
		PointerUp = 6,
		Mask = 255,
		PointerIndexMask = 65280,
		PointerIndexShift = 8
	}

	[Flags]
	public enum MetaKeyStates
	{
		None = 0,
		ShiftOn = 1,
		AltOn = 2
	}

	public sealed class MotionEvent : Java.Lang.Object
	{
		float[] _xs;
		float[] _ys;

		MotionEvent()
		{
		}

		public static MotionEvent Obtain(long downTime, long eventTime, MotionEventActions action, float x, float y, MetaKeyStates metaState)
		{
			// The metaState argument is dropped here, while Android keeps it on the event.
			return new MotionEvent { DownTime = downTime, EventTime = eventTime, Action = action, _xs = new[] { x }, _ys = new[] { y } };
		}

		// A touch with several pointers (host-made, e.g. a pinch): pointer i is at (xs[i], ys[i]).
		public static MotionEvent ObtainMultiPointer(long downTime, long eventTime, MotionEventActions action, float[] xs, float[] ys)
		{
			return new MotionEvent { DownTime = downTime, EventTime = eventTime, Action = action, _xs = (float[])xs.Clone(), _ys = (float[])ys.Clone() };
		}

		public MotionEventActions Action { get; set; }

		public MotionEventActions ActionMasked
		{
			get { return (MotionEventActions)((int)Action & (int)MotionEventActions.Mask); }
		}

		public int ActionIndex
		{
			get { return ((int)Action & (int)MotionEventActions.PointerIndexMask) >> (int)MotionEventActions.PointerIndexShift; }
		}

		public long DownTime { get; private set; }

		public long EventTime { get; private set; }

		public int PointerCount
		{
			get { return _xs.Length; }
		}

		public float GetX() { return _xs[0]; }
		public float GetY() { return _ys[0]; }
		public float GetX(int pointerIndex) { return _xs[pointerIndex]; }
		public float GetY(int pointerIndex) { return _ys[pointerIndex]; }

		public void SetLocation(float x, float y)
		{
			var dx = x - _xs[0];
			var dy = y - _ys[0];
			for (var i = 0; i < _xs.Length; i++) {
				_xs[i] += dx;
				_ys[i] += dy;
			}
		}

		/// <summary>
		/// Does nothing here, so the event stays usable afterwards. Android returns it to a pool,
		/// after which it must not be touched.
		/// </summary>
		public void Recycle()
		{
		}

		public override string ToString()
		{
			return string.Format("MotionEvent {{ action={0} x={1} y={2} pointers={3} }}", Action, _xs[0], _ys[0], _xs.Length);
		}
	}

	public class ScaleGestureDetector : Java.Lang.Object
	{
		public interface IOnScaleGestureListener
		{
			bool OnScale(ScaleGestureDetector detector);
			bool OnScaleBegin(ScaleGestureDetector detector);
			void OnScaleEnd(ScaleGestureDetector detector);
		}

		readonly IOnScaleGestureListener _listener;
		readonly float _spanSlop;
		readonly float _minSpan;
		float _initialSpan;
		float _currSpan;
		float _prevSpan;

		public ScaleGestureDetector(Context context, IOnScaleGestureListener listener)
		{
			_listener = listener;
			// The context is unused, and both thresholds are fixed: a 16 dp slop and a 1 px
			// minimum span. Android reads both from the device's view configuration and resources.
			var density = Android.App.ActivityThread.Metrics.Density;
			_spanSlop = 16 * density;
			_minSpan = 1;
		}

		public bool IsInProgress { get; private set; }
		public float FocusX { get; private set; }
		public float FocusY { get; private set; }

		public float ScaleFactor
		{
			get { return _prevSpan > 0 ? _currSpan / _prevSpan : 1; }
		}

		public virtual bool OnTouchEvent(MotionEvent e)
		{
			var action = e.ActionMasked;
			var streamComplete = action == MotionEventActions.Up || action == MotionEventActions.Cancel;
			if (action == MotionEventActions.Down || streamComplete) {
				if (IsInProgress) {
					_listener.OnScaleEnd(this);
					IsInProgress = false;
					_initialSpan = 0;
				}
				if (streamComplete)
					return true;
			}
			var configChanged = action == MotionEventActions.Down || action == MotionEventActions.PointerUp || action == MotionEventActions.PointerDown;
			var skipIndex = action == MotionEventActions.PointerUp ? e.ActionIndex : -1;
			var count = e.PointerCount;
			var div = skipIndex >= 0 ? count - 1 : count;
			float sumX = 0, sumY = 0;
			for (var i = 0; i < count; i++) {
				if (i == skipIndex)
					continue;
				sumX += e.GetX(i);
				sumY += e.GetY(i);
			}
			var focusX = sumX / div;
			var focusY = sumY / div;
			float devX = 0, devY = 0;
			for (var i = 0; i < count; i++) {
				if (i == skipIndex)
					continue;
				devX += Math.Abs(e.GetX(i) - focusX);
				devY += Math.Abs(e.GetY(i) - focusY);
			}
			var spanX = devX / div * 2;
			var spanY = devY / div * 2;
			var span = (float)Math.Sqrt(spanX * spanX + spanY * spanY);
			var wasInProgress = IsInProgress;
			FocusX = focusX;
			FocusY = focusY;
			if (IsInProgress && (span < _minSpan || configChanged)) {
				_listener.OnScaleEnd(this);
				IsInProgress = false;
				_initialSpan = span;
			}
			if (configChanged) {
				_prevSpan = _currSpan = span;
				_initialSpan = span;
			}
			if (!IsInProgress && span >= _minSpan && (wasInProgress || Math.Abs(span - _initialSpan) > _spanSlop)) {
				_prevSpan = _currSpan = span;
				IsInProgress = _listener.OnScaleBegin(this);
			}
			if (action == MotionEventActions.Move) {
				_currSpan = span;
				var updatePrev = true;
				if (IsInProgress)
					updatePrev = _listener.OnScale(this);
				if (updatePrev)
					_prevSpan = _currSpan;
			}
			return true;
		}
	}
}
