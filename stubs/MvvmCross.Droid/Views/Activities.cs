// Stand-in for MvvmCross 3's Android views (Cirrious.MvvmCross.Droid.Views): lifetime monitor, the activity base with its view model and binding context, the view presenter.
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Cirrious.CrossCore;
using Cirrious.CrossCore.Droid;
using Cirrious.CrossCore.Platform;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;
using Cirrious.MvvmCross.ViewModels;
using Cirrious.MvvmCross.Views;

namespace Cirrious.MvvmCross.Droid.Views
{
	public interface IMvxAndroidActivityLifetimeListener
	{
		void OnCreate (Activity activity);

		void OnStart (Activity activity);

		void OnResume (Activity activity);

		void OnPause (Activity activity);

		void OnStop (Activity activity);

		void OnDestroy (Activity activity);
	}

	public interface IMvxAndroidCurrentTopActivity
	{
		Activity Activity { get; }
	}

	/// <summary>Follows the activities' lifecycle and knows the top activity.</summary>
	public class MvxAndroidLifetimeMonitor : IMvxAndroidActivityLifetimeListener, IMvxAndroidCurrentTopActivity
	{
		public Activity Activity { get; private set; }

		public virtual void OnCreate (Activity activity)
		{
			Activity = activity;
		}

		public virtual void OnStart (Activity activity)
		{
		}

		public virtual void OnResume (Activity activity)
		{
			Activity = activity;
		}

		public virtual void OnPause (Activity activity)
		{
		}

		public virtual void OnStop (Activity activity)
		{
		}

		public virtual void OnDestroy (Activity activity)
		{
			if (Activity == activity)
				Activity = null;
		}
	}

	public interface IMvxAndroidSplashScreenActivity
	{
	}

	public interface IMvxAndroidView : IMvxView, IMvxBindingContextOwner
	{
	}

	/// <summary>The launch data of an activity's view model request, carried in its intent.</summary>
	public static class MvxAndroidViewModelRequestTranslator
	{
		public const string ExtrasKey = "MvxLaunchData";

		class LaunchData
		{
			public string ViewModelType { get; set; }

			public IDictionary<string, string> ParameterValues { get; set; }

			public IDictionary<string, string> PresentationValues { get; set; }
		}

		public static Intent GetIntentFor (MvxViewModelRequest request)
		{
			var viewType = Mvx.Resolve<IMvxViewsContainer> ().GetViewType (request.ViewModelType);
			var intent = new Intent (Mvx.Resolve<IMvxAndroidGlobals> ().ApplicationContext, viewType);
			var data = new LaunchData {
				ViewModelType = request.ViewModelType.AssemblyQualifiedName,
				ParameterValues = request.ParameterValues,
				PresentationValues = request.PresentationValues
			};
			intent.PutExtra (ExtrasKey, Mvx.Resolve<IMvxJsonConverter> ().SerializeObject (data));
			return intent;
		}

		public static MvxViewModelRequest GetRequestFromIntent (Intent intent, Type viewType)
		{
			var text = intent != null ? intent.GetStringExtra (ExtrasKey) : null;
			if (text == null) {
				var viewModelType = Mvx.Resolve<IMvxViewsContainer> ().GetViewModelType (viewType);
				return viewModelType != null ? new MvxViewModelRequest (viewModelType, null, null, MvxRequestedBy.Unknown) : null;
			}
			var data = Mvx.Resolve<IMvxJsonConverter> ().DeserializeObject<LaunchData> (text);
			return new MvxViewModelRequest (Type.GetType (data.ViewModelType, true), new MvxBundle (data.ParameterValues), data.PresentationValues != null ? new MvxBundle (data.PresentationValues) : null, MvxRequestedBy.Unknown);
		}
	}

	/// <summary>An AppCompat activity with its view model (loaded from its intent) and binding context; reports its lifecycle to the lifetime listener.</summary>
	public abstract class MvxActionBarActivity : Android.Support.V7.App.ActionBarActivity, IMvxAndroidView
	{
		IMvxViewModel _viewModel;

