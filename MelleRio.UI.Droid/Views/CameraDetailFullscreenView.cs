/*
 * An activity that shows camera images full screen in a pager, with an action bar that overlays
 * the content and hides or shows as the view model's OverlayHidden changes. The title and subtitle
 * are bound to the view model. A capture menu item is enabled from ScreenshotButtonEnabled and
 * runs the save command. Home, and closing this view model, both end the activity. Orientation and
 * screen size changes are handled in place, so the activity and its bindings are not recreated on
 * rotation.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Support.V7.App;
using Android.Util;
using Android.Views;
using Android.Widget;
using Cirrious.MvvmCross.Binding.Droid.Views;
using Cirrious.MvvmCross.Droid.Views;
using Cirrious.MvvmCross.Binding.BindingContext;
using MelleRio.Core;

namespace MelleRio.UI.Droid
{
	/// <summary>
	/// Because these configuration changes are declared, Android calls OnConfigurationChanged
	/// instead of restarting the activity.
	/// </summary>
	[Activity(Label = "CameraDetailFullscreenView", ScreenOrientation = ScreenOrientation.User, ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
	public class CameraDetailFullscreenView : MelleRioActivity
	{
		public new CameraDetailFullscreenViewModel ViewModel
		{
			get { return (CameraDetailFullscreenViewModel)base.ViewModel; }
			set { base.ViewModel = value; }
		}

		protected override int OptionsMenuResource
		{ 
			get { return Resource.Menu.CameraDetailFullscreenViewOptionsMenu; }
		}

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle); 

			// Android requires window features to be requested before SetContentView, so this call
			// must stay above it.
			this.RequestWindowFeature (Android.Views.WindowFeatures.ActionBarOverlay);

			SetContentView(Resource.Layout.CameraDetailFullscreenView);

			this.CreateBindings ();

			var pager = this.FindViewById<BindableViewPager> (Resource.Id.viewPager);
			// Keeps one page on each side of the current page alive in the pager.
			pager.OffscreenPageLimit = 1;
		}

		private void CreateBindings()
		{
			var set = this.CreateBindingSet<CameraDetailFullscreenView, CameraDetailFullscreenViewModel> ();
			set.Bind (this.SupportActionBar).For (b => b.Title).To (vm => vm.Title);
			set.Bind (this.SupportActionBar).For (b => b.Subtitle).To (vm => vm.Subtitle);
			// Binding an Action to OverlayHidden re-runs the visibility update on every change of
			// that property; the value passed in is ignored, and the property is read again from
			// the view model.
			set.Bind (new Action<object> (obj => this.UpdateActionBarVisibility()))
				.For ("Object").To (vm => vm.OverlayHidden);
			set.Apply ();
		}

		private void UpdateActionBarVisibility()
		{
			if (ViewModel.OverlayHidden) {
				this.SupportActionBar.Hide ();
			} else {
				this.SupportActionBar.Show ();
			}
		}

		public override void OnConfigurationChanged (Android.Content.Res.Configuration newConfig)
		{
			base.OnConfigurationChanged (newConfig);
			// Applies the current OverlayHidden state to the action bar again after a rotation.
			UpdateActionBarVisibility ();
		}

		public override bool OnCreateOptionsMenu (Android.Views.IMenu menu)
		{
			var result = base.OnCreateOptionsMenu (menu);

			// The binding is made only when the inflated menu contains the capture item, and each
			// call adds a new binding set.
			if (menu.FindItem (Resource.Id.cameraDetailFullscreenView_button_capture) != null) {
				var set = this.CreateBindingSet<CameraDetailFullscreenView, CameraDetailFullscreenViewModel> ();
				// The lambda looks the menu item up again each time it runs instead of holding a
				// reference to it.
				set.Bind (new Action<object> (obj => menu.FindItem (Resource.Id.cameraDetailFullscreenView_button_capture).SetEnabled (this.ViewModel.ScreenshotButtonEnabled)))
					.For ("Object").To (vm => vm.ScreenshotButtonEnabled);
				set.Apply ();
			}
				
			return result;
		}

		public override bool OnOptionsItemSelected (IMenuItem item)
		{
			if (item.ItemId == Resource.Id.cameraDetailFullscreenView_button_capture) {
				if (this.ViewModel.SaveCurrentImageToCameraCommand.CanExecute ()) {
					this.ViewModel.SaveCurrentImageToCameraCommand.Execute ();
				}
				// Returns true even when the command cannot execute, so the selection is consumed
				// either way.
				return true;
			} else if (item.ItemId == Android.Resource.Id.Home) {
				if (this.ViewModel.CloseCommand.CanExecute ()) {
					this.ViewModel.CloseCommand.Execute ();
				}
				return true;
			}
			return base.OnOptionsItemSelected (item);
		}

		public override bool CloseViewModel (Cirrious.MvvmCross.ViewModels.IMvxViewModel viewModel)
		{
			// The type check is exact, so a subclass of this view model falls through to the base
			// handling.
			if (viewModel.GetType () == typeof(CameraDetailFullscreenViewModel)) {
				this.Finish ();
				return true;
			}
			return base.CloseViewModel (viewModel);
		}
	}
}
