/*
 * Flattens a collection of groups into one list in which each group's row comes just before its
 * items' rows, and serves that list to the ListView. Count, GetRawItem and GetView all read
 * _flatItems, not the base adapter's ItemsSource. The list is rebuilt whenever ItemsSource is set
 * or raises a collection change, each time before the base class hears of it, so whatever the base
 * does on the change already finds the rebuilt list. GetView picks GroupTemplateId or
 * ItemTemplateId per row.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Android.Content;
using Android.Views;
using Cirrious.MvvmCross.Binding.Droid.Views;

namespace MelleRio.UI.Droid
{
	/// <summary>
	/// Shows an ItemsSource of groups (each an enumerable of items) as one flat list: each group's row (group template) followed by its items' rows.
	/// </summary>
	public class BindableGroupListAdapter : MvxAdapter
	{
		/// <summary>
		/// One row of the flat list: a group header when IsGroup is set, with the group itself as
		/// Item, else one item of a group.
		/// </summary>
		public class FlatItem
		{
			public FlatItem(bool isGroup, object item)
			{
				IsGroup = isGroup;
				Item = item;
			}

			public bool IsGroup { get; private set; }

			public object Item { get; private set; }
		}

		/// <summary>
		/// Starts empty, so Count is 0 until an ItemsSource is set.
		/// </summary>
		private List<FlatItem> _flatItems = new List<FlatItem>();

		public BindableGroupListAdapter(Context context) : base(context)
		{
		}

		public int GroupTemplateId { get; set; }

		public override IEnumerable ItemsSource
		{
			get { return base.ItemsSource; }
			set
			{
				_flatItems = Flatten(value);
				base.ItemsSource = value;
			}
		}

		protected override void OnItemsSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
		{
			_flatItems = Flatten(ItemsSource);
			base.OnItemsSourceCollectionChanged(sender, args);
		}

		public override int Count
		{
			get { return _flatItems.Count; }
		}

		public override object GetRawItem(int position)
		{
			// Returns the FlatItem wrapper rather than the bare item, and null for a position out
			// of range.
			return position >= 0 && position < _flatItems.Count ? _flatItems[position] : null;
		}

		public override View GetView(int position, View convertView, ViewGroup parent)
		{
			var flatItem = _flatItems[position];
			return GetBindableView(convertView, flatItem.Item, flatItem.IsGroup ? GroupTemplateId : ItemTemplateId);
		}

		/// <summary>
		/// Example: groups A (2 items) and B (1 item) flatten to [A, a1, a2, B, b1], with group
		/// rows at 0 and 3; section 1, row 0 gives 3+1+0 = 4 (b1), while section 0, row 2 gives 3,
		/// which is B's header, so -1.
		/// </summary>
		public int GetPositionForGroupAndRow(int section, int row)
		{
			// Group positions are recounted on each call by scanning the whole flat list.
			var groupPositions = Enumerable.Range(0, _flatItems.Count).Where(position => _flatItems[position].IsGroup).ToList();
			if (section < 0 || section >= groupPositions.Count || row < 0)
			{
				return -1;
			}
			var position = groupPositions[section] + 1 + row;
			return position < _flatItems.Count && !_flatItems[position].IsGroup ? position : -1;
		}

		private static List<FlatItem> Flatten(IEnumerable groups)
		{
			var flatItems = new List<FlatItem>();
			if (groups != null)
			{
				// Each element of groups is cast to IEnumerable, and an empty group still gets its
				// header row.
				foreach (IEnumerable group in groups)
				{
					flatItems.Add(new FlatItem(true, group));
					flatItems.AddRange(group.Cast<object>().Select(item => new FlatItem(false, item)));
				}
			}
			return flatItems;
		}
	}
}
