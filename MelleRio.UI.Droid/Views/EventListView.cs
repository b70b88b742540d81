/*
 * A fragment that lists events in a grouped list and keeps the checked row in step with the alarm
 * that the view model wants opened. On tablets, the row for AlarmToOpenSection and AlarmToOpenRow
 * is checked on each start and whenever AlarmToOpenRow changes. On phones, all checks are cleared
 * when the fragment is hidden.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Cirrious.MvvmCross.Binding.Droid.Views;
using Cirrious.MvvmCross.Droid.Views;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Plugins.Color;
using Cirrious.CrossCore;
using MelleRio.Core;

namespace MelleRio.UI.Droid
{
    public class EventListView : MelleRioFragment
    {
        ListView _eventList;
		BindableGroupListAdapter _eventListAdapter;

		public new EventListViewModel ViewModel
		{
			get { return (EventListViewModel)base.ViewModel; }
			set { base.ViewModel = value; }
		}

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            // Inflate the layout for this fragment
            var view = this.BindingInflate(Resource.Layout.EventListView, container, false);

            _eventList = view.FindViewById<ListView>(Resource.Id.EventListView);
			_eventList.DividerHeight = 0;
			// The adapter is the one the list view creates for itself; it is read back here so
			// that group and row pairs can be mapped to flat list positions.
			_eventListAdapter = _eventList.Adapter as BindableGroupListAdapter;				

			this.CreateBindings ();
            return view;
        }

		private void CreateBindings()
		{
			var set = this.CreateBindingSet<EventListView, EventListViewModel>();
			// Only AlarmToOpenRow triggers this binding, so a change to the section alone does not
			// update the selection until the next start.
			set.Bind (new Action<object> (obj => this.UpdateInitialSelection ())).For ("Object").To (vm => vm.AlarmToOpenRow);
			set.Apply();
		}

		public override void OnStart ()
		{
			base.OnStart ();
			// Applies the selection on every start, not only when the bound property changes.
			this.UpdateInitialSelection ();
		}

		public override void OnHidden ()
		{
			base.OnHidden ();

			bool isPhone = Mvx.Resolve<IPlatformService> ().IsPhone;
			if (isPhone) {
				this.ResetSelection ();
			}
		}

		private void UpdateInitialSelection()
		{
			bool isTablet = Mvx.Resolve<IPlatformService> ().IsTablet;

			// A value of -1 in either the section or the row means there is no alarm to open.
			if (isTablet && this.ViewModel != null && 
				this.ViewModel.AlarmToOpenSection != -1 && this.ViewModel.AlarmToOpenRow != -1) {

				var pos = _eventListAdapter.GetPositionForGroupAndRow (this.ViewModel.AlarmToOpenSection, this.ViewModel.AlarmToOpenRow);
				// A result of -1 means the pair has no flat position, so nothing is checked.
				if (pos != -1) {
					_eventList.SetItemChecked (pos, true);
				}
			}
		}

		private void ResetSelection()
		{
			// Clears every row rather than only the checked one.
			for (int i = 0; i < this._eventList.Count; i++) {
				this._eventList.SetItemChecked (i, false);
			}
		}
    }
}
