using System;

namespace MelleRio.Core
{
	/// <summary>
	/// Zoom state class.
	/// </summary>
	/// <remarks>
	/// This class holds the zoom and pan state of the displayed image. It is based on a 3x3 matrix, initialized
	/// as the identity matrix.
	/// </remarks>
	public class ZoomState
	{
		/// <summary>
		/// Nine values of a 3x3 matrix, row by row; the constructor sets them to the identity.
		/// </summary>
		private float[] _state = new float[9];


		public ZoomState()
		{
			_state[0] = 1;
			_state[4] = 1;
			_state[8] = 1;
		}

		public ZoomState(ZoomState src)
		{
			// Copies the values, so the two states do not share an array; src must hold at least
			// nine.
			Array.Copy(src._state, _state, _state.Length);
		}

		public float[] State
		{
			get { return _state; }
			// The setter keeps the given array itself, not a copy.
			set { _state = value; }
		}

		// The matrix is stored row by row: scale x, skew x, translation x, skew y, scale y, translation y, ...
		public float GetScale()
		{
			// Only the x scale is read; the zoom is taken as uniform.
			return _state[0];
		}

		public float GetTranslationX()
		{
			return _state[2];
		}

		public float GetTranslationY()
		{
			return _state[5];
		}
	}
}
