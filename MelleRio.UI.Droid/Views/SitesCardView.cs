/*
 * A fragment that inflates the bound card layout and keeps ViewModel.VisibleRows in step with the
 * list. VisibleRows is recomputed when scrolling comes to rest and whenever the view model's
 * Cameras changes.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using Cirrious.MvvmCross.Binding.BindingContext;
using MelleRio.Core;

namespace MelleRio.UI.Droid
{
	/// <summary>
	/// The sites as cards (phone): each with up to three camera images and "More" for all its cameras.
	/// </summary>
	public class SitesCardView : MelleRioFragment
	{
		private ListView _sitesListView;

		public new SitesCardViewModel ViewModel
		{
			get { return (SitesCardViewModel)base.ViewModel; }
			set { base.ViewModel = value; }
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			base.OnCreateView(inflater, container, savedInstanceState);

			var view = this.BindingInflate(Resource.Layout.SitesCardView, container, false);

			_sitesListView = view.FindViewById<ListView>(Resource.Id.sitesViewList);
			_sitesListView.ScrollStateChanged += (sender, e) =>
			{
				// Only the idle state counts, so the rows are not recomputed on every step of a
				// scroll or fling.
				if (e.ScrollState == ScrollState.Idle)
				{
					UpdateVisibleRows();
				}
			};

			BindVisibleRowUpdates();

			return view;
		}

		private void BindVisibleRowUpdates()
		{
			var set = this.CreateBindingSet<SitesCardView, SitesCardViewModel>();
			// The "Object" binding is used only to get a callback: each change of Cameras calls
			// UpdateVisibleRows.
			set.Bind().For("Object").To(vm => vm.Cameras).WhenSourceChanges(UpdateVisibleRows);
			set.Apply();
		}

		private void UpdateVisibleRows()
		{
			ViewModel.VisibleRows = _sitesListView.GetVisibleRows();
		}
	}
}
