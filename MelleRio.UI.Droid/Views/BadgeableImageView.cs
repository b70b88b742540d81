using Android.Content;
using Android.Views;
using Android.Widget;

namespace MelleRio.UI.Droid
{
	/// <summary>
	/// An icon with a text badge (the unread events), used as a menu item's action view.
	/// </summary>
	public class BadgeableImageView : FrameLayout
	{
		private readonly TextView _badge;

		public BadgeableImageView(Context context) : base(context)
		{
			// Attaching to this frame makes the layout's views its children, so the badge can be
			// found on this view.
			LayoutInflater.From(context).Inflate(Resource.Layout.BadgableImageView, this, true);
			_badge = FindViewById<TextView>(Resource.Id.eventsTextView);
		}

		public string Text
		{
			get { return _badge.Text; }
			set
			{
				_badge.Text = value;
				// A null or empty text removes the badge entirely, because Gone takes no space.
				_badge.Visibility = string.IsNullOrEmpty(value) ? ViewStates.Gone : ViewStates.Visible;
			}
		}
	}
}