		protected MvxActionBarActivity ()
		{
		}

		public IMvxBindingContext BindingContext { get; set; }

		public IMvxViewModel ViewModel {
			get { return _viewModel; }
			set {
				_viewModel = value;
				if (BindingContext != null)
					BindingContext.DataContext = value;
			}
		}

		protected override void OnCreate (Bundle bundle)
		{
			BindingContext = new MvxAndroidBindingContext (this, _viewModel);
			Listener (l => l.OnCreate (this));
			base.OnCreate (bundle);
			if (_viewModel == null && !(this is IMvxAndroidSplashScreenActivity)) {
				var request = MvxAndroidViewModelRequestTranslator.GetRequestFromIntent (Intent, GetType ());
				if (request != null)
					ViewModel = Mvx.Resolve<IMvxMultipleViewModelCache> ().GetAndClear (request.ViewModelType)
						?? Mvx.Resolve<IMvxViewModelLoader> ().LoadViewModel (request, null);
			}
		}

		protected override void OnStart ()
		{
			base.OnStart ();
			Listener (l => l.OnStart (this));
		}

		protected override void OnResume ()
		{
			base.OnResume ();
			Listener (l => l.OnResume (this));
		}

		protected override void OnPause ()
		{
			Listener (l => l.OnPause (this));
			base.OnPause ();
		}

		protected override void OnStop ()
		{
			Listener (l => l.OnStop (this));
			base.OnStop ();
		}

		protected override void OnDestroy ()
		{
			Listener (l => l.OnDestroy (this));
			if (BindingContext != null)
				BindingContext.ClearAllBindings ();
			base.OnDestroy ();
		}

		/// <summary>Inflates the layout with its MvxBind bindings to this activity's view model.</summary>
		public override void SetContentView (int layoutResId)
		{
			SetContentView (BindingInflate (layoutResId, null));
		}

		public View BindingInflate (int resourceId, ViewGroup viewGroup, bool attachToRoot = false)
		{
			return ((IMvxAndroidBindingContext)BindingContext).BindingInflate (resourceId, viewGroup, attachToRoot);
		}

		void Listener (Action<IMvxAndroidActivityLifetimeListener> action)
		{
			IMvxAndroidActivityLifetimeListener listener;
			if (Mvx.TryResolve (out listener))
				action (listener);
		}
	}

	public interface IMvxAndroidViewPresenter
	{
		void Show (MvxViewModelRequest request);

		void ChangePresentation (MvxPresentationHint hint);
	}

	/// <summary>Starts the activity of a requested view model; closing finishes the top activity when it shows that view model.</summary>
	public class MvxAndroidViewPresenter : IMvxAndroidViewPresenter
	{
		protected Activity Activity {
			get { return Mvx.Resolve<IMvxAndroidCurrentTopActivity> ().Activity; }
		}

		public virtual void Show (MvxViewModelRequest request)
		{
			Show (MvxAndroidViewModelRequestTranslator.GetIntentFor (request));
		}

		protected void Show (Intent intent)
		{
			var activity = Activity;
			// With no top activity this stub starts the activity from the application context as a
			// new task, whereas the MvvmCross presenter only logs a warning and starts nothing.
			if (activity == null) {
				intent.AddFlags (ActivityFlags.NewTask);
				Mvx.Resolve<IMvxAndroidGlobals> ().ApplicationContext.StartActivity (intent);
			} else {
				activity.StartActivity (intent);
			}
		}

		public virtual void ChangePresentation (MvxPresentationHint hint)
		{
			var closeHint = hint as MvxClosePresentationHint;
			if (closeHint != null)
				Close (closeHint.ViewModelToClose);
		}

		public virtual void Close (IMvxViewModel viewModel)
		{
			var activity = Activity;
			var view = activity as IMvxView;
			if (view != null && view.ViewModel == viewModel)
				activity.Finish ();
		}
	}
}
