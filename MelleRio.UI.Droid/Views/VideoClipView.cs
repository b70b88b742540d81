/*
 * An activity holding a VideoView. It plays the view model's VideoUrl once at creation and again
 * whenever a binding reports that VideoUrl has changed. The home button ends the activity.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using Cirrious.MvvmCross.Binding.BindingContext;
using MelleRio.Core;
using QuasaDex.Core.Localization;

namespace MelleRio.UI.Droid
{
	/// <summary>
	/// Plays an event's clip once it is downloaded.
	/// </summary>
	[Activity(Label = "", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
	public class VideoClipView : MelleRioActivity
	{
		private VideoView _videoView;

		public new VideoClipViewModel ViewModel
		{
			get { return (VideoClipViewModel)base.ViewModel; }
			set { base.ViewModel = value; }
		}

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);

			SetContentView(Resource.Layout.VideoClipView);

			SupportActionBar.Title = I18nProvider.GetString("event_clip");

			_videoView = FindViewById<VideoView>(Resource.Id.myvideoview);

			CreateBindings();
			// Covers a URL that is already set when the activity is created; with no URL yet,
			// playback waits for the binding.
			PlayVideo();
		}

		private void CreateBindings()
		{
			var set = this.CreateBindingSet<VideoClipView, VideoClipViewModel>();
			set.Bind().For("Object").To(vm => vm.VideoUrl).WhenSourceChanges(PlayVideo);
			set.Apply();
		}

		private void PlayVideo()
		{
			// A null or empty URL is skipped, so nothing plays until there is a URL.
			if (!string.IsNullOrEmpty(ViewModel.VideoUrl))
			{
				_videoView.SetVideoURI(Android.Net.Uri.Parse(ViewModel.VideoUrl));
				_videoView.Start();
			}
		}

		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			if (item.ItemId == Android.Resource.Id.Home)
			{
				// The action bar's home button closes this activity and goes back to the one below
				// it.
				Finish();
				return true;
			}

			return base.OnOptionsItemSelected(item);
		}
	}
}
