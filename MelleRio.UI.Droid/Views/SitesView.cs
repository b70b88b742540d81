/*
 * Runs the sites screen as one activity with a full-width region, a left region managed as a
 * navigation stack, a right region used on tablets, and a drawer that holds the info list.
 * MvvmCross show requests go through CanShow and ShowImmediately, which pick a region for each
 * view model type and for phone or tablet, then set the view mode, the action bar title and the
 * options menu. The options menu resource and its bindings come from the view model's current view
 * mode, so each branch that changes the mode then calls SupportInvalidateOptionsMenu. The title,
 * view mode, region helpers and full-width visibility are written to the bundle on save and read
 * back on restore. Leaving the events view marks all events as read.
 */
using System;
using System.Runtime.CompilerServices;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V4.View;
using Android.Support.V7.AppCompat;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using MelleRio.Core;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;
using Cirrious.MvvmCross.Droid.Fragging.Fragments;
using Cirrious.MvvmCross.ViewModels;
using Cirrious.CrossCore;
using Java.Lang;
using Cirrious.MvvmCross.Plugins.Messenger;
using QuasaDex.Core.Localization;
using com.ixdalin.garnovo.sitemonitor;
using FragmentTransaction = Android.Support.V4.App.FragmentTransaction;

namespace MelleRio.UI.Droid
{
    /// <summary>
    /// Orientation and screen size changes do not recreate the activity, so the regions survive
    /// rotation without a restore. SingleTop sends a new intent for an instance already on top to
    /// OnNewIntent instead of starting a second instance.
    /// </summary>
    [Activity(
        Label = "",
        ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize,
        LaunchMode = LaunchMode.SingleTop)]
    public class SitesView : AbstractMenuDrawerActivity
    {
        /// <summary>
        /// Bundle keys used by OnSaveInstanceState and OnRestoreInstanceState; each save key must
        /// match its restore key.
        /// </summary>
        private const string TitleSavedStateKey = "TitleSavedStateKey";
        private const string MenuDrawerIndicatorEnabledSavedStateKey = "MenuDrawerIndicatorEnabledSavedStateKey";
        private const string IsDisplayingEventsSavedStateKey = "IsDisplayingEventsSavedStateKey";
        private const string CurrentViewModeSavedStateKey = "CurrentViewModeSavedStateKey";
        private const string FullWidthRegionVisibilitySavedStateKey = "FullWidthRegionVisibilitySavedStateKey";

        /// <summary>
        /// Fragment manager tags; InfoListView, the locate dialog dismissal and the two
        /// FragmentHolder instances find their fragments by these.
        /// </summary>
        private const string InfoListViewFragmentTag = "InfoListViewFragmentTag";
        private const string LocateSiteDialogFragmentTag = "LocateSiteDialogFragmentTag";
        private const string FullWidthFragmentTag = "FullWidthFragmentTag";
        private const string RightRegionFragmentTag = "RightRegionFragmentTag";

        private IPlatformService _platformService;

        /// <summary>
        /// The full-width and right regions each hold a single fragment found by its tag, while the
        /// left region keeps a stack that can be pushed, popped or replaced with a new root.
        /// </summary>
        private FragmentHolder _fullWidthFragmentHolder;
        private NavigationStack _leftNavigationStack;
        private FragmentHolder _rightRegionFragmentHolder;

        /// <summary>
        /// Set to true only by the EventList and EventDetail branches of ShowImmediately and
        /// cleared at the start of every request, so a change from true to false means the user has
        /// left events.
        /// </summary>
        private bool _isDisplayingEvents;

        /// <summary>
        /// Kept so the screenshot message handler can enable or disable the menu item outside
        /// OnCreateOptionsMenu; it is null until the first menu is created.
        /// </summary>
        private IMenu _optionsMenu;
        /// <summary>
        /// Held until OnDestroy, which uses it to unsubscribe.
        /// </summary>
        private MvxSubscriptionToken _screenshotButtonEnabledUpdatedMessageToken;

        /// <summary>
        /// Hides the base ViewModel with a typed cast, so the base view model must be a
        /// SitesViewModel.
        /// </summary>
        public new SitesViewModel ViewModel
        {
            get { return (SitesViewModel)base.ViewModel; }
            set { base.ViewModel = value; }
        }

