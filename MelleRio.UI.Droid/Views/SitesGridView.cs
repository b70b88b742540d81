/*
 * Fragment showing sites in a grid. It inflates a bound layout and reports the grid's visible rows
 * to ViewModel.VisibleRows each time scrolling stops and each time the view model's Cameras
 * change. The column count follows the screen orientation, set on creation and on every
 * configuration change.
 */
using System;
using Android.Content.Res;
using Android.OS;
using Android.Views;
using Android.Widget;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.Views;
using MelleRio.Core;

namespace MelleRio.UI.Droid {

    public class SitesGridView : MelleRioFragment {

        public new SitesGridViewModel ViewModel {
            get { return (SitesGridViewModel) base.ViewModel; }
            set { base.ViewModel = value; }
        }

        public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView (inflater, container, savedInstanceState);

            var view = this.BindingInflate (Resource.Layout.SitesGridView, container, false);

            BindVisibleRowUpdates ();

            _sitesGridView = view.FindViewById<GridView> (Resource.Id.sitesGridView);
            // Updates only when scrolling settles to Idle, not on every scroll event.
            _sitesGridView.ScrollStateChanged += (sender, e) => {
                if (e.ScrollState == ScrollState.Idle) {
                    UpdateVisibleRows ();
                }
            };

            var configuration = Resources.Configuration;
            UpdateSitesGridViewColumns (configuration);

            return view;
        }

        private void BindVisibleRowUpdates ()
        {
            var set = this.CreateBindingSet<SitesGridView, SitesGridViewModel> ();

            // For("Object") binds no view property; it only serves to run UpdateVisibleRows
            // whenever Cameras changes.
            set.Bind()
                .For ("Object")
                .To (vm => vm.Cameras)
                .WhenSourceChanges (UpdateVisibleRows);

            set.Apply ();
        }

        private void UpdateVisibleRows ()
        {
            // Each call replaces VisibleRows with a freshly computed value from the grid.
            ViewModel.VisibleRows = _sitesGridView.GetVisibleRows ();
        }

        public override void OnConfigurationChanged (Configuration newConfig)
        {
            base.OnConfigurationChanged (newConfig);
            UpdateSitesGridViewColumns (newConfig);
        }

        private void UpdateSitesGridViewColumns (Configuration newConfig)
        {
            // Portrait gives 3 columns and landscape gives 4; any other orientation value leaves
            // the current count unchanged.
            if (newConfig.Orientation == Android.Content.Res.Orientation.Portrait) {
                _sitesGridView.NumColumns = 3;
            }
            else if (newConfig.Orientation == Android.Content.Res.Orientation.Landscape) {
                _sitesGridView.NumColumns = 4;
            }
        }

        private GridView _sitesGridView;
    }
}
