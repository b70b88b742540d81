/*
 * A login activity that also takes part in presenting other screens. CanShow accepts
 * InfoListViewModel and SitesViewModel in addition to whatever the base accepts. ShowImmediately
 * puts the info list fragment into the drawer container, starts the sites activity with ClearTask,
 * and passes every other request to the base.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Cirrious.MvvmCross.ViewModels;
using MelleRio.Core;

namespace MelleRio.UI.Droid
{
	/// <summary>
	/// The login form; its drawer holds the info list (imprint, licences). The sites replace it once logged in.
	/// </summary>
	[Activity(Label = "", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
	public class LoginView : AbstractMenuDrawerActivity
	{
		/// <summary>
		/// The fragment is added to the drawer container under this tag.
		/// </summary>
		private const string InfoListViewFragmentTag = "InfoListViewFragmentTag";

		public new LoginViewModel ViewModel
		{
			get { return (LoginViewModel)base.ViewModel; }
			set { base.ViewModel = value; }
		}

		protected override int MenuDrawerResourceId
		{
			// The same id serves as the container that the info list fragment is placed into.
			get { return Resource.Id.MenuDrawer; }
		}

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);
			SetContentView(Resource.Layout.LoginView);
		}

		#region Presentation

		public override bool CanShow(MvxViewModelRequest request)
		{
			Type viewModelType = request.ViewModelType;
			return viewModelType == typeof(InfoListViewModel) ||
				   viewModelType == typeof(SitesViewModel) ||
				   base.CanShow(request);
		}

		public override void ShowImmediately(IMultiRegionPresenter regionPresenter, MvxViewModelRequest request)
		{
			Type viewModelType = request.ViewModelType;
			if (viewModelType == typeof(InfoListViewModel))
			{
				var fragment = regionPresenter.CreateFragment(request);
				var transaction = SupportFragmentManager.BeginTransaction();
				// Replace rather than Add, so showing the info list again still leaves only one
				// fragment in the drawer.
				transaction.Replace(Resource.Id.MenuDrawer, fragment, InfoListViewFragmentTag);
				transaction.Commit();
			}
			else if (viewModelType == typeof(SitesViewModel))
			{
				// Starts the sites activity with ClearTask set on the request.
				regionPresenter.CreateActivity(request, ActivityFlags.ClearTask);
			}
			else
			{
				base.ShowImmediately(regionPresenter, request);
			}
		}

		#endregion
	}
}
