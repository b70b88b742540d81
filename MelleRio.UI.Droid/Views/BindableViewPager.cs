/*
 * A pager whose pages come from a private PagerAdapter that reads its template id from the view's
 * XML attributes and builds one bound MvxListItemView per page on demand. The adapter asks the
 * pager to rebuild whenever ItemsSource is replaced or raises a collection change. Each page
 * selection raises CurrentItemChanged. A click on the pager looks up the item at the current page
 * and runs ItemClick with it if the command allows.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Input;
using Android.Content;
using Android.Runtime;
using Android.Support.V4.View;
using Android.Util;
using Android.Views;
using Cirrious.MvvmCross.Binding.Droid.ResourceHelpers;
using Cirrious.MvvmCross.Binding.Droid.Views;

namespace MelleRio.UI.Droid
{
	/// <summary>
	/// A view pager with one page per item of its ItemsSource, inflated from its item template and bound to the item.
	/// A tap on the pager runs ItemClick with the current item.
	/// </summary>
	[Register("MelleRio.UI.Droid.BindableViewPager")]
	public class BindableViewPager : ViewPager
	{
		private readonly BindablePagerAdapter _adapter;

		public BindableViewPager(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			// Reads the same list item template attribute that MvvmCross list views use.
			_adapter = new BindablePagerAdapter(context, MvxAttributeHelpers.ReadListItemTemplateId(context, attrs));
			Adapter = _adapter;
			PageSelected += (sender, e) => OnCurrentItemChanged();
			Click += (sender, e) => ExecuteItemClick();
		}

		public IEnumerable ItemsSource
		{
			get { return _adapter.ItemsSource; }
			set { _adapter.ItemsSource = value; }
		}

		public new int CurrentItem
		{
			get { return base.CurrentItem; }
			set { base.CurrentItem = value; }
		}

		public event EventHandler CurrentItemChanged;

		public ICommand ItemClick { get; set; }

		private void OnCurrentItemChanged()
		{
			var handler = CurrentItemChanged;
			if (handler != null)
			{
				handler(this, EventArgs.Empty);
			}
		}

		private void ExecuteItemClick()
		{
			// Past the last item this is null, and null is still passed to CanExecute.
			var item = _adapter.GetRawItem(CurrentItem);
			if (ItemClick != null && ItemClick.CanExecute(item))
			{
				ItemClick.Execute(item);
			}
		}

		/// <summary>
		/// Pages are keyed by their own view, and every page is dropped and rebuilt on each data
		/// change.
		/// </summary>
		private class BindablePagerAdapter : PagerAdapter
		{
			private readonly Context _context;
			private readonly int _itemTemplateId;
			private IEnumerable _itemsSource;

			public BindablePagerAdapter(Context context, int itemTemplateId)
			{
				_context = context;
				_itemTemplateId = itemTemplateId;
			}

			public IEnumerable ItemsSource
			{
				get { return _itemsSource; }
				set
				{
					// Detaching from the old collection first means a replaced collection no
					// longer triggers refreshes of this adapter.
					var oldCollection = _itemsSource as INotifyCollectionChanged;
					if (oldCollection != null)
					{
						oldCollection.CollectionChanged -= OnItemsSourceCollectionChanged;
					}
					_itemsSource = value;
					var newCollection = _itemsSource as INotifyCollectionChanged;
					if (newCollection != null)
					{
						newCollection.CollectionChanged += OnItemsSourceCollectionChanged;
					}
					NotifyDataSetChanged();
				}
			}

			public object GetRawItem(int position)
			{
				// Each call walks the enumerable from the start, and ElementAtOrDefault gives null
				// for a position past the end.
				return _itemsSource == null ? null : _itemsSource.Cast<object>().ElementAtOrDefault(position);
			}

			public override int Count
			{
				// Counts by enumerating all items on each call; a null source has 0 pages.
				get { return _itemsSource == null ? 0 : _itemsSource.Cast<object>().Count(); }
			}

			public override bool IsViewFromObject(View view, Java.Lang.Object @object)
			{
				// InstantiateItem returns the page view itself, so the object and the view are one
				// and the same.
				return view == @object;
			}

			public override Java.Lang.Object InstantiateItem(ViewGroup container, int position)
			{
				// The page is inflated from the item template and bound to the item at its
				// position.
				var page = new MvxListItemView(_context, _itemTemplateId, GetRawItem(position));
				container.AddView(page);
				return page;
			}

			public override void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object)
			{
				var page = (MvxListItemView)@object;
				container.RemoveView(page);
				// The bindings of a removed page are cleared, so it no longer follows its item.
				page.BindingContext.ClearAllBindings();
			}

			// every page is made anew for the current items
			public override int GetItemPosition(Java.Lang.Object @object)
			{
				return PositionNone;
			}

			private void OnItemsSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
			{
				NotifyDataSetChanged();
			}
		}
	}
}
