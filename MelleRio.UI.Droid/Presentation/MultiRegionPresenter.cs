using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Cirrious.CrossCore;
using Cirrious.CrossCore.Platform;
using Cirrious.MvvmCross.Droid.Fragging.Fragments;
using Cirrious.MvvmCross.Droid.Views;
using Cirrious.MvvmCross.ViewModels;
using Cirrious.MvvmCross.Views;

namespace MelleRio.UI.Droid
{
	/// <summary>
	/// Shows an activity's view model by starting the activity; a fragment's view model goes to the host activity that can show it,
	/// brought to the front (or started first) where needed. Closing asks the hosts first.
	/// </summary>
	public class MultiRegionPresenter : MvxAndroidViewPresenter, IMultiRegionPresenter
	{
		/// <summary>
		/// Hosts are in registration order, so the last one is the most recently created.
		/// </summary>
		private readonly List<IMultiRegionHost> _hosts = new List<IMultiRegionHost>();
		private readonly List<MvxViewModelRequest> _pendingRequests = new List<MvxViewModelRequest>();

		public override void Show(MvxViewModelRequest request)
		{
			// When several hosts can show the request, the newest one wins.
			var host = _hosts.LastOrDefault(h => h.CanShow(request));
			if (host != null)
			{
				// The host is brought to the front first; its Show may still queue the request if
				// it is delaying requests.
				BringToFront(host);
				host.Show(this, request);
			}
			else if (typeof(Activity).IsAssignableFrom(Mvx.Resolve<IMvxViewsContainer>().GetViewType(request.ViewModelType)))
			{
				// An activity view is started directly.
				CreateActivity(request);
			}
			else
			{
				// A fragment with no host waits here until a host that can show it registers.
				_pendingRequests.Add(request);
				StartHostActivityFor(request);
			}
		}

		public override void ChangePresentation(MvxPresentationHint hint)
		{
			var closeHint = hint as MvxClosePresentationHint;
			// Hosts are asked newest first, and the first that closes the view model stops the
			// search. Otherwise the default close runs.
			if (closeHint != null && _hosts.AsEnumerable().Reverse().Any(h => h.CloseViewModel(closeHint.ViewModelToClose)))
			{
				return;
			}
			base.ChangePresentation(hint);
		}

		public void RegisterMultiRegionHost(IMultiRegionHost host)
		{
			_hosts.Add(host);
			// ToList takes a copy, so requests can be removed while looping. Each pending request
			// goes only to the first registering host that can show it.
			foreach (var request in _pendingRequests.Where(host.CanShow).ToList())
			{
				_pendingRequests.Remove(request);
				host.Show(this, request);
			}
		}

		public void UnregisterMultiRegionHost(IMultiRegionHost host)
		{
			_hosts.Remove(host);
		}

		public MvxFragment CreateFragment(MvxViewModelRequest request)
		{
			var fragment = (MvxFragment)Activator.CreateInstance(Mvx.Resolve<IMvxViewsContainer>().GetViewType(request.ViewModelType));
			var arguments = new Bundle();
			// The request's parameters go into the fragment's arguments as JSON under
			// "ParameterValues".
			arguments.PutString("ParameterValues", Mvx.Resolve<IMvxJsonConverter>().SerializeObject(request.ParameterValues));
			fragment.Arguments = arguments;
			return fragment;
		}

		public MvxDialogFragment CreateDialogFragment(MvxViewModelRequest request)
		{
			// The dialog's view model is loaded and cached before the fragment exists.
			LoadViewModel(request);
			return (MvxDialogFragment)Activator.CreateInstance(Mvx.Resolve<IMvxViewsContainer>().GetViewType(request.ViewModelType));
		}

		public void CreateActivity(MvxViewModelRequest request, ActivityFlags flags = default(ActivityFlags))
		{
			var intent = MvxAndroidViewModelRequestTranslator.GetIntentFor(request);
			if ((flags & ActivityFlags.ClearTask) != 0)
			{
				// Android honours ClearTask only together with NewTask.
				flags |= ActivityFlags.NewTask;
			}
			intent.AddFlags(flags);
			Show(intent);
		}

		/// <summary>
		/// Loads the view model before its view exists; the view takes it from the view model cache.
		/// </summary>
		public IMvxViewModel LoadViewModel(MvxViewModelRequest request)
		{
			var viewModel = Mvx.Resolve<IMvxViewModelLoader>().LoadViewModel(request, null);
			Mvx.Resolve<IMvxMultipleViewModelCache>().Cache(viewModel);
			return viewModel;
		}

		/// <summary>
		/// A host below the top activity comes back to the front: the activities above it finish.
		/// </summary>
		private void BringToFront(IMultiRegionHost host)
		{
			var activity = host as Activity;
			// Nothing happens if the host is not an activity, or is already the top activity.
			if (activity != null && Activity != null && activity != Activity)
			{
				var intent = new Intent(Activity, activity.GetType());
				// ClearTop finishes the activities above the host; SingleTop hands the intent to
				// the existing instance instead of creating a new one.
				intent.AddFlags(ActivityFlags.ClearTop | ActivityFlags.SingleTop);
				Show(intent);
			}
		}

		/// <summary>
		/// Starts the activity that can host the request; it gets the request when it registers.
		/// </summary>
		private void StartHostActivityFor(MvxViewModelRequest request)
		{
			var views = Mvx.Resolve<IMvxViewsContainer>();
			// Concrete MelleRioActivity types that have a view model are each instantiated only to
			// ask CanShow. They need a parameterless constructor, and CanShow must not depend on
			// the activity having been created. The first match in type order is used.
			var hostType = Mvx.Resolve<Cirrious.CrossCore.Droid.IMvxAndroidGlobals>().ExecutableAssembly.GetTypes()
				.Where(t => typeof(MelleRioActivity).IsAssignableFrom(t) && !t.IsAbstract && views.GetViewModelType(t) != null)
				.FirstOrDefault(t => ((IMultiRegionHost)Activator.CreateInstance(t)).CanShow(request));
			if (hostType == null)
			{
				throw new InvalidOperationException("No activity can show " + request.ViewModelType.Name);
			}
			// The host activity is started without parameters; it takes the waiting request when
			// it registers.
			CreateActivity(new MvxViewModelRequest(views.GetViewModelType(hostType), null, null, MvxRequestedBy.Unknown));
		}
	}
}
