// Part of the plain stand-in for the Android host (Mono.Android): Java.Interop's JavaCast, here a plain cast.
namespace Java.Interop
{
	public static class JavaObjectExtensions
	{
		public static TResult JavaCast<TResult>(this object instance) where TResult : class
		{
			if (instance == null)
				return null;
			// This is only a managed cast, while Mono.Android's JavaCast checks the Java-side
			// type.
			var result = instance as TResult;
			if (result == null)
				throw new System.InvalidCastException(string.Format("Unable to convert instance of type '{0}' to type '{1}'.", instance.GetType().FullName, typeof(TResult).FullName));
			return result;
		}
	}
}
