/*
 * Adds a navigation drawer to an activity. A subclass names the DrawerLayout through
 * MenuDrawerResourceId, and after creation the drawer is looked up and paired with an
 * ActionBarDrawerToggle that drives the action bar indicator. The activity registers itself as the
 * drawer listener and forwards every drawer event to the toggle, so the indicator moves with the
 * drawer. Opening the drawer sets ShouldDelayIncomingViewModelRequests, and closing it calls
 * ExecutePendingViewModelRequests, both from MelleRioActivity. The toggle exists only from
 * OnPostCreate on, so the configuration, menu and drawer callbacks rely on that call having run.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Java.Interop;
using Cirrious.CrossCore;
using Cirrious.MvvmCross.Droid.Views;
using Android.Support.V4.App;
using Android.Support.V4.View;
using Android.Support.V4.Widget;

namespace MelleRio.UI.Droid {

    public abstract class AbstractMenuDrawerActivity : MelleRioActivity, DrawerLayout.IDrawerListener {

        private DrawerLayout _menuDrawer;
        private ActionBarDrawerToggle _menuDrawerActionBarToggle;

        /// <summary>
        /// Layout id of the DrawerLayout. It is looked up with FindViewById, so the content view
        /// holding it must be set before OnPostCreate.
        /// </summary>
        protected abstract int MenuDrawerResourceId { get; }
        private bool _menuDrawerIndicatorEnabled = true;
        /// <summary>
        /// Can be set before the toggle exists: ConfigureMenuDrawer copies the stored value onto
        /// the toggle when it creates it, and later changes go straight to the toggle.
        /// </summary>
        protected bool MenuDrawerIndicatorEnabled {
            get { return _menuDrawerIndicatorEnabled; }
            set {
                _menuDrawerIndicatorEnabled = value;
                if (_menuDrawerActionBarToggle != null) {
                    _menuDrawerActionBarToggle.DrawerIndicatorEnabled = _menuDrawerIndicatorEnabled;
                }
            }
        }

        protected override void OnPostCreate(Bundle savedInstanceState) {
            base.OnPostCreate(savedInstanceState);
            ConfigureMenuDrawer();
            // SyncState runs after configuration so the indicator matches whether the drawer was
            // restored open or closed.
            _menuDrawerActionBarToggle.SyncState();
        }

        private void ConfigureMenuDrawer() {
            _menuDrawer = FindViewById<DrawerLayout>(MenuDrawerResourceId);
            _menuDrawerActionBarToggle = new ActionBarDrawerToggle(this, 
                _menuDrawer,
                Resource.Drawable.ic_drawer,
                Resource.String.drawer_open,
                Resource.String.drawer_close
            );
            _menuDrawerActionBarToggle.DrawerIndicatorEnabled = MenuDrawerIndicatorEnabled;
            _menuDrawer.SetDrawerListener(this);
        }

        public override void OnConfigurationChanged(Configuration newConfig) {
            base.OnConfigurationChanged(newConfig);
            _menuDrawerActionBarToggle.OnConfigurationChanged(newConfig);
        }

        public override bool OnOptionsItemSelected(IMenuItem item) {
            //if we're handling a drawer item, don't continue
            if (MenuDrawerIndicatorEnabled && _menuDrawerActionBarToggle.OnOptionsItemSelected(item)) {
                return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        protected void CloseMenuDrawer() {
			// The null check lets this be called before OnPostCreate has found the drawer.
			if (_menuDrawer != null && _menuDrawer.IsDrawerOpen(GravityCompat.Start)) {
                _menuDrawer.CloseDrawers();
            }
        }

        #region IDrawerListener implementation

        public void OnDrawerClosed(View drawerView) {
            _menuDrawerActionBarToggle.OnDrawerClosed(drawerView);
            ExecutePendingViewModelRequests();
        }

        public void OnDrawerOpened(View drawerView) {
            _menuDrawerActionBarToggle.OnDrawerOpened(drawerView);
            ShouldDelayIncomingViewModelRequests = true;
        }

        public void OnDrawerSlide(View drawerView, float slideOffset) {
            _menuDrawerActionBarToggle.OnDrawerSlide(drawerView, slideOffset);
        }

        public void OnDrawerStateChanged(int newState) {
            _menuDrawerActionBarToggle.OnDrawerStateChanged(newState);
        }

        #endregion
    }
}
