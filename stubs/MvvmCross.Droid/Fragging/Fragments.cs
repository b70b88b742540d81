// Stand-in for MvvmCross 3's Fragging (Cirrious.MvvmCross.Droid.Fragging.Fragments): support fragments with a view model and a binding context.
using System;
using Android.OS;
using Android.Views;
using Cirrious.CrossCore;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;
using Cirrious.MvvmCross.Droid.Views;
using Cirrious.MvvmCross.ViewModels;
using Cirrious.MvvmCross.Views;

namespace Cirrious.MvvmCross.Droid.Fragging.Fragments
{
	public class MvxFragment : Android.Support.V4.App.Fragment, IMvxAndroidView
	{
		readonly MvxFragmentViewModelHolder _holder = new MvxFragmentViewModelHolder ();

		public MvxFragment ()
		{
		}

		public IMvxBindingContext BindingContext {
			get { return _holder.BindingContext (Activity); }
			set { _holder.Context = value; }
		}

		public IMvxViewModel ViewModel {
			get { return _holder.ViewModel; }
			set { _holder.SetViewModel (value, Activity); }
		}

		public View BindingInflate (int resourceId, ViewGroup viewGroup, bool attachToRoot)
		{
			return ((IMvxAndroidBindingContext)BindingContext).BindingInflate (resourceId, viewGroup, attachToRoot);
		}

		/// <summary>The view model type paired with this fragment's type.</summary>
		public Type FindAssociatedViewModelTypeOrNull ()
		{
			return Mvx.Resolve<IMvxViewsContainer> ().GetViewModelType (GetType ());
		}

		/// <summary>Takes the view model cached for this request's type, else loads it.</summary>
		public void EnsureMvxViewModelIsSet (Bundle savedState, MvxViewModelRequest request)
		{
			if (ViewModel == null && request != null && request.ViewModelType != null)
				ViewModel = MvxFragmentViewModelHolder.Load (request);
		}

		public override void OnDestroy ()
		{
			BindingContext.ClearAllBindings ();
			base.OnDestroy ();
		}
	}

	public class MvxDialogFragment : Android.Support.V4.App.DialogFragment, IMvxAndroidView
	{
		readonly MvxFragmentViewModelHolder _holder = new MvxFragmentViewModelHolder ();

		public MvxDialogFragment ()
		{
		}

		public IMvxBindingContext BindingContext {
			get { return _holder.BindingContext (Activity); }
			set { _holder.Context = value; }
		}

		public IMvxViewModel ViewModel {
			get { return _holder.ViewModel; }
			set { _holder.SetViewModel (value, Activity); }
		}

		public View BindingInflate (int resourceId, ViewGroup viewGroup, bool attachToRoot)
		{
			return ((IMvxAndroidBindingContext)BindingContext).BindingInflate (resourceId, viewGroup, attachToRoot);
		}

		/// <summary>Takes the view model the presenter loaded for this dialog.</summary>
		public override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);
			if (ViewModel == null)
				ViewModel = Mvx.Resolve<IMvxMultipleViewModelCache> ().GetAndClear (Mvx.Resolve<IMvxViewsContainer> ().GetViewModelType (GetType ()));
		}

		public override void OnDestroy ()
		{
			BindingContext.ClearAllBindings ();
			base.OnDestroy ();
		}
	}

	/// <summary>The view model and binding context of a fragment (the context is made once the fragment has its activity).</summary>
	class MvxFragmentViewModelHolder
	{
		public IMvxBindingContext Context;

		public IMvxViewModel ViewModel { get; private set; }

		public IMvxBindingContext BindingContext (Android.Content.Context activity)
		{
			return Context ?? (Context = new MvxAndroidBindingContext (activity, ViewModel));
		}

		public void SetViewModel (IMvxViewModel viewModel, Android.Content.Context activity)
		{
			ViewModel = viewModel;
			if (Context != null)
				Context.DataContext = viewModel;
		}

		public static IMvxViewModel Load (MvxViewModelRequest request)
		{
			return Mvx.Resolve<IMvxMultipleViewModelCache> ().GetAndClear (request.ViewModelType)
				?? Mvx.Resolve<IMvxViewModelLoader> ().LoadViewModel (request, null);
		}
	}
}