        /// <summary>
        /// Grid mode depends on the fragment at the top of the left stack. For example, a camera
        /// detail pushed on a phone gives menu_camera_detail, and a camera list gives
        /// menu_sites_grid. Any unmatched mode falls back to the grid menu.
        /// </summary>
        protected override int OptionsMenuResource
        {
            get
            {
                switch (ViewModel.CurrentViewMode)
                {
                    case SitesViewModel.SitesViewMode.Events:
                        return Resource.Menu.menu_sites_events;
                    
                    case SitesViewModel.SitesViewMode.Grid:
                        if (_leftNavigationStack.CurrentFragment is CameraDetailView)
                        {
                            return Resource.Menu.menu_camera_detail;
                        }
                        else
                        {
                            return Resource.Menu.menu_sites_grid;
                        }
                    
                    case SitesViewModel.SitesViewMode.Map:
                        return Resource.Menu.menu_sites_map;
                    
                    default:
                        return Resource.Menu.menu_sites_grid;
                }
            }
        }

        protected override int MenuDrawerResourceId
        {
            get { return Resource.Id.sites_view_menu_drawer; }
        }

        /// <summary>
        /// Null until the InfoListViewModel request has put the fragment into the drawer under this
        /// tag.
        /// </summary>
        private InfoListView InfoListView
        {
            get { return SupportFragmentManager.FindFragmentByTag(InfoListViewFragmentTag) as InfoListView; }
        }

        /// <summary>
        /// Only gives a value in Events mode. On a phone the detail is the top of the left stack,
        /// and on a tablet it sits in the right region. It is null if that fragment is a list or
        /// some other view.
        /// </summary>
        private EventDetailView EventDetailView
        {
            get
            {
                if (ViewModel.CurrentViewMode == SitesViewModel.SitesViewMode.Events)
                {
                    if (_platformService.IsPhone)
                    {
                        return _leftNavigationStack.CurrentFragment as EventDetailView;
                    }
                    else
                    {
                        var fragment = _rightRegionFragmentHolder.GetFragmentFromFragmentManager(SupportFragmentManager);
                        return fragment as EventDetailView;
                    }
                }
                return null;
            }
        }

        #region Activity Lifecycle

        /// <summary>
        /// The stack and holders are built before anything can use them, including
        /// OnRestoreInstanceState, which Android calls after OnCreate, and the back and menu
        /// handlers.
        /// </summary>
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.sites_view);
            _platformService = Mvx.Resolve<IPlatformService>();

            ConfigureNavigationStack();
            ConfigureFragmentHolder();
            HandlePushOpeningFromIntentIfNecessary(Intent);

