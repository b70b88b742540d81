/*
 * Fragment for the info list. It inflates a bound layout and replaces the MvxListView's adapter
 * with an InfoListViewAdapter built from the host activity and this fragment's binding context.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.Views;
using MelleRio.Core;

namespace MelleRio.UI.Droid {
	public class InfoListView : MelleRioFragment {

		public new InfoListViewModel ViewModel {
			get { return (InfoListViewModel)base.ViewModel; }
			set { base.ViewModel = value; }
		}

		public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			base.OnCreateView (inflater, container, savedInstanceState);

			View view = this.BindingInflate(Resource.Layout.InfoListView, container, false);

			var listView = view.FindViewById<MvxListView>(Resource.Id.infoListView);
			// The cast throws if the fragment's BindingContext is not an
			// IMvxAndroidBindingContext.
			listView.Adapter = new InfoListViewAdapter(base.Activity, (IMvxAndroidBindingContext)base.BindingContext);

			return view;
		}
	}
}
