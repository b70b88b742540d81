// Part of the plain stand-in for the Android host (Mono.Android): Android.Resource, the framework's own resource ids (@android:id/...).
using System;
using System.Reflection;

namespace Android
{
	public sealed class Resource
	{
		Resource()
		{
		}

		public sealed class Id
		{
			public const int Content = 16908290;
			public const int Empty = 16908292;
			public const int Icon = 16908294;
			public const int List = 16908298;
			public const int Message = 16908299;
			public const int Progress = 16908301;
			public const int Title = 16908310;
			public const int Home = 16908332;

			Id()
			{
			}
		}

		// "@android:type/name" → the constant in this class, 0 when unknown.
		internal static int Lookup(string type, string name)
		{
			var nested = type == "id" ? typeof(Id) : null;
			if (nested == null)
				return 0;
			var wanted = name.Replace("_", "");
			foreach (var field in nested.GetFields(BindingFlags.Public | BindingFlags.Static))
				if (string.Equals(field.Name, wanted, StringComparison.OrdinalIgnoreCase))
					return (int)field.GetValue(null);
			return 0;
		}
	}
}
