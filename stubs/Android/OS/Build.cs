// Part of the plain stand-in for the Android host (Mono.Android): Android.OS.Build, the device and platform version.
namespace Android.OS
{
	public static class Build
	{
		public static string Manufacturer { get; internal set; } = "LGE";
		public static string Model { get; internal set; } = "Nexus 5";

		public static class VERSION
		{
			/// <summary>
			/// The level is always Lollipop (21), while the real property reports the running
			/// device's level.
			/// </summary>
			public static BuildVersionCodes SdkInt { get { return BuildVersionCodes.Lollipop; } }
		}
	}

	public enum BuildVersionCodes
	{
		Base = 1,
		Base11 = 2,
		Cupcake = 3,
		Donut = 4,
		Eclair = 5,
		Eclair01 = 6,
		EclairMr1 = 7,
		Froyo = 8,
		Gingerbread = 9,
		GingerbreadMr1 = 10,
		Honeycomb = 11,
		HoneycombMr1 = 12,
		HoneycombMr2 = 13,
		IceCreamSandwich = 14,
		IceCreamSandwichMr1 = 15,
		JellyBean = 16,
		JellyBeanMr1 = 17,
		JellyBeanMr2 = 18,
		Kitkat = 19,
		KitkatWatch = 20,
		Lollipop = 21,
		LollipopMr1 = 22,
		M = 23,
		N = 24,
		NMr1 = 25,
		O = 26,
		OMr1 = 27,
		P = 28,
		Q = 29,
		R = 30,
		S = 31,
		SV2 = 32,
		Tiramisu = 33,
		UpsideDownCake = 34,
		CurDevelopment = 10000
	}
}
