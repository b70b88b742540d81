using Android.Content;
using Android.Views;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.Views;
using MelleRio.Core;

namespace MelleRio.UI.Droid {
	/// <summary>
	/// The info list's items: the tabs (the sites' view modes) and the plain items, each with its own layout.
	/// </summary>
	public class InfoListViewAdapter : MvxAdapter {

		public InfoListViewAdapter (Context context, IMvxAndroidBindingContext bindingContext) : base (context, bindingContext)
		{
		}

		public override View GetView (int position, View convertView, ViewGroup parent)
		{
			// Every item must be an InfoListViewModel.InfoItem, or this cast throws. IsTab decides
			// which of the two row layouts is used.
			var item = (InfoListViewModel.InfoItem)GetRawItem (position);
			var templateId = item.IsTab ? Resource.Layout.InfoListViewTabItem : Resource.Layout.InfoListViewItem;
			return GetBindableView (convertView, item, templateId);
		}
	}
}
