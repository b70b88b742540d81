// Part of the plain stand-in for the Android host (Mono.Android): Java.Lang base object, exceptions, Runnable and Boolean.
using System;
using System.Threading;
using Android.Runtime;

namespace Java.Lang
{
	public class Object : IJavaObject, IDisposable
	{
		static long _nextHandle;
		IntPtr _handle;

		public Object()
		{
			// Each handle here comes from a process-wide counter starting at 1, not from a Java
			// peer reference as in Mono.Android.
			_handle = new IntPtr(Interlocked.Increment(ref _nextHandle));
		}

		public IntPtr Handle
		{
			get { return _handle; }
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Disposing releases nothing here and Handle keeps its value, while Mono.Android releases
		/// the Java peer.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
		}
	}

	public class Throwable : System.Exception
	{
		public Throwable(string message) : base(message) { }
		public Throwable(string message, System.Exception inner) : base(message, inner) { }
	}

	public class Exception : Throwable
	{
		public Exception(string message) : base(message) { }
		public Exception(string message, System.Exception inner) : base(message, inner) { }
	}

	public class RuntimeException : Exception
	{
		public RuntimeException(string message) : base(message) { }
		public RuntimeException(string message, System.Exception inner) : base(message, inner) { }
	}

	public class IllegalStateException : RuntimeException
	{
		public IllegalStateException(string message) : base(message) { }
	}

	public class IllegalArgumentException : RuntimeException
	{
		public IllegalArgumentException(string message) : base(message) { }
	}

	public sealed class Boolean : Object
	{
		readonly bool _value;

		public Boolean(bool value)
		{
			_value = value;
		}

		public override string ToString()
		{
			return _value ? "true" : "false";
		}

		public static explicit operator bool(Boolean value)
		{
			return value._value;
		}

		public static implicit operator Boolean(bool value)
		{
			return new Boolean(value);
		}
	}
}
