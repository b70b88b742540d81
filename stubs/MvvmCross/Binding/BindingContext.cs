// Stand-in for MvvmCross 3's binding contexts and fluent binding sets (Cirrious.MvvmCross.Binding.BindingContext).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Cirrious.CrossCore;
using Cirrious.CrossCore.Converters;
using Cirrious.MvvmCross.Binding.Binders;
using Cirrious.MvvmCross.Binding.Bindings;
using Cirrious.MvvmCross.Binding.Bindings.Target;
using Cirrious.MvvmCross.Binding.Bindings.Target.Construction;
using Cirrious.MvvmCross.ViewModels;

namespace Cirrious.MvvmCross.Binding.BindingContext
{
	public interface IMvxBindingContext
	{
		object DataContext { get; set; }

		event EventHandler DataContextChanged;

		void RegisterBinding (object target, IMvxUpdateableBinding binding);

		void ClearAllBindings ();
	}

	public interface IMvxBindingContextOwner
	{
		IMvxBindingContext BindingContext { get; set; }
	}

	/// <summary>Holds the bindings of one view (or list item) and hands every new data context on to them.</summary>
	public class MvxBindingContext : IMvxBindingContext
	{
		readonly List<KeyValuePair<object, IMvxUpdateableBinding>> _bindings = new List<KeyValuePair<object, IMvxUpdateableBinding>> ();
		object _dataContext;

		public MvxBindingContext (object dataContext = null)
		{
			_dataContext = dataContext;
		}

		public event EventHandler DataContextChanged;

		public object DataContext {
			get { return _dataContext; }
			set {
				_dataContext = value;
				foreach (var binding in _bindings.ToList ())
					binding.Value.DataContext = value;
				var handler = DataContextChanged;
				if (handler != null)
					handler (this, EventArgs.Empty);
			}
		}

		public void RegisterBinding (object target, IMvxUpdateableBinding binding)
		{
			_bindings.Add (new KeyValuePair<object, IMvxUpdateableBinding> (target, binding));
			binding.DataContext = _dataContext;
		}

		public void ClearAllBindings ()
		{
			foreach (var binding in _bindings)
				binding.Value.Dispose ();
			_bindings.Clear ();
		}

		/// <summary>Binds a target to the descriptions of a binding text and registers the bindings.</summary>
		public void Bind (object target, IEnumerable<MvxBindingDescription> descriptions)
		{
			foreach (var description in descriptions)
				RegisterBinding (target, CreateBinding (target, description));
		}

		public static IMvxUpdateableBinding CreateBinding (object target, MvxBindingDescription description)
		{
			IMvxTargetBinding targetBinding;
			if (!Mvx.Resolve<IMvxTargetBindingFactoryRegistry> ().TryCreateBinding (target, description.TargetName, out targetBinding))
				throw new MvxException ("No binding target {0} on {1}", description.TargetName, target.GetType ().Name);
			return new MvxFullBinding (description, targetBinding);
		}
	}

	public static class MvxBindingContextOwnerExtensions
	{
		public static MvxFluentBindingDescriptionSet<TOwner, TSource> CreateBindingSet<TOwner, TSource> (this TOwner owner) where TOwner : class, IMvxBindingContextOwner
		{
			return new MvxFluentBindingDescriptionSet<TOwner, TSource> (owner);
		}

		public static void ClearAllBindings (this IMvxBindingContextOwner owner)
		{
			owner.BindingContext.ClearAllBindings ();
		}
	}

	public class MvxFluentBindingDescriptionSet<TOwner, TSource> where TOwner : class, IMvxBindingContextOwner
	{
		readonly TOwner _owner;
		readonly List<IMvxFluentBindingDescription> _descriptions = new List<IMvxFluentBindingDescription> ();

		public MvxFluentBindingDescriptionSet (TOwner owner)
		{
			_owner = owner;
		}

		public MvxFluentBindingDescription<TTarget, TSource> Bind<TTarget> (TTarget target) where TTarget : class
		{
			var description = new MvxFluentBindingDescription<TTarget, TSource> (target);
			_descriptions.Add (description);
			return description;
		}

		public MvxFluentBindingDescription<TOwner, TSource> Bind ()
		{
			return Bind (_owner);
		}

		public void Apply ()
		{
			var context = _owner.BindingContext;
			foreach (var description in _descriptions)
				context.RegisterBinding (description.Target, MvxBindingContext.CreateBinding (description.Target, description.Description));
			_descriptions.Clear ();
		}
	}

	public interface IMvxFluentBindingDescription
	{
		object Target { get; }

		MvxBindingDescription Description { get; }
	}

	public class MvxFluentBindingDescription<TTarget, TSource> : IMvxFluentBindingDescription where TTarget : class
	{
		public MvxFluentBindingDescription (object target)
		{
			Target = target;
			Description = new MvxBindingDescription ();
		}

		public object Target { get; private set; }

		public MvxBindingDescription Description { get; private set; }

		public MvxFluentBindingDescription<TTarget, TSource> For (string targetPropertyName)
		{
			Description.TargetName = targetPropertyName;
			return this;
		}

		public MvxFluentBindingDescription<TTarget, TSource> For (Expression<Func<TTarget, object>> targetProperty)
		{
			return For (MvxPropertyNameExtensions.GetPropertyName (targetProperty));
		}

		public MvxFluentBindingDescription<TTarget, TSource> To (string sourcePath)
		{
			Description.SourcePath = sourcePath;
			return this;
		}

		public MvxFluentBindingDescription<TTarget, TSource> To (Expression<Func<TSource, object>> sourceProperty)
		{
			return To (MvxPropertyNameExtensions.GetPropertyName (sourceProperty));
		}

		/// <summary>Runs the action each time the source changes (not for the value it has when the set is applied), through the "Object" binding of an Action&lt;object&gt;.</summary>
		public MvxFluentBindingDescription<TTarget, TSource> WhenSourceChanges (Action action)
		{
			var applied = false;
			Target = new Action<object> (value => {
				if (applied)
					action ();
				applied = true;
			});
			Description.TargetName = "Object";
			return this;
		}
	}

	/// <summary>Makes a binding context the current one (innermost first) while it is registered.</summary>
	public class MvxBindingContextStackRegistration<TBindingContext> : IDisposable
	{
		static readonly Stack<TBindingContext> _stack = new Stack<TBindingContext> ();

		public MvxBindingContextStackRegistration (TBindingContext toRegister)
		{
			_stack.Push (toRegister);
		}

		public static TBindingContext Current {
			get { return _stack.Count > 0 ? _stack.Peek () : default(TBindingContext); }
		}

		public void Dispose ()
		{
			_stack.Pop ();
		}
	}
}
