using System.Collections.Generic;
using Cirrious.MvvmCross.Plugins.Messenger;

namespace MelleRio.Core
{
	/// <summary>
	/// Message which is published when new cameras for a site where refreshed and downloaded by the CameraDataService.
	/// </summary>
	public class CameraDataRefreshedMessage : MvxMessage
	{
		/// <summary>
		/// The sender goes to MvxMessage as the publisher; site and cameras are stored as given,
		/// without copying or null checks.
		/// </summary>
		public CameraDataRefreshedMessage(object sender, Site site, IList<Camera> cameras)
			: base(sender)
		{
			Site = site;
			Cameras = cameras;
		}

		/// <summary>
		/// Site whose cameras have been refreshed.
		/// </summary>
		public Site Site { get; private set; }

		/// <summary>
		/// All camera which have been refreshed and changed for the site.
		/// </summary>
		public IList<Camera> Cameras { get; private set; }
	}
}
