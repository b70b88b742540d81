/*
 * Turns a raw touch stream into pan deltas and taps. Each event moves the current point into the
 * last point before reading the new position. Move reports the step since the previous event, and
 * Up reports a click when the finger lifts less than 3 pixels from where it went down on each
 * axis.
 */
using System;
using Android.Graphics;
using Android.Views;

namespace MelleRio.UI.Droid
{
	public class PanAndClickGestureDetector
	{
		private Action<float, float> _panPerformed;
		private Action _clickPerformed;
		private PointF _startTouch = new PointF();
		private PointF _lastTouch = new PointF();
		private PointF _currentTouch = new PointF();
		const float MaxDistanceForClick = 3;

		public PanAndClickGestureDetector(Action<float, float> panPerformed, Action clickPerformed)
		{
			_panPerformed = panPerformed;
			_clickPerformed = clickPerformed;
		}

		public void OnTouchEvent(MotionEvent e)
		{
			// Shifting the points before the switch makes the first Move after Down measure its
			// step from the Down position.
			_lastTouch.Set(_currentTouch);
			_currentTouch.X = e.GetX();
			_currentTouch.Y = e.GetY();

			switch (e.Action)
			{
				case MotionEventActions.Down:
					{
						_startTouch.Set(_currentTouch);
						break;
					}
				case MotionEventActions.Move:
					{
						var dx = _currentTouch.X - _lastTouch.X;
						var dy = _currentTouch.Y - _lastTouch.Y;
						_panPerformed(dx, dy);
						break;
					}
				case MotionEventActions.Up:
					{
						if (Math.Abs(_currentTouch.X - _startTouch.X) < MaxDistanceForClick && Math.Abs(_currentTouch.Y - _startTouch.Y) < MaxDistanceForClick)
						{
							_clickPerformed();
						}

						break;
					}
			}
		}
	}
}
