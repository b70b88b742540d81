/*
 * Base view model for screens with a locate-site button. While the view is shown, it listens for
 * SetLocateSiteButtonHiddenMessage and stores the sites that the message lists as lacking a
 * location; the button is hidden exactly when that list is empty. The locate command opens
 * LocateSiteViewModel anchored at the tapped x position. The per-site command publishes
 * LocateNewSiteMessage for whatever subscriber places that site.
 */
using System;
using System.Collections.Generic;
using Cirrious.CrossCore;
using Cirrious.MvvmCross.Plugins.Messenger;
using Cirrious.MvvmCross.ViewModels;
using Cirrious.MvvmCross.Views;

using QuasaDex.Core;

namespace MelleRio.Core
{
	public abstract class AbstractSiteLocatingViewModel : MelleRioViewModel
	{
		MvxSubscriptionToken _setLocateSiteButtonHiddenMessageToken;
		List<Site> _sitesWithoutLocation = new List<Site>();

		protected AbstractSiteLocatingViewModel ()
		{
		}

		public override void OnViewModelWillAppear ()
		{
			base.OnViewModelWillAppear ();
			this.StartMonitoringLocateSiteButtonHiddenMessages ();
		}

		public override void OnViewModelWillDisappear ()
		{
			base.OnViewModelWillDisappear ();
			this.StopMonitoringLocateSiteButtonHiddenMessages ();
		}

		public bool LocateSiteButtonHidden
		{
			// Derived with no backing field; the SitesWithoutLocation setter raises this
			// property's change as well, so bindings stay in step.
			get { return this.SitesWithoutLocation.Count == 0; }
		}

		public List<Site> SitesWithoutLocation 
		{
			get { return this._sitesWithoutLocation; }
			set
			{
				this._sitesWithoutLocation = value;
				this.RaisePropertyChanged (() => this.SitesWithoutLocation);
				this.RaisePropertyChanged (() => this.LocateSiteButtonHidden);
			}
		}

		public IMvxCommand LocateSiteCommand
		{
			get 
			{
				return new MvxCommand<float> (originX =>
				{
					this.ShowLocateSiteViewModel (originX);
				});
			}
		}

		protected virtual void ShowLocateSiteViewModel (float originX)
		{
			var viewDispatcher = Mvx.Resolve<IMvxViewDispatcher> ();
			var parameters = new Dictionary<string, string> ();
			// Only presentation values are sent, all as strings: originX comes from the caller,
			// with a fixed originY of 40 and a 36 by 36 size. The view model itself receives no
			// parameter bundle.
			parameters.Add ("originX", originX.ToString ());
			parameters.Add ("originY", 40.0f.ToString ());
			parameters.Add ("width", 36.0f.ToString ());
			parameters.Add ("height", 36.0f.ToString ());
			var viewModelRequest = new MvxViewModelRequest (typeof (LocateSiteViewModel), null, new MvxBundle (parameters), null);
			viewDispatcher.ShowViewModel (viewModelRequest);
		}

		public IMvxCommand LocateSelectedSiteCommand
		{
			get 
			{
				return new MvxCommand<Site> (site =>
				{
					this.LocateNewSite (site);
				});
			}
		}

		void StartMonitoringLocateSiteButtonHiddenMessages ()
		{
			var messenger = Mvx.Resolve<IMvxMessenger> ();
			// The token is stored so the subscription can be removed on disappear; MvvmCross
			// messenger subscriptions are weak by default, so holding the token also keeps the
			// subscription alive.
			_setLocateSiteButtonHiddenMessageToken = messenger.Subscribe<SetLocateSiteButtonHiddenMessage> (OnSetLocateSiteButtonHidden);
		}

		void StopMonitoringLocateSiteButtonHiddenMessages ()
		{
			var messenger = Mvx.Resolve<IMvxMessenger> ();
			if (_setLocateSiteButtonHiddenMessageToken != null)
			{
				messenger.Unsubscribe<SetLocateSiteButtonHiddenMessage> (_setLocateSiteButtonHiddenMessageToken);
				_setLocateSiteButtonHiddenMessageToken = null;
			}
		}

		void OnSetLocateSiteButtonHidden (SetLocateSiteButtonHiddenMessage message)
		{
			// Assigning through the property raises change notifications for both the list and
			// LocateSiteButtonHidden.
			this.SitesWithoutLocation = message.SitesWithoutLocation;
		}

		#region LocateNewSiteMessage

		/// <summary>
		/// Carries the sites lacking a location; its receiver replaces SitesWithoutLocation with
		/// that list.
		/// </summary>
		public class SetLocateSiteButtonHiddenMessage : MvxMessage
		{
			public SetLocateSiteButtonHiddenMessage (object sender, List<Site> sitesWithoutLocation)
				: base (sender)
			{
				this.SitesWithoutLocation = sitesWithoutLocation;
			}

			public List<Site> SitesWithoutLocation { get; private set; }
		}

		public class LocateNewSiteMessage : MvxMessage
		{
			public LocateNewSiteMessage (object sender, Site site)
				: base (sender)
			{
				this.Site = site;
			}

			public Site Site { get; private set; }
		}

		public void LocateNewSite (Site site)
		{
			var messenger = Mvx.Resolve<IMvxMessenger> ();
			// Published with this view model as the sender; this class does not subscribe to the
			// message itself.
			messenger.Publish<LocateNewSiteMessage> (new LocateNewSiteMessage (this, site));
		}

		#endregion
	}
}
