/*
 * Holds one camera of a site. State reduces the two flags to a single value, and Equals and
 * GetHashCode both use only VideoInputId, so a camera can serve as a dictionary key or set member.
 */
namespace MelleRio.Core
{
	public class Camera
	{
		public enum CameraState
		{
			Connected,
			Disconnected,
			LoadingHighPriority
		}

		public Camera ()
		{
		}

		public string VideoInputId { get; set; }

		public string Name { get; set; }

		public bool Connected { get; set; }

		public bool HighPriorityConnectionActive { get; set; }

		public CameraState State
		{
			get
			{
				// A disconnected camera reports Disconnected even if HighPriorityConnectionActive
				// is still true.
				if (!Connected) {
					return CameraState.Disconnected;
				}
				return HighPriorityConnectionActive ? CameraState.LoadingHighPriority : CameraState.Connected;
			}
		}

		public override bool Equals (object other)
		{
			if (other is Camera) {
				Camera otherCamera = (Camera)other;
				// A camera whose VideoInputId is null equals no camera, not even itself.
				return otherCamera.VideoInputId != null && otherCamera.VideoInputId.Equals (this.VideoInputId);
			}

			return false;
		}

		public override int GetHashCode ()
		{
			return VideoInputId != null ? VideoInputId.GetHashCode () : 0;
		}
	}
}
