// Stand-in for MvvmCross 3's binding engine (Cirrious.MvvmCross.Binding): target bindings and their factories.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace Cirrious.MvvmCross.Binding
{
	public enum MvxBindingMode
	{
		Default,
		TwoWay,
		OneWay,
		OneTime,
		OneWayToSource
	}
}

namespace Cirrious.MvvmCross.Binding
{
	public static class MvxPropertyLookup
	{
		/// <summary>The public instance property of that name declared closest to the runtime type (a 'new' property hides the base one).</summary>
		public static PropertyInfo Find (Type type, string name)
		{
			for (; type != null; type = type.BaseType) {
				var property = type.GetProperty (name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
				if (property != null)
					return property;
			}
			return null;
		}
	}
}

namespace Cirrious.MvvmCross.Binding.Bindings
{
	public interface IMvxBinding : IDisposable
	{
	}

	public abstract class MvxBaseBinding : IMvxBinding
	{
		public void Dispose ()
		{
			Dispose (true);
		}

		protected virtual void Dispose (bool isDisposing)
		{
		}
	}
}

namespace Cirrious.MvvmCross.Binding.Bindings.Target
{
	using Cirrious.MvvmCross.Binding.Bindings;

	public class MvxTargetChangedEventArgs : EventArgs
	{
		public MvxTargetChangedEventArgs (object value)
		{
			Value = value;
		}

		public object Value { get; private set; }
	}

	public interface IMvxTargetBinding : IMvxBinding
	{
		Type TargetType { get; }

		MvxBindingMode DefaultMode { get; }

		void SetValue (object value);

		void SubscribeToEvents ();

		event EventHandler<MvxTargetChangedEventArgs> ValueChanged;
	}

	public abstract class MvxTargetBinding : MvxBaseBinding, IMvxTargetBinding
	{
		protected MvxTargetBinding (object target)
		{
			Target = target;
		}

		protected object Target { get; private set; }

		public abstract Type TargetType { get; }

		public virtual MvxBindingMode DefaultMode {
			get { return MvxBindingMode.OneWay; }
		}

		public abstract void SetValue (object value);

		public virtual void SubscribeToEvents ()
		{
		}

		public event EventHandler<MvxTargetChangedEventArgs> ValueChanged;

		protected void FireValueChanged (object newValue)
		{
			var handler = ValueChanged;
			if (handler != null)
				handler (this, new MvxTargetChangedEventArgs (newValue));
		}
	}

	/// <summary>Sets a public property by reflection; when the target has an event named &lt;Property&gt;Changed, changes flow back (two way).</summary>
	public class MvxPropertyInfoTargetBinding : MvxTargetBinding
	{
		readonly PropertyInfo _property;
		readonly EventInfo _changedEvent;
		EventHandler _handler;

		public MvxPropertyInfoTargetBinding (object target, PropertyInfo property) : base (target)
		{
			_property = property;
			_changedEvent = target.GetType ().GetEvent (property.Name + "Changed");
			if (_changedEvent != null && _changedEvent.EventHandlerType != typeof(EventHandler))
				_changedEvent = null;
		}

		public override Type TargetType {
			get { return _property.PropertyType; }
		}

		public override MvxBindingMode DefaultMode {
			get { return _changedEvent != null ? MvxBindingMode.TwoWay : MvxBindingMode.OneWay; }
		}

		public override void SetValue (object value)
		{
			// The value is set exactly as given, so a value of another type makes the reflection
			// call throw; MvvmCross first converts the value to the property's type.
			if (_property.CanWrite)
				_property.SetValue (Target, value);
		}

		public override void SubscribeToEvents ()
		{
			if (_changedEvent == null || _handler != null)
				return;
			_handler = (sender, args) => FireValueChanged (_property.GetValue (Target));
			_changedEvent.AddEventHandler (Target, _handler);
		}

		protected override void Dispose (bool isDisposing)
		{
			if (_handler != null)
				_changedEvent.RemoveEventHandler (Target, _handler);
			_handler = null;
		}
	}
}

namespace Cirrious.MvvmCross.Binding.Bindings.Target.Construction
{
	using Cirrious.MvvmCross.Binding.Bindings.Target;

	public interface IMvxTargetBindingFactoryRegistry
	{
		void RegisterCustomBindingFactory<TTarget> (string targetName, Func<TTarget, IMvxTargetBinding> factory) where TTarget : class;

		bool TryCreateBinding (object target, string targetName, out IMvxTargetBinding binding);
	}

	/// <summary>Custom factories by target type and name (the latest registered for the most derived type wins), else a property of that name.</summary>
	public class MvxTargetBindingFactoryRegistry : IMvxTargetBindingFactoryRegistry
	{
		readonly List<KeyValuePair<Type, KeyValuePair<string, Func<object, IMvxTargetBinding>>>> _factories = new List<KeyValuePair<Type, KeyValuePair<string, Func<object, IMvxTargetBinding>>>> ();

		public void RegisterCustomBindingFactory<TTarget> (string targetName, Func<TTarget, IMvxTargetBinding> factory) where TTarget : class
		{
			_factories.Add (new KeyValuePair<Type, KeyValuePair<string, Func<object, IMvxTargetBinding>>> (typeof(TTarget),
				new KeyValuePair<string, Func<object, IMvxTargetBinding>> (targetName, target => factory ((TTarget)target))));
		}

		public bool TryCreateBinding (object target, string targetName, out IMvxTargetBinding binding)
		{
			binding = null;
			if (target == null)
				return false;
			KeyValuePair<Type, KeyValuePair<string, Func<object, IMvxTargetBinding>>>? best = null;
			foreach (var factory in _factories) {
				if (factory.Value.Key != targetName || !factory.Key.IsInstanceOfType (target))
					continue;
				if (best == null || best.Value.Key.IsAssignableFrom (factory.Key))
					best = factory;
			}
			if (best != null) {
				binding = best.Value.Value.Value (target);
				return binding != null;
			}
			var property = MvxPropertyLookup.Find (target.GetType (), targetName);
			if (property == null)
				return false;
			binding = new MvxPropertyInfoTargetBinding (target, property);
			return true;
		}
	}
}
