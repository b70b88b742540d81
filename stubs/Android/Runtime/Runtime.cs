// Part of the plain stand-in for the Android host (Mono.Android): Android.Runtime attributes, handles and the resource id updater.
using System;
using System.Reflection;
using System.Threading;

namespace Android.Runtime
{
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Constructor | AttributeTargets.Field, AllowMultiple = false)]
	public sealed class RegisterAttribute : Attribute
	{
		public RegisterAttribute(string name)
		{
			Name = name;
		}

		public string Name { get; set; }
	}

	public interface IJavaObject : IDisposable
	{
		IntPtr Handle { get; }
	}

	public static class ResourceIdManager
	{
		static int _done;

		// Calls the app's Resource.UpdateIdValues() once (the app's Resource class as given to ActivityThread.Start).
		public static void UpdateIdValues()
		{
			// Mono.Android finds this class through the app assembly's ResourceDesignerAttribute
			// instead.
			var resourceType = Android.App.ActivityThread.ResourceType;
			if (resourceType == null)
				return;
			if (Interlocked.Exchange(ref _done, 1) == 1)
				return;
			var method = resourceType.GetMethod("UpdateIdValues", BindingFlags.Public | BindingFlags.Static, null, Type.EmptyTypes, null);
			if (method != null)
				method.Invoke(null, null);
		}
	}
}
