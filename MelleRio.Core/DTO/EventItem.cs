using Cirrious.CrossCore;
using Newtonsoft.Json;

namespace MelleRio.Core
{
	/// <summary>
	/// An alarm event of a site, with its snapshot and clip.
	/// </summary>
	public class EventItem
	{
		public EventItem ()
		{
		}

		public string AlarmId { get; set; }

		public string Title { get; set; }

		public string DateAndTime { get; set; }

		public string Description { get; set; }

		public string SnapshotUrl { get; set; }

		public string ClipUrl { get; set; }

		public string AlarmSiteId { get; set; }

		public string AlarmVideoInputId { get; set; }

		/// <summary>
		/// The site of the alarm, from the site data.
		/// </summary>
		[JsonIgnore]
		public Site Site
		{
			// Resolved on every read and never stored. JsonIgnore keeps it out of serialized data,
			// so after deserialization it is looked up again from AlarmSiteId.
			get { return Mvx.Resolve<ISiteDataService> ().GetSite (AlarmSiteId); }
		}
	}
}
