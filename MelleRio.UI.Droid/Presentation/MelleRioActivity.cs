/*
 * Base activity that queues the view model requests its presenter sends until it can show them. It
 * registers with the presenter in OnCreate and unregisters in OnDestroy. Requests that arrive
 * before OnPostCreate, or while ShouldDelayIncomingViewModelRequests is set, wait in a list.
 * ExecutePendingViewModelRequests replays that list through ShowImmediately. Resume and pause are
 * forwarded to the view model as will-appear and will-disappear.
 */
using System.Collections.Generic;
using Android.OS;
using Android.Views;
using Cirrious.CrossCore;
using Cirrious.MvvmCross.Droid.Views;
using Cirrious.MvvmCross.ViewModels;
using MelleRio.Core;

namespace MelleRio.UI.Droid
{
	/// <summary>
	/// Base of the app's activities: its options menu, and a host for the view models it can show in its regions.
	/// Requests arriving before the activity is created, or while it asks to delay them (an open drawer), wait until it can show them.
	/// </summary>
	public abstract class MelleRioActivity : MvxActionBarActivity, IMultiRegionHost
	{
		/// <summary>
		/// Each entry keeps the presenter that sent the request, so the replay hands it back to
		/// that same presenter, in arrival order.
		/// </summary>
		private readonly List<KeyValuePair<IMultiRegionPresenter, MvxViewModelRequest>> _pendingRequests = new List<KeyValuePair<IMultiRegionPresenter, MvxViewModelRequest>>();
		/// <summary>
		/// Set only in OnPostCreate; before that, every Show call is queued.
		/// </summary>
		private bool _isCreated;

		public new MelleRioViewModel ViewModel
		{
			get { return (MelleRioViewModel)base.ViewModel; }
			set { base.ViewModel = value; }
		}

		/// <summary>
		/// A value of 0 means no menu, since OnCreateOptionsMenu inflates only a nonzero resource.
		/// </summary>
		protected virtual int OptionsMenuResource
		{
			get { return 0; }
		}

		/// <summary>
		/// While this is true, Show queues requests even after creation.
		/// ExecutePendingViewModelRequests clears it before replaying them.
		/// </summary>
		protected bool ShouldDelayIncomingViewModelRequests { get; set; }

		private IMultiRegionPresenter Presenter
		{
			get { return Mvx.Resolve<IMvxAndroidViewPresenter>() as IMultiRegionPresenter; }
		}

		protected override void OnCreate(Bundle bundle)
		{
			// Registered before base.OnCreate. The presenter can hand over its pending requests
			// during registration, and Show queues them because _isCreated is still false.
			Presenter.RegisterMultiRegionHost(this);
			base.OnCreate(bundle);
			// Activities derived from AbstractMenuDrawerActivity get no up arrow.
			if (SupportActionBar != null && !(this is AbstractMenuDrawerActivity))
			{
				SupportActionBar.SetDisplayHomeAsUpEnabled(true);
			}
		}

		protected override void OnPostCreate(Bundle savedInstanceState)
		{
			base.OnPostCreate(savedInstanceState);
			_isCreated = true;
			// With the delay flag set, queued requests stay queued until a subclass calls
			// ExecutePendingViewModelRequests.
			if (!ShouldDelayIncomingViewModelRequests)
			{
				ExecutePendingViewModelRequests();
			}
		}

		protected override void OnResume()
		{
			base.OnResume();
			if (ViewModel != null)
			{
				ViewModel.OnViewModelWillAppear();
			}
		}

		protected override void OnPause()
		{
			if (ViewModel != null)
			{
				ViewModel.OnViewModelWillDisappear();
			}
			base.OnPause();
		}

		protected override void OnDestroy()
		{
			Presenter.UnregisterMultiRegionHost(this);
			base.OnDestroy();
		}

		public override bool OnCreateOptionsMenu(IMenu menu)
		{
			if (OptionsMenuResource != 0)
			{
				MenuInflater.Inflate(OptionsMenuResource, menu);
			}
			return base.OnCreateOptionsMenu(menu);
		}

		#region IMultiRegionHost

		/// <summary>
		/// The base class hosts nothing, so the presenter picks this host for a request only when a
		/// subclass overrides this.
		/// </summary>
		public virtual bool CanShow(MvxViewModelRequest request)
		{
			return false;
		}

		public virtual void Show(IMultiRegionPresenter regionPresenter, MvxViewModelRequest request)
		{
			if (!_isCreated || ShouldDelayIncomingViewModelRequests)
			{
				_pendingRequests.Add(new KeyValuePair<IMultiRegionPresenter, MvxViewModelRequest>(regionPresenter, request));
			}
			else
			{
				ShowImmediately(regionPresenter, request);
			}
		}

		public virtual void ShowImmediately(IMultiRegionPresenter regionPresenter, MvxViewModelRequest request)
		{
			regionPresenter.CreateActivity(request);
		}

		public virtual bool CloseViewModel(IMvxViewModel viewModel)
		{
			// Closes only this activity's own view model, by finishing the activity. Returning
			// true stops the presenter from asking further hosts or falling back to its base
			// handling.
			if (viewModel == base.ViewModel)
			{
				Finish();
				return true;
			}
			return false;
		}

		protected void ExecutePendingViewModelRequests()
		{
			ShouldDelayIncomingViewModelRequests = false;
			// The queue is copied and cleared before the replay. Anything added during the replay
			// goes into the emptied list rather than the one being looped over, which would throw.
			var pendingRequests = new List<KeyValuePair<IMultiRegionPresenter, MvxViewModelRequest>>(_pendingRequests);
			_pendingRequests.Clear();
			foreach (var pending in pendingRequests)
			{
				ShowImmediately(pending.Key, pending.Value);
			}
		}

		#endregion
	}
}
