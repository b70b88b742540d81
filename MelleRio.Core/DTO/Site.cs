/*
 * Holds the data for one monitored site: contact details, coordinates, how many video inputs are
 * connected or disconnected, and how and whether it is armed. Equals and GetHashCode both use only
 * SiteId, so two Site objects with the same id count as one site in sets, dictionaries and
 * lookups.
 */
using System;

namespace MelleRio.Core
{
	public class Site 	
	{
		public enum ArmingType
		{
			ALWAYS_ARMED = 0,
			MANUALLY_ARMED = 1,
			ARMED_BY_INPUT = 2
		}

		public Site ()
		{
		}

		public string SiteId { get; set; }

		public string Name { get; set; }

		public string ContactPerson { get; set; }

		public string PhoneNumber { get; set; }

		public string Email { get; set; }
		
		public float Latitude { get; set; }

		public float Longitude { get; set; }

		public int VideoInputsConnected { get; set; }

		public int VideoInputsDisconnected { get; set; }
		
		public bool HighPriorityConnectionActive { get; set; }

		public ArmingType SiteArmingType { get; set; }

		public bool Armed { get; set; }

		public override bool Equals (object other)
		{
			if (other is Site) {
				Site otherSite = (Site)other;		
				return otherSite.SiteId.Equals (this.SiteId);
			} 

			return false;			
		}

		public override int GetHashCode ()
		{
			return SiteId.GetHashCode ();
		}

	}
}
