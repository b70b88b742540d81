using Android.OS;
using Android.Views;
using MelleRio.Core;

namespace MelleRio.UI.Droid
{
	/// <summary>
	/// An alarm event: its texts, snapshot with the clip to play, and the camera's live image.
	/// </summary>
	public class EventDetailView : MelleRioFragment
	{
		public new EventDetailViewModel ViewModel
		{
			get { return (EventDetailViewModel)base.ViewModel; }
			set { base.ViewModel = value; }
		}

		/// <summary>
		/// The view returned by the base call is not used. All content and bindings come from the
		/// inflated layout.
		/// </summary>
		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			base.OnCreateView(inflater, container, savedInstanceState);

			return this.BindingInflate(Resource.Layout.EventDetailView, container, false);
		}
	}
}
