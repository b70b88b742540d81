/*
 * Binding converter that makes a view visible only while the camera is in LoadingHighPriority;
 * every other state maps to Gone, which frees its layout space.
 */
using Android.Views;
using static MelleRio.Core.Camera;
using System;
using System.Globalization;
using Cirrious.CrossCore.Converters;

namespace MelleRio.UI.Droid
{
	public class HighPriorityConnectionToVisibleConverter : MvxValueConverter<CameraState, ViewStates>
	{
		protected override ViewStates Convert(CameraState value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value == CameraState.LoadingHighPriority)
			{
				return ViewStates.Visible;
			}
			else
			{
				return ViewStates.Gone;
			}
		}
	}
}
