/*
 * Common base for the app's view models. It exposes color, font and platform services, each
 * resolved from the MvvmCross IoC container on every property read. Between OnViewModelWillAppear
 * and OnViewModelWillDisappear it subscribes to the app's foreground and background messages and
 * forwards them to virtual handlers for subclasses to override. A subclass that overrides either
 * hook must call the base version, or the subscriptions will not be made or released.
 */
using System;
using Cirrious.MvvmCross.Plugins.Messenger;
using Cirrious.MvvmCross.ViewModels;
using Cirrious.CrossCore;
using Cirrious.MvvmCross.Views;

using QuasaDex.Core;

namespace MelleRio.Core
{
	public abstract class MelleRioViewModel : MvxViewModel
	{
		protected MelleRioViewModel ()
		{
		}

		public IColorAppearanceService ColorService
		{
			get { return Mvx.Resolve<IColorAppearanceService> (); }
		}

		public IFontAppearanceService FontService
		{
			get { return Mvx.Resolve<IFontAppearanceService> (); }
		}

		public IPlatformService PlatformService
		{
			get { return Mvx.Resolve<IPlatformService> (); }
		}

		public virtual void OnViewModelWillAppear ()
		{
			this.StartMonitoringLifecycleEvents ();
		}

		public virtual void OnViewModelWillDisappear ()
		{
			this.StopMonitoringLifecycleEvents ();
		}

		MvxSubscriptionToken _applicationWillEnterForegroundToken;
		MvxSubscriptionToken _applicationDidEnterBackgroundToken;

		void StartMonitoringLifecycleEvents ()
		{
			var messenger = Mvx.Resolve<IMvxMessenger> ();
			// The tokens are kept both so the handlers can be unsubscribed later and because the
			// messenger holds subscriptions weakly by default.
			this._applicationWillEnterForegroundToken = messenger.Subscribe<ApplicationWillEnterForegroundMessage> (OnApplicationWillEnterForegroundMessage);
			this._applicationDidEnterBackgroundToken = messenger.Subscribe<ApplicationDidEnterBackgroundMessage> (OnApplicationDidEnterBackgroundMessage);
		}

		void StopMonitoringLifecycleEvents ()
		{
			// Each token is checked on its own, so a disappear with no earlier appear, or a
			// repeated disappear, does nothing.
			if (this._applicationWillEnterForegroundToken != null) {
				var messenger = Mvx.Resolve<IMvxMessenger> ();
				messenger.Unsubscribe<ApplicationWillEnterForegroundMessage> (this._applicationWillEnterForegroundToken);
				this._applicationWillEnterForegroundToken = null;
			}

			if (this._applicationDidEnterBackgroundToken != null) {
				var messenger = Mvx.Resolve<IMvxMessenger> ();
				messenger.Unsubscribe<ApplicationDidEnterBackgroundMessage> (this._applicationDidEnterBackgroundToken);
				this._applicationDidEnterBackgroundToken = null;
			}
		}

		/// <summary>
		/// Empty by default; the camera collection view models override it to restart image
		/// updates.
		/// </summary>
		protected virtual void OnApplicationWillEnterForegroundMessage (ApplicationWillEnterForegroundMessage message)
		{
		}

		protected virtual void OnApplicationDidEnterBackgroundMessage (ApplicationDidEnterBackgroundMessage message)
		{
		}
	}
}
