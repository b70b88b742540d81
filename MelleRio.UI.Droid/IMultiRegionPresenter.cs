/*
 * Sets out how region hosts and a presenter work together. A host reports whether it can show a
 * view-model request and, if it can, shows the request through the presenter it is given. That
 * presenter can build fragments, dialog fragments, activities or view models from requests, and it
 * registers and unregisters hosts.
 */
using Cirrious.MvvmCross.Droid.Views;
using Cirrious.MvvmCross.Droid.Fragging.Fragments;
using Cirrious.MvvmCross.ViewModels;
using Android.Content;

namespace MelleRio.UI.Droid
{
	public interface IMultiRegionHost
	{
		bool CanShow(MvxViewModelRequest request);

		void Show(IMultiRegionPresenter regionPresenter, MvxViewModelRequest request);

		bool CloseViewModel(IMvxViewModel viewModel);
	}

	public interface IMultiRegionPresenter : IMvxAndroidViewPresenter
	{
		void RegisterMultiRegionHost(IMultiRegionHost host);
		void UnregisterMultiRegionHost(IMultiRegionHost host);

		MvxFragment CreateFragment(MvxViewModelRequest request);
		MvxDialogFragment CreateDialogFragment(MvxViewModelRequest request);

		void CreateActivity(MvxViewModelRequest request, ActivityFlags flags = default(ActivityFlags));

		IMvxViewModel LoadViewModel(MvxViewModelRequest request);
	}
}
