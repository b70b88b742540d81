/*
 * A list view whose adapter has a separate template for group header rows, and whose taps on
 * header rows go to their own command. The constructor reads the group template id from the layout
 * attributes and gives it to the adapter. Item taps unwrap the adapter's flat entry, so commands
 * receive the underlying item rather than the wrapper.
 */
using System.Windows;
using System.Windows.Input;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Cirrious.MvvmCross.Binding;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.ResourceHelpers;
using Cirrious.MvvmCross.Binding.Droid.Views;
using Cirrious.CrossCore.Core;

namespace MelleRio.UI.Droid
{
	// http://stackoverflow.com/questions/18455304/is-it-possible-to-subclass-an-mvvmcross-view/
	[Register("MelleRio.UI.Droid.BindableGroupListView")]
	public class BindableGroupListView : MvxListView
	{
		/// <summary>
		/// Creates its own grouping adapter, so a layout only has to supply context and attributes.
		/// </summary>
		public BindableGroupListView(Context context, IAttributeSet attrs) : this(context, attrs, new BindableGroupListAdapter(context))
		{
		}

		public BindableGroupListView(Context context, IAttributeSet attrs, BindableGroupListAdapter adapter)
			: base(context, attrs, adapter)
		{
			// The group template is read from the same styleable group that MvvmCross list views
			// use for their item template.
			int templateId = MvxAttributeHelpers.ReadAttributeValue(context, attrs, 
				MvxSingleton<IMvxAndroidBindingResource>.Instance.ListViewStylableGroupId, 
				AndroidBindingResource.Instance.BindableListGroupItemTemplateId);

			adapter.GroupTemplateId = templateId;
		}

		public ICommand GroupClick { get; set; }

		protected override void ExecuteCommandOnItem (ICommand command, int position)
		{
			var item = this.Adapter.GetRawItem (position);
			if (item == null) {
				return;
			}

			// The cast expects every raw item from this adapter to be a FlatItem; any other type
			// throws InvalidCastException.
			var flatItem = (BindableGroupListAdapter.FlatItem)item;
			// On header rows the incoming item command is replaced by GroupClick, so a null
			// GroupClick makes header taps do nothing even when an item command is set.
			if (flatItem.IsGroup) {
				command = this.GroupClick;
			}

			if (command == null) {
				return;
			}

			// The wrapped item, not the FlatItem, is passed to both CanExecute and Execute.
			if (!command.CanExecute (flatItem.Item)) {
				return;
			}

			command.Execute (flatItem.Item);
		}
	}
}
