using System;

namespace MelleRio.Core
{
	/// <summary>
	/// Exception, which is thrown if a camera with not allowed connect status is processed.
	/// </summary>
	public class CameraNotConnectedException : Exception
	{
		/// <summary>
		/// The message is always the fixed text; the camera identifies which one failed.
		/// </summary>
		public CameraNotConnectedException(Camera camera) : base("Camera not connected")
		{
			Camera = camera;
		}

		public Camera Camera { get; set; }
	}
}
