using Android.OS;
using Android.Views;
using Cirrious.MvvmCross.Droid.Fragging.Fragments;
using MelleRio.Core;

namespace MelleRio.UI.Droid
{
	/// <summary>
	/// A dialog listing the sites without a location; the picked one is placed at the map centre.
	/// </summary>
	public class LocateSiteView : MvxDialogFragment
	{
		/// <summary>
		/// Shown as a dialog by SitesView under its own tag. SitesView uses the same tag to find
		/// and dismiss it on close.
		/// </summary>
		public new LocateSiteViewModel ViewModel
		{
			get { return (LocateSiteViewModel)base.ViewModel; }
			set { base.ViewModel = value; }
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			base.OnCreateView(inflater, container, savedInstanceState);

			return this.BindingInflate(Resource.Layout.LocateSiteView, container, false);
		}
	}
}
