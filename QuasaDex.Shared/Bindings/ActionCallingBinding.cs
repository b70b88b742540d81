using System;
using Cirrious.MvvmCross.Binding.Bindings.Target;
using Cirrious.MvvmCross.Binding;

namespace QuasaDex.Shared.Bindings
{

	/// <summary>
	/// Provides the ability to specify an action that will be executed on the target as a binding.
	/// 
	/// Example: {"ConnectionStatus": {"Connect", "Action[Connect]"}}.
	/// </summary>
	public class ActionCallingBinding : MvxTargetBinding
	{
		private Action<object> _target;

		/// <summary>
		/// The action is also handed to the base class as the target object.
		/// </summary>
		public ActionCallingBinding(Action<object> target) : base(target)
		{
			_target = target;
		}

		#region Overrides of MvxTargetBinding

		public override void SetValue(object value)
		{
			// Each value from the source becomes the action's argument and nothing is kept; a null
			// action makes this throw.
			Action.Invoke(value);
		}

		#endregion

		#region Overrides of MvxBaseBinding

		public override Type TargetType
		{
			get
			{
				return typeof(Action<object>);
			}
		}

		public override MvxBindingMode DefaultMode
		{
			get
			{
				return MvxBindingMode.TwoWay;
			}
		}

		#endregion

		protected Action<object> Action
		{
			get
			{
				return _target;
			}
		}
	}
}
