/*
 * Fragment base that turns start/stop and hide/show changes into paired OnShown and OnHidden
 * callbacks for subclasses. _isShown blocks repeats, so the two callbacks always alternate.
 * Visibility is saved to the instance state bundle and restored in OnCreate, so a recreated
 * fragment that was hidden does not report itself shown when it starts.
 */
using Android.OS;
using Cirrious.CrossCore;
using Cirrious.MvvmCross.Droid.Fragging.Fragments;
using Cirrious.MvvmCross.Droid.Views;

namespace QuasaDex.UI.Droid
{
    public class NMFragment : MvxFragment
    {
        private const string IsVisibleSavedStateKey = "IsVisibleSavedStateKey";

        private bool _isShown;
        /// <summary>
        /// Starts as true so a new fragment reports shown on its first start. Hide/show changes and
        /// saved state then overwrite it.
        /// </summary>
        private bool _wasFragmentVisibleBeforeDestroy = true;

        public NMFragment ()
        {
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            if (savedInstanceState != null)
            {
                // The saved value is present because OnSaveInstanceState always writes it.
                _wasFragmentVisibleBeforeDestroy = savedInstanceState.GetBoolean(IsVisibleSavedStateKey);
            }
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            Mvx.Trace("{0} {1}: OnSaveInstanceState; visible? {2}", this, this.GetHashCode(), IsVisible ? "Yes" : "No");
            outState.PutBoolean(IsVisibleSavedStateKey, IsVisible);
        }

        public override void OnStart()
        {
            base.OnStart();
            // Each start clears any cached view model of this fragment's view model type.
            RemoveViewModelFromCacheIfNecessary();

            // A fragment that was hidden when it was saved stays silent until
            // OnHiddenChanged(false).
            if (_wasFragmentVisibleBeforeDestroy)
            {
                NotifyOnShown();
            }
        }

        public override void OnHiddenChanged(bool hidden)
        {
            Mvx.Trace("{0} {1}: OnHiddenChanged; hidden? {2}", this, this.GetHashCode(), hidden ? "Yes" : "No");
            base.OnHiddenChanged(hidden);
            // Recorded so that a later start, or a recreation from saved state, knows whether to
            // report shown.
            _wasFragmentVisibleBeforeDestroy = !hidden;

            if (hidden)
            {
                NotifyOnHidden();
            }
            else
            {
                NotifyOnShown();
            }
        }

        private void RemoveViewModelFromCacheIfNecessary()
        {
            var viewModelCache = Mvx.Resolve<IMvxMultipleViewModelCache>();
            viewModelCache.GetAndClear(ViewModel.GetType());
        }

        public override void OnStop()
        {
            base.OnStop();
            // Does nothing when OnShown was never raised, for example when the fragment was
            // started while hidden.
            NotifyOnHidden();
        }

        public virtual void OnShown()
        {
            Mvx.Trace("{0} {1}: OnShown; wasVisible? {2} isHidden? {3} isVisible? {4}",
                this, this.GetHashCode(), _wasFragmentVisibleBeforeDestroy ? "Yes" : "No", IsHidden ? "Yes" : "No", IsVisible ? "Yes" : "No");
        }

        public virtual void OnHidden()
        {
            Mvx.Trace("{0} {1}: OnHidden; isHidden? {2} isVisible? {3}",
                this, this.GetHashCode(), IsHidden ? "Yes" : "No", IsVisible ? "Yes" : "No");
        }

        private void NotifyOnShown()
        {
            // For example, starting and then unhiding raises OnShown once, not twice.
            if (!_isShown)
            {
                _isShown = true;
                OnShown();
            }
        }

        private void NotifyOnHidden()
        {
            if (_isShown)
            {
                _isShown = false;
                OnHidden();
            }
        }
    }
}
