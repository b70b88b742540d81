/*
 * Declares a settable camera list and a call that returns the next camera.
 */
using System.Collections.Generic;

namespace MelleRio.Core
{
	public interface ICameraSchedulingService
	{
		IList<Camera> Cameras { get; set; }

		Camera GetNextCamera ();
	}
}