            // Lets event detail screens enable or disable the screenshot menu item through the
            // messenger.
            _screenshotButtonEnabledUpdatedMessageToken = Mvx.Resolve<IMvxMessenger>().Subscribe<EventViewModel.SetScreenshotButtonEnabledMessage>(OnScreenshotButtonEnabledMessage);
        }

        /// <summary>
        /// With SingleTop, a push notification opened while this activity is on top arrives here
        /// instead of in OnCreate.
        /// </summary>
        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);

            HandlePushOpeningFromIntentIfNecessary(intent);
        }

        /// <summary>
        /// Restores in this order: title, drawer indicator, drawer tab, events flag, the three
        /// region helpers, then the full-width region's visibility.
        /// </summary>
        protected override void OnRestoreInstanceState(Bundle savedInstanceState)
        {
            base.OnRestoreInstanceState(savedInstanceState);
            if (savedInstanceState != null)
            {
                SupportActionBar.Title = savedInstanceState.GetString(TitleSavedStateKey);
                MenuDrawerIndicatorEnabled = savedInstanceState.GetBoolean(MenuDrawerIndicatorEnabledSavedStateKey);
                if (InfoListView != null)
                {
                    // The view mode was saved as an int and is cast back. The drawer tab is only
                    // synced when the drawer fragment was restored.
                    var viewMode = (SitesViewModel.SitesViewMode)savedInstanceState.GetInt(CurrentViewModeSavedStateKey);
                    InfoListView.ViewModel.SetTabSelected(viewMode);
                }
                _isDisplayingEvents = savedInstanceState.GetBoolean(IsDisplayingEventsSavedStateKey);
                _fullWidthFragmentHolder.OnRestoreSavedInstanceState(savedInstanceState);
                _leftNavigationStack.OnRestoreSavedInstanceState(savedInstanceState);
                _rightRegionFragmentHolder.OnRestoreSavedInstanceState(savedInstanceState);

                // Gone means the tablet was in the camera list split when it was saved. The
                // full-width fragment is hidden again, as ShowLeftRegionSplit does, so the
                // fragment matches its hidden container.
                var fullWidthRegion = FindViewById(Resource.Id.sites_view_region1);
                fullWidthRegion.Visibility = (ViewStates)savedInstanceState.GetInt(FullWidthRegionVisibilitySavedStateKey);
                if (fullWidthRegion.Visibility == ViewStates.Gone)
                {
                    var transaction = SupportFragmentManager.BeginTransaction();
                    _fullWidthFragmentHolder.HideInTransaction(SupportFragmentManager, transaction);
                    transaction.Commit();
                }
            }
        }

        /// <summary>
        /// Writes exactly the keys OnRestoreInstanceState reads. Each region helper stores its own
        /// state in the same bundle.
        /// </summary>
        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            outState.PutString(TitleSavedStateKey, SupportActionBar.Title);
            outState.PutBoolean(MenuDrawerIndicatorEnabledSavedStateKey, MenuDrawerIndicatorEnabled);
            outState.PutInt(CurrentViewModeSavedStateKey, (int)ViewModel.CurrentViewMode);
            outState.PutBoolean(IsDisplayingEventsSavedStateKey, _isDisplayingEvents);
            _fullWidthFragmentHolder.OnSaveInstanceState(outState);
            _leftNavigationStack.OnSaveInstanceState(outState);
            _rightRegionFragmentHolder.OnSaveInstanceState(outState);

            // The ViewStates enum is stored as its int value and cast back on restore.
            outState.PutInt(FullWidthRegionVisibilitySavedStateKey, (int)FindViewById(Resource.Id.sites_view_region1).Visibility);
        }

        /// <summary>
        /// On a phone, back pops the left stack down to its root and finishes the activity at the
        /// root. On a tablet, back leaves the camera list split when one is shown and finishes
        /// otherwise.
        /// </summary>
        public override void OnBackPressed()
        {
            if (_platformService.IsPhone)
            {
                if (_leftNavigationStack.CanPopFragmentKeepingRootFragment())
                {
                    _leftNavigationStack.PopFragment(null, true);
                    // The menu depends on the top fragment (camera detail or grid), so it is
                    // rebuilt after the pop.
                    SupportInvalidateOptionsMenu();
                }
                else
                {
                    Finish();
                }
            }
            else
            {
                if (CanNavigateBackFromSplit())
                {
                    GoBackFromSplit();
                }
                else
                {
                    Finish();
                }
            }
        }

        /// <summary>
        /// Unsubscribes and detaches the stack handler before base teardown, so neither callback
        /// reaches a destroyed activity.
        /// </summary>
        protected override void OnDestroy()
        {
            Mvx.Resolve<IMvxMessenger>().Unsubscribe<EventViewModel.SetScreenshotButtonEnabledMessage>(_screenshotButtonEnabledUpdatedMessageToken);
            _leftNavigationStack.OnNavigationStackChanged -= HandleOnNavigationStackChanged;
            base.OnDestroy();
        }

        /// <summary>
        /// Intents without a deep-link alarm id, such as a normal launch, are ignored. The id is
        /// passed to the push service first, and details are shown only when the service reports
        /// that it can show them.
        /// </summary>
        private void HandlePushOpeningFromIntentIfNecessary(Intent intent, [CallerMemberName] string callerName = null)
        {
            var alarmId = GcmIntentService.GetDeepLinkAlarmIdFromIntent(intent);
            if (alarmId != null)
            {
                var pushService = Mvx.Resolve<IPlatformPushService>();
                pushService.SetDeepLinkInformationWithAlarmId(alarmId);
                if (pushService.CanShowEventDetailsFromDeepLink())
                {
                    pushService.ShowEventDetailsFromDeepLink();
                }
            }
        }

        #endregion

        #region Configuration

        /// <summary>
        /// The stack lives in the sites_view_region_left container. Its change event updates the
        /// drawer indicator and the title.
        /// </summary>
        private void ConfigureNavigationStack()
        {
            _leftNavigationStack = new NavigationStack(SupportFragmentManager, Resource.Id.sites_view_region_left);
            _leftNavigationStack.OnNavigationStackChanged += HandleOnNavigationStackChanged;
        }

        private void ConfigureFragmentHolder()
        {
            _fullWidthFragmentHolder = new FragmentHolder(FullWidthFragmentTag);
            _rightRegionFragmentHolder = new FragmentHolder(RightRegionFragmentTag);
        }

        #endregion

        #region Actionbar and Menu

        /// <summary>
        /// After the command runs, the drawer list is set to the Events item so its selection
        /// matches the new mode. Nothing happens when the command cannot execute.
        /// </summary>
        private void ShowEventsViewModel()
        {
            if (ViewModel.EventCommand.CanExecute())
            {
                ViewModel.EventCommand.Execute();

                if (InfoListView != null)
                {
                    InfoListView.ViewModel.SetItemSelected((int)SitesViewModel.SitesViewMode.Events);
                }
            }
        }

        /// <summary>
        /// Runs on every SupportInvalidateOptionsMenu. All bindings are cleared first, so each
        /// rebuild does not add bindings on top of the earlier menu's items.
        /// </summary>
        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            bool menuCreated = base.OnCreateOptionsMenu(menu);

            this.ClearAllBindings();
            switch (ViewModel.CurrentViewMode)
            {
                case SitesViewModel.SitesViewMode.Events:
                    // In Events mode the screenshot item is hidden when no detail is shown. When a
                    // detail is shown, the item starts disabled until a
                    // SetScreenshotButtonEnabledMessage enables it. The events menu resource must
                    // contain this item, because the lookup is not null-checked here.
                    if (EventDetailView == null)
                    {
                        menu.FindItem(Resource.Id.menu_sites_grid_screenshot).SetVisible(false);
                    }
                    else
                    {
                        menu.FindItem(Resource.Id.menu_sites_grid_screenshot).SetEnabled(false);
                    }
                    break;
                default:
                    // Registers this activity's binding context for the duration of the block, and
                    // the binding set below is created and applied inside it.
                    using (new MvxBindingContextStackRegistration<IMvxAndroidBindingContext>(BindingContext as IMvxAndroidBindingContext))
                    {
                        var bindingSet = this.CreateBindingSet<SitesView, SitesViewModel>();
                        // The bound target is the Action itself. Each change of
                        // ScreenshotButtonEnabled invokes it, and it reads the current value from
                        // ViewModel instead of obj and looks up the menu item again.
                        if (menu.FindItem(Resource.Id.menu_sites_grid_screenshot) != null)
                            bindingSet.Bind(new Action<object>(obj => { menu.FindItem(Resource.Id.menu_sites_grid_screenshot).SetEnabled(ViewModel.ScreenshotButtonEnabled); })).For("Object").To(vm => vm.ScreenshotButtonEnabled);
                        // Same pattern as the screenshot item, inverted: the item is visible when
                        // LocateSiteButtonHidden is false.
                        if (menu.FindItem(Resource.Id.menu_sites_grid_locate) != null)
                            bindingSet.Bind(new Action<object>(obj => { menu.FindItem(Resource.Id.menu_sites_grid_locate).SetVisible(!ViewModel.LocateSiteButtonHidden); })).For("Object").To(vm => vm.LocateSiteButtonHidden);
                        var eventsMenuItem = menu.FindItem(Resource.Id.menu_sites_grid_events);
                        if (eventsMenuItem != null)
                        {
                            // Android does not route taps on a custom action view to
                            // OnOptionsItemSelected, so the click is handled here. The badge text
                            // is bound to UnreadEvents.
                            var actionView = MenuItemCompat.GetActionView(eventsMenuItem) as BadgeableImageView;
                            actionView.Click += (sender, e) => { if (MayDisplayEventsList()) ShowEventsViewModel(); };
                            bindingSet.Bind(actionView).For(v => v.Text).To(vm => vm.UnreadEvents);
                        }
                        bindingSet.Apply();
                    }
                    break;
            }
            // Stored after setup so OnScreenshotButtonEnabledMessage works on the menu that is
            // currently shown.
            _optionsMenu = menu;
            return menuCreated;
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                // In Events mode the screenshot belongs to the shown event detail's view model. In
                // the other modes it belongs to the sites view model. Either way the item counts
                // as handled.
                case Resource.Id.menu_sites_grid_screenshot:
                    switch (ViewModel.CurrentViewMode)
                    {
                        case SitesViewModel.SitesViewMode.Events:
                            var eventDetailView = EventDetailView;
                            if (eventDetailView != null && eventDetailView.ViewModel.ScreenshotCommand.CanExecute())
                            {
                                eventDetailView.ViewModel.ScreenshotCommand.Execute();
                            }
                            break;
                        default:
                            if (ViewModel.ScreenshotCommand.CanExecute())
                            {
                                ViewModel.ScreenshotCommand.Execute();
                            }
                            break;
                    }
                    return true;
                case Resource.Id.menu_sites_grid_locate:
                    if (ViewModel.LocateSiteCommand.CanExecute())
                    {
                        ViewModel.LocateSiteCommand.Execute(0f);
                    }
                    return true;
                case Resource.Id.menu_sites_grid_events:
                    if (MayDisplayEventsList())
                    {
                        ShowEventsViewModel();
                    }
                    return true;
                default:
                    bool baseResult = base.OnOptionsItemSelected(item);
                    // If the base class did not handle the Home button, it acts as back.
                    if (!baseResult && item.ItemId == Android.Resource.Id.Home)
                    {
                        OnBackPressed();
                        return true;
                    }
                    else
                    {
                        return baseResult;
                    }
            }
        }

        /// <summary>
        /// The events list is only opened when at least one site is loaded. With zero sites, the
        /// events button and the events menu item do nothing.
        /// </summary>
        private bool MayDisplayEventsList()
        {
            var dataService = Mvx.Resolve<ISiteDataService>();
            return dataService.Sites.Count > 0;
        }

        /// <summary>
        /// Does nothing before the first menu exists or when the current menu has no screenshot
        /// item, for example the map menu.
        /// </summary>
        private void OnScreenshotButtonEnabledMessage(EventViewModel.SetScreenshotButtonEnabledMessage message)
        {
            if (_optionsMenu != null)
            {
                IMenuItem item;
                if ((item = _optionsMenu.FindItem(Resource.Id.menu_sites_grid_screenshot)) != null)
                {
                    item.SetEnabled(message.ScreenshotButtonEnabled);
                }
            }
        }

        #endregion

        #region Show ViewModel Logic

        /// <summary>
        /// Accepts the nine view model types that ShowImmediately handles, and leaves all others to
        /// the base class.
        /// </summary>
        public override bool CanShow(MvxViewModelRequest request)
        {
            var requestType = request.ViewModelType;
            return requestType == typeof(InfoListViewModel) ||
                   requestType == typeof(CameraListViewModel) ||
                   requestType == typeof(CameraDetailViewModel) ||
                   requestType == typeof(SitesGridViewModel) ||
                   requestType == typeof(SitesMapViewModel) ||
                   requestType == typeof(EventListViewModel) ||
                   requestType == typeof(EventDetailViewModel) ||
                   requestType == typeof(LocateSiteViewModel) ||
                   requestType == typeof(SitesCardViewModel) ||
                   base.CanShow(request);
        }

        /// <summary>
        /// Closes the drawer after each show, so a choice made in the drawer reveals its content.
        /// </summary>
        public override void Show(IMultiRegionPresenter regionPresenter, MvxViewModelRequest request)
        {
            base.Show(regionPresenter, request);
            CloseMenuDrawer();
        }

        public override void ShowImmediately(IMultiRegionPresenter regionPresenter, Cirrious.MvvmCross.ViewModels.MvxViewModelRequest request)
        {
            // The flag is captured and then cleared for every request. Only the events branches
            // set it again, so any other request, including the locate dialog or the info list,
            // counts as leaving events.
            var wasDisplayingEvents = _isDisplayingEvents;
            _isDisplayingEvents = false;

            var requestType = request.ViewModelType;
            // The InfoListView is just displayed in the drawer, but we want to have it handled like a normal fragment when navigating
            if (requestType == typeof(InfoListViewModel))
            {
                var fragment = regionPresenter.CreateFragment(request);
                var transaction = SupportFragmentManager.BeginTransaction();
                transaction.Replace(Resource.Id.sites_view_menu_drawer, fragment, InfoListViewFragmentTag);
                transaction.Commit();
            }
            else if (requestType == typeof(CameraListViewModel))
            {
                // A phone pushes the camera list onto the left stack. A tablet opens the split
                // only when the left stack is empty; otherwise no fragment is added, but the menu
                // is still rebuilt.
                if (_platformService.IsPhone)
                {
                    ShowRequestAsLeftRegionFragment(regionPresenter, request, false);
                }
                else if (_leftNavigationStack.Count == 0)
                {
                    ShowLeftRegionSplit(regionPresenter, request);
                }
                SupportInvalidateOptionsMenu();
            }
            else if (requestType == typeof(CameraDetailViewModel))
            {
                // A tablet shows the detail beside the list in the right region. A phone pushes
                // it, so back returns to the list.
                if (_platformService.IsTablet)
                {
                    ShowRequestAsRightRegionFragment(regionPresenter, request);
                }
                else
                {
                    ShowRequestAsLeftRegionFragment(regionPresenter, request, false);
                }
                SupportInvalidateOptionsMenu();
            }
            else if (requestType == typeof(SitesGridViewModel))
            {
                // Grid mode sets the title and the full-width fragment, which clears the left and
                // right regions.
                ViewModel.SetCurrentViewModeExplicitly(SitesViewModel.SitesViewMode.Grid);
                SetActionBarTitleByI18nKey("site_segment_preview");
                ShowRequestAsFullWidthFragment(regionPresenter, request);
                SupportInvalidateOptionsMenu();
            }
            else if (requestType == typeof(SitesMapViewModel))
            {
                // Skipped when Map is already the mode, so the map fragment is not rebuilt when it
                // is chosen again. A phone starts a new left stack with the map; a tablet shows it
                // full width.
                if (ViewModel.CurrentViewMode != SitesViewModel.SitesViewMode.Map)
                {
                    ViewModel.SetCurrentViewModeExplicitly(SitesViewModel.SitesViewMode.Map);
                    SetActionBarTitleByI18nKey("site_segment_map");
                    if (_platformService.IsPhone)
                    {
                        ShowRequestAsLeftRegionFragment(regionPresenter, request);
                    }
                    else
                    {
                        ShowRequestAsFullWidthFragment(regionPresenter, request);
                    }
                    SupportInvalidateOptionsMenu();
                }
            }
            else if (requestType == typeof(EventListViewModel))
            {
                // The list becomes the new left root. The right region is cleared so that an older
                // detail does not stay beside the new list.
                _isDisplayingEvents = true;
                ViewModel.SetCurrentViewModeExplicitly(SitesViewModel.SitesViewMode.Events);
                SetActionBarTitleByI18nKey("event_title");
                ShowRequestAsLeftRegionFragment(regionPresenter, request);
                ClearRightRegion();
                SupportInvalidateOptionsMenu();
            }
            else if (requestType == typeof(EventDetailViewModel))
            {
                // Keeps the events flag set, so opening a detail does not count as leaving events.
                _isDisplayingEvents = true;
                if (_platformService.IsTablet)
                {
                    ShowRequestAsRightRegionFragment(regionPresenter, request);
                }
                else
                {
                    ShowRequestAsLeftRegionFragment(regionPresenter, request, false);
                }
                SupportInvalidateOptionsMenu();
            }
            else if (requestType == typeof(LocateSiteViewModel))
            {
                // Shown under a tag, so CloseViewModel can dismiss it by the same tag.
                var dialogFragment = regionPresenter.CreateDialogFragment(request);
                dialogFragment.Show(SupportFragmentManager, LocateSiteDialogFragmentTag);
            }
            else if (requestType == typeof(SitesCardViewModel))
            {
                // Uses Grid mode and its title, like SitesGridViewModel, but the card view goes
                // into the left region as a new root and not full width.
                ViewModel.SetCurrentViewModeExplicitly(SitesViewModel.SitesViewMode.Grid);
                SetActionBarTitleByI18nKey("site_segment_preview");
                ShowRequestAsLeftRegionFragment(regionPresenter, request);
                SupportInvalidateOptionsMenu();
            }
            else
            {
                base.ShowImmediately(regionPresenter, request);
            }

            // Example: with the events list shown, the user picks the grid. wasDisplayingEvents is
            // true and the flag is now false, so all events are marked read and the badge count is
            // refreshed.
            if (wasDisplayingEvents && !_isDisplayingEvents)
            {
                var eventDataService = Mvx.Resolve<IEventDataService>();
                eventDataService.MarkAllEventsAsRead();
                ViewModel.UpdateUnreadEventsCount();
            }
        }

        /// <summary>
        /// The locate dialog is dismissed here instead of being closed by the base class. All other
        /// view models go to the base.
        /// </summary>
        public override bool CloseViewModel(IMvxViewModel viewModel)
        {
            if (viewModel.GetType() == typeof (LocateSiteViewModel))
            {
                DismissDialogFragmentWithTag(LocateSiteDialogFragmentTag);
                return true;
            }

            return base.CloseViewModel(viewModel);
        }

        /// <summary>
        /// Does nothing when no fragment has the tag or when it is not an MvxDialogFragment.
        /// </summary>
        private void DismissDialogFragmentWithTag(string tag)
        {
            var dialogFragment = SupportFragmentManager.FindFragmentByTag(tag) as MvxDialogFragment;
            if (dialogFragment != null)
            {
                dialogFragment.Dismiss();
            }
        }

        private void SetActionBarTitle(string title, string subtitle = null)
        {
            SupportActionBar.Title = title;
            SupportActionBar.Subtitle = subtitle;
        }

        /// <summary>
        /// Both keys are resolved through I18nProvider. Without a subtitle key the subtitle is set
        /// to null, which clears any earlier subtitle.
        /// </summary>
        private void SetActionBarTitleByI18nKey(string titleKey, string subtitleKey = null)
        {
            var title = I18nProvider.GetString(titleKey);
            string subtitle = subtitleKey != null ? I18nProvider.GetString(subtitleKey) : null;
            SetActionBarTitle(title, subtitle);
        }

        /// <summary>
        /// startNewStack replaces the whole left stack with this fragment as its root; false pushes
        /// it so back can return. Any full-width fragment is removed in the same transaction, so
        /// both regions never commit separately.
        /// </summary>
        private MvxFragment ShowRequestAsLeftRegionFragment(IMultiRegionPresenter regionPresenter, MvxViewModelRequest request, bool startNewStack = true, string actionBarTitle = null)
        {
            var fragment = regionPresenter.CreateFragment(request);
            var transaction = SupportFragmentManager.BeginTransaction();
            if (startNewStack)
            {
                _leftNavigationStack.ReplaceWithRootFragment(transaction, fragment);
            }
            else
            {
                _leftNavigationStack.PushFragment(transaction, fragment);
            }
            if (_fullWidthFragmentHolder.CanBeRemovedFromFragmentManager(SupportFragmentManager))
            {
                _fullWidthFragmentHolder.RemoveInTransaction(SupportFragmentManager, transaction);
            }
            transaction.Commit();
            return fragment;
        }

        /// <summary>
        /// Replaces whatever the right region held, with a fade.
        /// </summary>
        private MvxFragment ShowRequestAsRightRegionFragment(IMultiRegionPresenter regionPresenter, MvxViewModelRequest request)
        {
            var fragment = regionPresenter.CreateFragment(request);
            var transaction = SupportFragmentManager.BeginTransaction();
            transaction.SetTransition(FragmentTransaction.TransitFragmentFade);
            _rightRegionFragmentHolder.ReplaceInTransaction(transaction, Resource.Id.sites_view_region2, fragment);
            transaction.Commit();
            return fragment;
        }

        /// <summary>
        /// The region view is made visible before the fragment goes in. Clearing the left stack and
        /// the right region happens in the same transaction, so all three regions change in one
        /// commit.
        /// </summary>
        private MvxFragment ShowRequestAsFullWidthFragment(IMultiRegionPresenter regionPresenter, MvxViewModelRequest request)
        {
            var fragment = regionPresenter.CreateFragment(request);
            FindViewById(Resource.Id.sites_view_region1).Visibility = ViewStates.Visible;
            var transaction = SupportFragmentManager.BeginTransaction();
            transaction.SetTransition(FragmentTransaction.TransitFragmentFade);
            _leftNavigationStack.Clear(transaction);
            ClearRightRegion(transaction);
            _fullWidthFragmentHolder.ReplaceInTransaction(transaction, Resource.Id.sites_view_region1, fragment);
            transaction.Commit();
            return fragment;
        }

        /// <summary>
        /// With a transaction passed in, the removal joins it and the caller commits it. Without
        /// one, a transaction is opened and committed here. Nothing happens when the right region
        /// holds no removable fragment.
        /// </summary>
        private void ClearRightRegion(FragmentTransaction tx = null)
        {
            if (_rightRegionFragmentHolder.CanBeRemovedFromFragmentManager(SupportFragmentManager))
            {
                var ownsTransaction = false;
                if (tx == null)
                {
                    tx = SupportFragmentManager.BeginTransaction();
                    ownsTransaction = true;
                }
                _rightRegionFragmentHolder.RemoveInTransaction(SupportFragmentManager, tx);
                if (ownsTransaction)
                {
                    tx.Commit();
                }
            }
        }

        /// <summary>
        /// The full-width fragment is hidden rather than removed, so GoBackFromSplit can show it
        /// again with its state intact. The container view itself is set to Gone.
        /// </summary>
        private void ShowLeftRegionSplit(IMultiRegionPresenter regionPresenter, MvxViewModelRequest request)
        {
            var fragment = regionPresenter.CreateFragment(request);
            var transaction = SupportFragmentManager.BeginTransaction();
            _fullWidthFragmentHolder.HideInTransaction(SupportFragmentManager, transaction);
            _leftNavigationStack.PushFragment(transaction, fragment);
            FindViewById(Resource.Id.sites_view_region1).Visibility = ViewStates.Gone;
            transaction.Commit();
        }

        /// <summary>
        /// The split state is defined as a left stack holding exactly one fragment, which is a
        /// CameraListView.
        /// </summary>
        private bool CanNavigateBackFromSplit()
        {
            return _leftNavigationStack.Count == 1 && _leftNavigationStack.CurrentFragment is CameraListView;
        }

        /// <summary>
        /// Undoes ShowLeftRegionSplit in one transaction: shows the hidden full-width fragment,
        /// pops the camera list and clears any camera detail on the right.
        /// </summary>
        private void GoBackFromSplit()
        {
            var transaction = SupportFragmentManager.BeginTransaction();
            _fullWidthFragmentHolder.ShowInTransaction(SupportFragmentManager, transaction);
            _leftNavigationStack.PopFragment(transaction, false);
            ClearRightRegion(transaction);
            transaction.Commit();
        }

        /// <summary>
        /// On a phone the drawer indicator shows only at the stack root, and the title is reset
        /// when back at one fragment. On a tablet the indicator is off while in the split, the
        /// full-width region is made visible on every change, and the title is reset when the stack
        /// is empty.
        /// </summary>
        private void HandleOnNavigationStackChanged(object sender, System.EventArgs e)
        {
            if (_platformService.IsPhone)
            {
                MenuDrawerIndicatorEnabled = !_leftNavigationStack.CanPopFragmentKeepingRootFragment();
                // Update the title after back navigation
                if (_leftNavigationStack.Count == 1)
                {
                    UpdateActionBarTitleForCurrentViewMode();
                }
            }
            else
            {
                MenuDrawerIndicatorEnabled = !CanNavigateBackFromSplit();
                FindViewById(Resource.Id.sites_view_region1).Visibility = ViewStates.Visible;
                if (_leftNavigationStack.Count == 0)
                {
                    UpdateActionBarTitleForCurrentViewMode();
                }
            }
        }

        /// <summary>
        /// Maps the view mode to the same title keys that ShowImmediately uses. Any other mode
        /// leaves the title unchanged.
        /// </summary>
        private void UpdateActionBarTitleForCurrentViewMode()
        {
            if (ViewModel.CurrentViewMode == SitesViewModel.SitesViewMode.Grid)
            {
                SetActionBarTitleByI18nKey("site_segment_preview");
            }
            else if (ViewModel.CurrentViewMode == SitesViewModel.SitesViewMode.Map)
            {
                SetActionBarTitleByI18nKey("site_segment_map");
            }
            else if (ViewModel.CurrentViewMode == SitesViewModel.SitesViewMode.Events)
            {
                SetActionBarTitleByI18nKey("event_title");
            }
        }

        #endregion
    }
}
