/*
 * Binding converter that makes a view visible only while the camera state is Disconnected and
 * removes it from the layout (Gone) in every other state.
 */
using Android.Views;
using MelleRio.Core;
using static MelleRio.Core.Camera;
using System;
using System.Globalization;
using Cirrious.CrossCore.Converters;

namespace MelleRio.UI.Droid
{
	public class DisconnectedToVisibleConverter : MvxValueConverter<CameraState, ViewStates>
	{
		protected override ViewStates Convert(CameraState value, Type targetType, object parameter, CultureInfo culture)
		{
			if(value == CameraState.Disconnected) {
				return ViewStates.Visible;
			}
			else {
				return ViewStates.Gone;
			}
		}
	}
}
