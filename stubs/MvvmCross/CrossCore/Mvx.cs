// Stand-in for MvvmCross 3 (Cirrious.CrossCore): the static IoC and trace facade the project calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Cirrious.CrossCore
{
	public static class Mvx
	{
		static readonly object _lock = new object ();
		/// <summary>
		/// This table exists from the start, so registering and resolving work even before any
		/// setup runs; in MvvmCross these static calls go through the IoC provider that setup
		/// creates.
		/// </summary>
		static readonly Dictionary<Type, Func<object>> _resolvers = new Dictionary<Type, Func<object>> ();

		public static void Reset ()
		{
			lock (_lock) {
				_resolvers.Clear ();
			}
		}

		public static bool CanResolve<T> () where T : class
		{
			return CanResolve (typeof(T));
		}

		public static bool CanResolve (Type type)
		{
			lock (_lock) {
				return _resolvers.ContainsKey (type);
			}
		}

		public static T Resolve<T> () where T : class
		{
			return (T)Resolve (typeof(T));
		}

		public static object Resolve (Type type)
		{
			object result;
			if (!TryResolve (type, out result))
				throw new MvxException ("Failed to resolve type {0}", type.FullName);
			return result;
		}

		public static bool TryResolve<T> (out T resolved) where T : class
		{
			object result;
			var found = TryResolve (typeof(T), out result);
			resolved = (T)result;
			return found;
		}

		public static bool TryResolve (Type type, out object resolved)
		{
			Func<object> resolver;
			lock (_lock) {
				_resolvers.TryGetValue (type, out resolver);
			}
			resolved = resolver != null ? resolver () : null;
			return resolver != null;
		}

		public static void RegisterSingleton<TInterface> (TInterface instance) where TInterface : class
		{
			Register (typeof(TInterface), () => instance);
		}

		public static void RegisterSingleton<TInterface> (Func<TInterface> constructor) where TInterface : class
		{
			Register (typeof(TInterface), Lazy (() => constructor ()));
		}

		public static void LazyConstructAndRegisterSingleton<TInterface, TType> () where TInterface : class where TType : class, TInterface
		{
			Register (typeof(TInterface), Lazy (() => IocConstruct (typeof(TType))));
		}

		public static void ConstructAndRegisterSingleton<TInterface, TType> () where TInterface : class where TType : class, TInterface
		{
			var instance = IocConstruct (typeof(TType));
			Register (typeof(TInterface), () => instance);
		}

		/// <summary>Constructs a type through its public constructor with the most parameters, resolving each parameter from the container.</summary>
		public static object IocConstruct (Type type)
		{
			var constructor = type.GetConstructors (BindingFlags.Public | BindingFlags.Instance)
				.OrderByDescending (c => c.GetParameters ().Length)
				.FirstOrDefault ();
			if (constructor == null)
				throw new MvxException ("No public constructor found for {0}", type.FullName);
			var arguments = constructor.GetParameters ().Select (p => {
				object argument;
				if (TryResolve (p.ParameterType, out argument))
					return argument;
				if (p.HasDefaultValue)
					return p.DefaultValue;
				throw new MvxException ("Failed to resolve parameter {0} ({1}) of {2}", p.Name, p.ParameterType.Name, type.FullName);
			}).ToArray ();
			return constructor.Invoke (arguments);
		}

		static void Register (Type type, Func<object> resolver)
		{
			lock (_lock) {
				_resolvers [type] = resolver;
			}
		}

		static Func<object> Lazy (Func<object> constructor)
		{
			var gate = new object ();
			object instance = null;
			return () => {
				lock (gate) {
					return instance ?? (instance = constructor ());
				}
			};
		}

		#region Trace

		public static void Trace (string format, params object[] args)
		{
			Write ("Diagnostic", format, args);
		}

		public static void Warning (string format, params object[] args)
		{
			Write ("Warning", format, args);
		}

		public static void Error (string format, params object[] args)
		{
			Write ("Error", format, args);
		}

		/// <summary>
		/// Trace goes to System.Diagnostics.Trace here, whereas MvvmCross sends it to the trace
		/// service that setup registers.
		/// </summary>
		static void Write (string level, string format, object[] args)
		{
			var message = args == null || args.Length == 0 ? format : string.Format (format, args);
			System.Diagnostics.Trace.WriteLine (level + ": " + message);
		}

		#endregion
	}

	public class MvxException : Exception
	{
		public MvxException (string format, params object[] args) : base (string.Format (format, args))
		{
		}
	}
}
