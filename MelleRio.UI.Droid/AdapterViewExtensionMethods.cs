/*
 * Lists the adapter positions now on screen, first to last visible inclusive; for example, first 3
 * and last 5 give [3, 4, 5].
 */
using Android.Widget;
using System.Collections.Generic;

namespace MelleRio.UI.Droid
{
	public static class AdapterViewExtensionMethods
	{
		public static IList<int> GetVisibleRows(this AdapterView view)
		{
			var visibleRows = new List<int>();
			
			for (var i = view.FirstVisiblePosition; i <= view.LastVisiblePosition; i++)
			{
				visibleRows.Add(i);
			}

			return visibleRows;
		}
	}
}
