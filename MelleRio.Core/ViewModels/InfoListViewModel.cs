using System;
using System.Collections.Generic;
using System.Linq;
using Cirrious.MvvmCross.ViewModels;
using QuasaDex.Core.Localization;

namespace MelleRio.Core
{
    /// <summary>
    /// The info list: tabs for the sites' view modes (once logged in) and items for the account, imprint and licences.
    /// </summary>
    public class InfoListViewModel : MelleRioViewModel
    {
        public class InfoItem : MvxNotifyPropertyChanged
        {
            private bool _isSelected;

            public InfoItem(string title, bool isTab, Action show)
            {
                Title = title;
                IsTab = isTab;
                Show = show;
            }

            public string Title { get; private set; }

            public bool IsTab { get; private set; }

            public bool IsSelected
            {
                get { return _isSelected; }
                set
                {
                    _isSelected = value;
                    RaisePropertyChanged(() => IsSelected);
                }
            }

            /// <summary>
            /// Run by ItemSelectedCommand after any tab selection has been updated.
            /// </summary>
            internal Action Show { get; private set; }
        }

        private IList<InfoItem> _items = new List<InfoItem>();

        /// <summary>
        /// True before login, when the list is the root of the login screen's menu.
        /// </summary>
        public void Init(bool asRootRequiringBackAction = false)
        {
            AsRootRequiringBackAction = asRootRequiringBackAction;
        }

        public override void Start()
        {
            var items = new List<InfoItem>();
            // before login (the info list is then the root of the login screen's menu) only the texts are available
            if (!AsRootRequiringBackAction)
            {
                items.Add(new InfoItem(I18nProvider.GetString("site_segment_preview"), true, ShowOverview));
                items.Add(new InfoItem(I18nProvider.GetString("site_segment_map"), true, () => ShowViewModel<SitesMapViewModel>()));
                items.Add(new InfoItem(I18nProvider.GetString("event_title"), true, () => ShowViewModel<EventListViewModel>()));
                items.Add(new InfoItem(I18nProvider.GetString("info_item_account"), false, () => ShowViewModel<AccountDetailViewModel>()));
                // Uses the enum value as an index into items. This holds only while the tabs are
                // added first and in the order of the view modes.
                items[(int)SitesViewModel.SitesViewMode.Grid].IsSelected = true;
            }
            // Imprint and licences are always present, logged in or not.
            items.Add(new InfoItem(I18nProvider.GetString("info_item_imprint"), false, () => ShowViewModel<ImprintViewModel>()));
            items.Add(new InfoItem(I18nProvider.GetString("info_item_licenses"), false, () => ShowViewModel<LicensesViewModel>()));
            Items = items;
        }

        public bool AsRootRequiringBackAction { get; private set; }

        public IList<InfoItem> Items
        {
            get { return _items; }
            private set
            {
                _items = value;
                RaisePropertyChanged(() => Items);
            }
        }

        public IMvxCommand ItemSelectedCommand
        {
            get
            {
                return new MvxCommand<InfoItem>(item =>
                {
                    if (item.IsTab)
                    {
                        // The index among all items equals the index among the tabs only because
                        // the tabs come first.
                        SetItemSelected(Items.IndexOf(item));
                    }
                    item.Show();
                });
            }
        }

        /// <summary>
        /// Marks the tab of a view mode as the selected one.
        /// </summary>
        public void SetTabSelected(SitesViewModel.SitesViewMode viewMode)
        {
            SetItemSelected((int)viewMode);
        }

        /// <summary>
        /// Marks the tab at that position as the selected one; the tabs come first, in the order of the view modes.
        /// </summary>
        public void SetItemSelected(int position)
        {
            // A position outside the tabs, such as -1, deselects every tab. Before login there are
            // no tabs, so nothing changes.
            var tabs = Items.Where(item => item.IsTab).ToList();
            for (int i = 0; i < tabs.Count; i++)
            {
                tabs[i].IsSelected = i == position;
            }
        }

        private void ShowOverview()
        {
            // Phones get the card overview; other devices get the grid.
            if (PlatformService.IsPhone)
            {
                ShowViewModel<SitesCardViewModel>();
            }
            else
            {
                ShowViewModel<SitesGridViewModel>();
            }
        }
    }
}
