/*
 * Fragment showing the camera list. Creating the view inflates a bound layout and sets up
 * bindings. The ListView is hooked so that the visible rows are written back to
 * ViewModel.VisibleRows whenever scrolling stops and whenever the view model's AvailableCameras
 * changes. On tablets, the row at InitiallySelectedIndex is checked when the fragment starts and
 * whenever that index changes, with -1 meaning no selection.
 */
using System;
using Android.Content.Res;
using Android.OS;
using Android.Support.V7.App;
using Android.Views;
using Android.Widget;
using Cirrious.CrossCore;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.Views;
using MelleRio.Core;

namespace MelleRio.UI.Droid {

	public class CameraListView : MelleRioFragment {

        public new CameraListViewModel ViewModel {
            get { return (CameraListViewModel) base.ViewModel; }
            set { base.ViewModel = value; }
        }

		protected override string ActionBarTitle {
			get {
				// Returns null while no view model is set, which makes MelleRioFragment leave the
				// action bar title as it is.
				if (ViewModel != null) {
					return ViewModel.Title;
				}
                return null;
			}
		}

        public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView (inflater, container, savedInstanceState);

            var view = this.BindingInflate (Resource.Layout.CameraListView, container, false);

            CreateBindings ();

            _cameraListView = view.FindViewById <ListView> (Resource.Id.cameraListView);
            // A divider height of 0 removes the separator lines between rows.
            _cameraListView.DividerHeight = 0;
            _cameraListView.ScrollStateChanged += (sender, e) => {
                if (e.ScrollState == ScrollState.Idle) {
                    UpdateVisibleRows ();
                }
            };
            // Only an ActionBarActivity has a support action bar; for any other host this step is
            // skipped.
            var supportActivity = Activity as ActionBarActivity;
            if (supportActivity != null) {
                var supportActionbar = supportActivity.SupportActionBar;
                supportActionbar.Title = ViewModel.Title;
            }

            return view;
        }

        private void CreateBindings ()
        {
            var set = this.CreateBindingSet<CameraListView, CameraListViewModel>();
            // The title binding is made only on phones, as decided by ShouldUpdateActionBarTitle.
            if (ShouldUpdateActionBarTitle ()) {
                set.Bind (Activity.ActionBar)
                   .For (b => b.Title)
                   .To (vm => vm.Title);
			}

            // Binds to no real view property; For("Object") with WhenSourceChanges only runs the
            // callback each time AvailableCameras changes.
            set.Bind ()
                .For ("Object")
                .To (vm => vm.AvailableCameras)
                .WhenSourceChanges (UpdateVisibleRows);

            set.Bind ()
                .For ("Object")
                .To (vm => vm.InitiallySelectedIndex)
                .WhenSourceChanges (UpdateInitialSelection);

            set.Apply();
        }

        private void UpdateVisibleRows ()
        {
            ViewModel.VisibleRows = _cameraListView.GetVisibleRows ();
        }

        public override void OnStart ()
        {
            base.OnStart ();

            UpdateInitialSelection ();
        }

        private void UpdateInitialSelection ()
        {
            var platformService = Mvx.Resolve <IPlatformService> ();
            var isTablet = platformService.IsTablet;

            // All three conditions must hold: a tablet, a view model, and an index other than -1.
            // For example, index 2 checks the third row.
            if (isTablet && ViewModel != null && ViewModel.InitiallySelectedIndex != -1) {
                _cameraListView.SetItemChecked (ViewModel.InitiallySelectedIndex, true);
            }
        }

        private ListView _cameraListView;
    }
}
