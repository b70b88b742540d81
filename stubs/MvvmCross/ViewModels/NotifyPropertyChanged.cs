// Stand-in for MvvmCross 3 (Cirrious.MvvmCross.ViewModels): property change notification and commands.
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Windows.Input;
using Cirrious.CrossCore.Core;

namespace Cirrious.MvvmCross.ViewModels
{
	public abstract class MvxNotifyPropertyChanged : MvxMainThreadDispatchingObject, INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;

		protected void RaisePropertyChanged<T> (Expression<Func<T>> property)
		{
			RaisePropertyChanged (MvxPropertyNameExtensions.GetPropertyName (property));
		}

		protected void RaisePropertyChanged (string propertyName)
		{
			RaisePropertyChanged (new PropertyChangedEventArgs (propertyName));
		}

		protected void RaisePropertyChanged (PropertyChangedEventArgs changedArgs)
		{
			// changes reach the views on the UI thread, as the bound views expect
			InvokeOnMainThread (() => {
				var handler = PropertyChanged;
				if (handler != null)
					handler (this, changedArgs);
			});
		}
	}

	public static class MvxPropertyNameExtensions
	{
		/// <summary>The dotted member path of a lambda such as <c>vm => vm.Site.Name</c> or <c>() => this.Name</c>.</summary>
		public static string GetPropertyName (LambdaExpression expression)
		{
			var body = expression.Body;
			if (body is UnaryExpression)
				body = ((UnaryExpression)body).Operand;
			var path = string.Empty;
			var member = body as MemberExpression;
			while (member != null) {
				path = path.Length == 0 ? member.Member.Name : member.Member.Name + "." + path;
				if (member.Expression is ParameterExpression || member.Expression is ConstantExpression)
					break;
				member = member.Expression as MemberExpression;
			}
			return path;
		}
	}

	public interface IMvxCommand : ICommand
	{
		void Execute ();

		bool CanExecute ();
	}

	/// <summary>A command without a parameter.</summary>
	public class MvxCommand : MvxCommand<object>
	{
		public MvxCommand (Action execute) : base (parameter => execute ())
		{
		}
	}

	/// <summary>A command with a parameter, converted to T where it comes as another type; it can always execute (no caller gives it a condition).</summary>
	public class MvxCommand<T> : IMvxCommand
	{
		readonly Action<T> _execute;

		public MvxCommand (Action<T> execute)
		{
			_execute = execute;
		}

		public event EventHandler CanExecuteChanged {
			add { }
			remove { }
		}

		public bool CanExecute (object parameter)
		{
			return true;
		}

		public bool CanExecute ()
		{
			return true;
		}

		public void Execute (object parameter)
		{
			_execute (ToParameter (parameter));
		}

		public void Execute ()
		{
			Execute (null);
		}

		static T ToParameter (object parameter)
		{
			if (parameter == null)
				return default(T);
			if (parameter is T)
				return (T)parameter;
			return (T)Convert.ChangeType (parameter, typeof(T), System.Globalization.CultureInfo.InvariantCulture);
		}
	}
}
