/*
 * Static helpers that convert density-independent pixels to pixels and read the screen size. They
 * all use the application context resolved from the MvvmCross container, so they need
 * IMvxAndroidGlobals to be registered first.
 */
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Media;
using Android.OS;
using Android.Support.V7.Widget;
using Android.Util;
using Android.Views;
using Android.Widget;
using Cirrious.CrossCore;
using Cirrious.CrossCore.Droid;
using Java.Interop;
using System;

namespace MelleRio.UI.Droid
{
	public static class ViewUtils
	{
		public static int DipToPx(float dip)
		{
			var context = Mvx.Resolve<IMvxAndroidGlobals>().ApplicationContext;
			Resources r = context.Resources;
			// Rounds up, and a result of exactly 1 px becomes 2: 0.5 dp at density 1.5 gives
			// ceil(0.75) = 1, which is returned as 2.
			int px = (int) Math.Ceiling(TypedValue.ApplyDimension(ComplexUnitType.Dip,
				dip, r.DisplayMetrics));
			if (px == 1) px = 2;
			return px;
		}

		/// <summary>
		/// Scales in proportion: 10 dip designed for an ideal of 320 becomes 10/320*360 = 11.25 for
		/// a target of 360.
		/// </summary>
		public static float RemapDip(float dip, float idealDip, float targetDip)
		{
			return dip / idealDip * targetDip;
		}

		public static float GetScreenWidthDp()
		{
			var context = Mvx.Resolve<IMvxAndroidGlobals>().ApplicationContext;
			// 1 dp = 1 px / (dpi / 160)
			var manager = context.GetSystemService(Context.WindowService).JavaCast<IWindowManager>();
			var display = manager.DefaultDisplay;
			var outMetrics = new DisplayMetrics();
			// Reads the default display's current size in pixels, which follows rotation; dividing
			// by density gives dp, e.g. 1080 px / 3.0 = 360 dp.
			display.GetMetrics(outMetrics);

			float density = context.Resources.DisplayMetrics.Density;
			return outMetrics.WidthPixels / density;
		}

		public static float GetScreenHeightDp()
		{
			var context = Mvx.Resolve<IMvxAndroidGlobals>().ApplicationContext;
			// 1 dp = 1 px / (dpi / 160)
			var manager = context.GetSystemService(Context.WindowService).JavaCast<IWindowManager>();
			var display = manager.DefaultDisplay;
			var outMetrics = new DisplayMetrics();
			display.GetMetrics(outMetrics);

			float density = context.Resources.DisplayMetrics.Density;
			return outMetrics.HeightPixels / density;
		}

		public static int GetHalfScreenWidth()
		{
			var context = Mvx.Resolve<IMvxAndroidGlobals>().ApplicationContext;
			// 1 dp = 1 px / (dpi / 160)
			var manager = context.GetSystemService(Context.WindowService).JavaCast<IWindowManager>();
			var display = manager.DefaultDisplay;
			var outMetrics = new DisplayMetrics();
			display.GetMetrics(outMetrics);

			// Returns pixels, not dp, and the integer division drops an odd pixel.
			return outMetrics.WidthPixels / 2;
		}
	}
}
