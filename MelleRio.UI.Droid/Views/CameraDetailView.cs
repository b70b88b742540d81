/*
 * Shows the detail of one camera in a fragment. It inflates a bound layout and, when
 * ShouldUpdateActionBarTitle allows it, binds the action bar title and subtitle to the names of
 * the current camera and site. It then places the live camera image according to device type and
 * orientation. That placement runs once when the view is created and again on each configuration
 * change, reading the phone flag from IPlatformService and a portrait boolean resource.
 */
using System;
using Cirrious.MvvmCross.Binding.Droid.Views;
using Cirrious.MvvmCross.Binding.BindingContext;
using Android.OS;
using Android.Views;
using Android.App;
using Android.Widget;
using Android.Graphics;
using MelleRio.Core;
using Cirrious.CrossCore;
using Android.Content.Res;
using Cirrious.CrossCore.Droid;

namespace MelleRio.UI.Droid
{
	public class CameraDetailView : MelleRioFragment
	{
		/// <summary>
		/// Hides the base ViewModel behind a typed cast, so a view model of any other type makes
		/// the getter throw InvalidCastException.
		/// </summary>
		public new CameraDetailViewModel ViewModel
		{
			get { return (CameraDetailViewModel)base.ViewModel; }
			set { base.ViewModel = value; }
		}

		/// <summary>
		/// Stays null until both the view model and its current camera exist.
		/// </summary>
		protected override string ActionBarTitle
		{
			get
			{
				if (ViewModel != null && ViewModel.CurrentCamera != null)
				{
					return ViewModel.CurrentCamera.Name;
				}
				return null;
			}
		}

		protected override string ActionBarSubtitle
		{
			get
			{
				if (ViewModel != null && ViewModel.CurrentSite != null)
				{
					return ViewModel.CurrentSite.Name;
				}
				return null;
			}
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			// The base call runs first, but its returned view is dropped because this fragment
			// inflates its own bound layout.
			base.OnCreateView(inflater, container, savedInstanceState);

			var view = this.BindingInflate(Resource.Layout.fragment_camera_detail_view, container, false);
			// Bindings are built right after inflation, and they read Activity.ActionBar, so the
			// fragment must already be attached to an activity here.
			CreateBindings();
			UpdateLayoutForOrientation(view);

			return view;
		}

		private void CreateBindings()
		{
			var bindingSet = this.CreateBindingSet<CameraDetailView, CameraDetailViewModel>();

			// When ShouldUpdateActionBarTitle returns false, no action bar text is bound at all.
			if (ShouldUpdateActionBarTitle())
			{
				bindingSet.Bind(Activity.ActionBar).For(b => b.Title).To(vm => vm.CurrentCamera.Name);
				bindingSet.Bind(Activity.ActionBar).For(b => b.Subtitle).To(vm => vm.CurrentSite.Name);
			}

			// Apply activates every binding declared on the set; without it none of them take
			// effect.
			bindingSet.Apply();
		}

		public override void OnConfigurationChanged(Android.Content.Res.Configuration newConfig)
		{
			base.OnConfigurationChanged(newConfig);

			// Reuses the existing root View, since nothing is re-inflated here.
			UpdateLayoutForOrientation(View);
		}

		private void UpdateLayoutForOrientation(View view)
		{
			var cameraStatusView = view.FindViewById<CameraLiveImageView>(Resource.Id.cameraStatus);

			bool onPhone = Mvx.Resolve<IPlatformService>().IsPhone;
			if (onPhone)
			{
				// Portrait comes from a boolean resource, so it follows resource qualifiers rather
				// than a measured size.
				var isPortraitScreen = Resources.GetBoolean(Resource.Boolean.portrait);
				if (isPortraitScreen)
				{
					// In portrait the image fills the height, sizes its width to content and keeps
					// the indicators inside its bottom-right corner; landscape swaps the two
					// dimensions and moves the indicators outside.
					cameraStatusView.CameraStatusIndicatorsPosition = CameraLiveImageView.StatusIndicatorPosition.BottomRightInside;
					cameraStatusView.LayoutParameters.Height = ViewGroup.LayoutParams.MatchParent;
					cameraStatusView.LayoutParameters.Width = ViewGroup.LayoutParams.WrapContent;
				}
				else
				{
					cameraStatusView.CameraStatusIndicatorsPosition = CameraLiveImageView.StatusIndicatorPosition.BottomRightOutside;
					cameraStatusView.LayoutParameters.Height = ViewGroup.LayoutParams.WrapContent;
					cameraStatusView.LayoutParameters.Width = ViewGroup.LayoutParams.MatchParent;
				}

				view.Invalidate();
			}

			// The top margin is set on phones and tablets alike. The cast requires the image to
			// sit in a RelativeLayout; otherwise 'as' yields null and the assignment throws.
			int infoPanelMarginSize = Resources.GetDimensionPixelSize(Resource.Dimension.detail_image_top_margin);
			((cameraStatusView.LayoutParameters as RelativeLayout.LayoutParams)).TopMargin = infoPanelMarginSize;
		}
	}
}
