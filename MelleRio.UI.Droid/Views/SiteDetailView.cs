/*
 * An activity that shows a site's cameras in a grid and tells the view model which grid positions
 * are visible each time scrolling stops. The title is set once from the view model when the
 * activity is created; it is not bound. Home ends the activity.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Widget;
using MelleRio.Core;
using Cirrious.MvvmCross.Binding.BindingContext;
using Object = Java.Lang.Object;
using System.Collections.Generic;
using Android.Views;

namespace MelleRio.UI.Droid
{
	[Activity(Label = "SiteDetailView", ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
	public class SiteDetailView : MelleRioActivity
	{
		public new SiteDetailViewModel ViewModel {
			get {
				return (SiteDetailViewModel)base.ViewModel;
			} 
			set {
				base.ViewModel = value;
			}
		}

		GridView _gridView;

		protected override int OptionsMenuResource
		{ 
			get { return Resource.Menu.SiteDetailViewOptionsMenu; }
		}

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate (bundle);			
			SetContentView(Resource.Layout.SiteDetailView);

			this.SupportActionBar.Title = this.ViewModel.Title;

			_gridView = this.FindViewById<GridView> (Resource.Id.camerasGridView);
			// Reporting only on Idle gives one update per scroll instead of one per frame; nothing
			// is reported before the first scroll.
			_gridView.ScrollStateChanged += (sender, e) => {
				if (e.ScrollState == Android.Widget.ScrollState.Idle) {
					this.UpdateVisibleRows ();
				}
			};
		}

		public override bool OnOptionsItemSelected (IMenuItem item)
		{
			if (item.ItemId == Android.Resource.Id.Home) {
				this.Finish ();
				return true;
			}
			return base.OnOptionsItemSelected (item);
		}

		private void UpdateVisibleRows()
		{
			var rows = new List<int> ();
			// Both ends are inclusive, and the values are adapter positions; for example, a first
			// position of 4 and a last of 9 give 4, 5, 6, 7, 8, 9.
			for (int r = _gridView.FirstVisiblePosition; r <= _gridView.LastVisiblePosition; r++) {
				rows.Add (r);
			}
			this.ViewModel.VisibleRows = rows;
		}
	}
}
