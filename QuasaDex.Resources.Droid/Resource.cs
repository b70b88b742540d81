namespace QuasaDex.Resources.Droid
{
	/// <summary>
	/// The resource plugin's own resource ids; the app's Resource.UpdateIdValues sets them to the app's.
	/// </summary>
	public partial class Resource
	{
		public partial class String
		{
			/// <summary>
			/// Not readonly, because it is assigned at run time; it holds 0 until then.
			/// </summary>
			public static int library_name;
		}
	}
}
