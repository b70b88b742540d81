/*
 * Base fragment for MelleRio screens. OnCreate builds its own view model request: it reads
 * JSON-encoded parameters from the fragment arguments, wraps them in an MvxBundle and asks for the
 * view model type associated with this fragment. When shown, the fragment tells the view model it
 * will appear and, on phones only, copies ActionBarTitle and ActionBarSubtitle to the activity's
 * action bar. When hidden, it tells the view model it will disappear. Lifecycle steps are traced
 * with the fragment and its hash code.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using Cirrious.CrossCore;
using Cirrious.CrossCore.Core;
using Cirrious.MvvmCross.Binding.Droid.Views;
using MelleRio.Core;
using QuasaDex.UI.Droid;
using Cirrious.MvvmCross.ViewModels;

namespace MelleRio.UI.Droid {
    public abstract class MelleRioFragment : NMFragment {

        protected MelleRioFragment ()
        {
        }

        public new MelleRioViewModel ViewModel
        {
            get { return (MelleRioViewModel) base.ViewModel; }
            set { base.ViewModel = value; }
        }

        protected virtual string ActionBarTitle {
            get { return null; }
        }

        protected virtual string ActionBarSubtitle {
            get { return null; }
        }

        public override void OnCreate (Bundle savedInstanceState)
        {
            Mvx.Trace ("{0} {1}: OnCreate", this, this.GetHashCode());
            base.OnCreate (savedInstanceState);

            // Without arguments the request carries a null parameter bundle.
            IMvxBundle parameterBundle = null;
            if (this.Arguments != null) {
                // The arguments must hold, under ParameterValues, a JSON object of string keys and
                // string values, for example {"id":"3"}.
                var storedValues = this.Arguments.GetString ("ParameterValues");
                var unwrappedValues = new MvxJsonNavigationSerializer ().Serializer.DeserializeObject <System.Collections.Generic.IDictionary<string, string>> (storedValues);
                parameterBundle = new MvxBundle (unwrappedValues);
            }

            var viewModelType = this.FindAssociatedViewModelTypeOrNull ();
            var viewModelRequest = new MvxViewModelRequest (viewModelType, parameterBundle, null, null);

            // Runs after base.OnCreate, so the view model is set before OnCreateView and any
            // bindings made there.
            this.EnsureMvxViewModelIsSet (null, viewModelRequest);
        }

        public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            Mvx.Trace ("{0} {1}: OnCreateView", this, this.GetHashCode());
            return base.OnCreateView (inflater, container, savedInstanceState);
        }

        public override void OnShown ()
        {
            base.OnShown ();

            if (ViewModel != null) {
                ViewModel.OnViewModelWillAppear ();
            }

            if (ShouldUpdateActionBarTitle ()) {
                UpdateActionBarTitle ();
            }
        }

		protected bool ShouldUpdateActionBarTitle() {
            return Mvx.Resolve <IPlatformService> ().IsPhone;
		}

        void UpdateActionBarTitle() {
            // A null title leaves the current title in place. The subtitle is always assigned, so
            // a null subtitle clears it.
            if (ActionBarTitle != null) {
                Activity.ActionBar.Title = ActionBarTitle;
            }
            Activity.ActionBar.Subtitle = ActionBarSubtitle;
        }

        public override void OnHidden ()
        {
            base.OnHidden ();

            if (ViewModel != null) {
                ViewModel.OnViewModelWillDisappear ();
            }
        }

        public override void OnDestroy ()
        {
            base.OnDestroy ();

            Mvx.Trace ("{0} {1}: OnDestroy", this, this.GetHashCode());
        }
    }
}
