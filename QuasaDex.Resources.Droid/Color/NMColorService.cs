/*
 * Looks up a named Android color resource and converts it to a cross-platform MvxColor, falling
 * back to black with a logged warning when the name is unknown.
 */
using Android.Content;
using Cirrious.CrossCore;
using Cirrious.CrossCore.Droid;
using Cirrious.CrossCore.UI;
using QuasaDex.Resources.Core.Color;

namespace QuasaDex.Resources.Droid.Color
{
	public class NMColorService : AbstractResourceService, INMColorService
	{
		private const string ResourceType = "color";

		public NMColorService ()
		{
		}

		public MvxColor GetColor (string key)
		{
			int resourceId = GetResourceId (key, ResourceType);
			if (resourceId != 0) {
				var nativeColor = Resources.GetColor (resourceId);
				// Each channel is copied separately, so alpha is kept.
				return new MvxColor (nativeColor.R, nativeColor.G, nativeColor.B, nativeColor.A);
			}
			Mvx.Warning ("no color for key: {0}", key);
			return MvxColors.Black;
		}
	}
}
