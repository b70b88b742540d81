/*
 * Binding converter that hides a view while the camera is connected and shows it in every other
 * camera state.
 */
using System;
using Android.Views;
using static MelleRio.Core.Camera;
using Cirrious.CrossCore.Converters;

namespace MelleRio.UI.Droid
{
	public class ConnectedToGoneConverter : MvxValueConverter<CameraState, ViewStates>
	{
		public ConnectedToGoneConverter ()
		{
		}

		#region implemented abstract members of MvxValueConverter

		protected override ViewStates Convert (MelleRio.Core.Camera.CameraState value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// Only Connected maps to Gone, and any other CameraState value yields Visible.
			if (value == CameraState.Connected)
			{
				return ViewStates.Gone;
			} else
			{
				return ViewStates.Visible;
			}
		}

		#endregion
	}
}
