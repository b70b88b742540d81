// Stand-in for MvvmCross 3 (Cirrious.MvvmCross.ViewModels, .Views, .Platform): view models, requests, navigation and the application.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Cirrious.CrossCore;
using Cirrious.CrossCore.Core;
using Cirrious.CrossCore.Platform;
using Cirrious.MvvmCross.Platform;
using Cirrious.MvvmCross.Views;

namespace Cirrious.MvvmCross.ViewModels
{
	public interface IMvxBundle
	{
		IDictionary<string, string> Data { get; }
	}

	public class MvxBundle : IMvxBundle
	{
		public MvxBundle () : this (null)
		{
		}

		public MvxBundle (IDictionary<string, string> data)
		{
			Data = data != null ? new Dictionary<string, string> (data) : new Dictionary<string, string> ();
		}

		public IDictionary<string, string> Data { get; private set; }
	}

	public class MvxRequestedBy
	{
		/// <summary>
		/// These carry no request type or extra information, unlike the MvvmCross values, which are
		/// built from a type and optional additional information.
		/// </summary>
		public static readonly MvxRequestedBy Unknown = new MvxRequestedBy ();
		public static readonly MvxRequestedBy UserAction = new MvxRequestedBy ();
	}

	public class MvxViewModelRequest
	{
		public MvxViewModelRequest ()
		{
		}

		public MvxViewModelRequest (Type viewModelType, IMvxBundle parameterBundle, IMvxBundle presentationBundle, MvxRequestedBy requestedBy)
		{
			ViewModelType = viewModelType;
			ParameterValues = parameterBundle != null ? parameterBundle.Data : new Dictionary<string, string> ();
			PresentationValues = presentationBundle != null ? presentationBundle.Data : null;
			RequestedBy = requestedBy ?? MvxRequestedBy.Unknown;
		}

		public Type ViewModelType { get; set; }

		public IDictionary<string, string> ParameterValues { get; set; }

		public IDictionary<string, string> PresentationValues { get; set; }

		public MvxRequestedBy RequestedBy { get; set; }
	}

	public class MvxPresentationHint
	{
	}

	public class MvxClosePresentationHint : MvxPresentationHint
	{
		public MvxClosePresentationHint (IMvxViewModel viewModelToClose)
		{
			ViewModelToClose = viewModelToClose;
		}

		public IMvxViewModel ViewModelToClose { get; private set; }
	}

	public interface IMvxViewModel
	{
		MvxRequestedBy RequestedBy { get; set; }

		void Init (IMvxBundle parameters);

		void Start ();
	}

	public abstract class MvxViewModel : MvxNotifyPropertyChanged, IMvxViewModel
	{
		public MvxRequestedBy RequestedBy { get; set; }

		public void Init (IMvxBundle parameters)
		{
			MvxViewModelLoader.CallBundleMethods (this, "Init", parameters);
		}

		public virtual void Start ()
		{
		}

		protected bool ShowViewModel<TViewModel> (object parameterValuesObject = null, IMvxBundle presentationBundle = null, MvxRequestedBy requestedBy = null) where TViewModel : IMvxViewModel
		{
			var parameters = new MvxBundle (parameterValuesObject.ToSimplePropertyDictionary ());
			return ShowViewModel (new MvxViewModelRequest (typeof(TViewModel), parameters, presentationBundle, requestedBy ?? MvxRequestedBy.UserAction));
		}

		protected bool ShowViewModel (MvxViewModelRequest request)
		{
			return Mvx.Resolve<IMvxViewDispatcher> ().ShowViewModel (request);
		}

		protected bool Close (IMvxViewModel viewModel)
		{
			return Mvx.Resolve<IMvxViewDispatcher> ().ChangePresentation (new MvxClosePresentationHint (viewModel));
		}
	}

	public interface IMvxViewModelLoader
	{
		IMvxViewModel LoadViewModel (MvxViewModelRequest request, IMvxBundle savedState);
	}

	/// <summary>Builds a view model through IoC, gives it Init(...) from the request's parameters, then Start().</summary>
	public class MvxViewModelLoader : IMvxViewModelLoader
	{
		/// <summary>
		/// savedState is ignored here, whereas MvvmCross also calls the view model's ReloadState
		/// methods with it after Init and before Start.
		/// </summary>
		public IMvxViewModel LoadViewModel (MvxViewModelRequest request, IMvxBundle savedState)
		{
			var viewModel = (IMvxViewModel)Mvx.IocConstruct (request.ViewModelType);
			viewModel.RequestedBy = request.RequestedBy;
			viewModel.Init (new MvxBundle (request.ParameterValues));
			viewModel.Start ();
			return viewModel;
		}

		public static void CallBundleMethods (object target, string methodName, IMvxBundle bundle)
		{
			var methods = target.GetType ().GetMethods (BindingFlags.Public | BindingFlags.Instance)
				.Where (m => m.Name == methodName && !m.IsAbstract)
				.Where (m => !m.GetParameters ().Any (p => p.ParameterType == typeof(IMvxBundle)));
			foreach (var method in methods) {
				var parameters = method.GetParameters ();
				object[] arguments;
				if (parameters.Length == 1 && !IsSimple (parameters [0].ParameterType)) {
					arguments = new [] { ReadComplex (parameters [0].ParameterType, bundle.Data) };
				} else {
					arguments = parameters.Select (p => ReadParameter (p, bundle.Data)).ToArray ();
				}
				method.Invoke (target, arguments);
			}
		}

		static object ReadComplex (Type type, IDictionary<string, string> data)
		{
			var instance = Activator.CreateInstance (type);
			foreach (var property in type.GetProperties (BindingFlags.Public | BindingFlags.Instance).Where (p => p.CanWrite)) {
				string value;
				if (data.TryGetValue (property.Name, out value))
					property.SetValue (instance, ConvertValue (value, property.PropertyType));
			}
			return instance;
		}

		static object ReadParameter (ParameterInfo parameter, IDictionary<string, string> data)
		{
			string value;
			if (data.TryGetValue (parameter.Name, out value))
				return ConvertValue (value, parameter.ParameterType);
			if (parameter.HasDefaultValue)
				return parameter.DefaultValue;
			return parameter.ParameterType.IsValueType ? Activator.CreateInstance (parameter.ParameterType) : null;
		}

		static bool IsSimple (Type type)
		{
			type = Nullable.GetUnderlyingType (type) ?? type;
			return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal) || type == typeof(Guid);
		}

		static object ConvertValue (string value, Type type)
		{
			type = Nullable.GetUnderlyingType (type) ?? type;
			if (type == typeof(string))
				return value;
			if (value == null)
				return null;
			if (type.IsEnum)
				return Enum.Parse (type, value, true);
			if (type == typeof(Guid))
				return Guid.Parse (value);
			return Convert.ChangeType (value, type, CultureInfo.InvariantCulture);
		}
	}

	public interface IMvxNavigationSerializer
	{
		IMvxTextSerializer Serializer { get; }
	}

	public class MvxJsonNavigationSerializer : IMvxNavigationSerializer
	{
		public IMvxTextSerializer Serializer {
			get { return Mvx.Resolve<IMvxJsonConverter> (); }
		}
	}

	public interface IMvxApplication
	{
		void Initialize ();
	}

	public abstract class MvxApplication : IMvxApplication
	{
		public virtual void Initialize ()
		{
		}
	}

	public interface IMvxAppStart
	{
		void Start (object hint = null);
	}

	public class MvxAppStart<TViewModel> : IMvxAppStart where TViewModel : IMvxViewModel
	{
		public void Start (object hint = null)
		{
			// A hint is turned into the first view model's Init parameters here, whereas the
			// default MvvmCross app start ignores the hint and only traces that it did so.
			var parameters = hint != null ? new MvxBundle (hint.ToSimplePropertyDictionary ()) : null;
			Mvx.Resolve<IMvxViewDispatcher> ().ShowViewModel (new MvxViewModelRequest (typeof(TViewModel), parameters, null, MvxRequestedBy.Unknown));
		}
	}
}

namespace Cirrious.MvvmCross.Views
{
	using Cirrious.MvvmCross.ViewModels;

	public interface IMvxViewDispatcher : IMvxMainThreadDispatcher
	{
		bool ShowViewModel (MvxViewModelRequest request);

		bool ChangePresentation (MvxPresentationHint hint);
	}

	public interface IMvxView
	{
		IMvxViewModel ViewModel { get; set; }
	}

	public interface IMvxViewsContainer
	{
		Type GetViewType (Type viewModelType);

		Type GetViewModelType (Type viewType);
	}

	/// <summary>Pairs each view with its view model: by the type of the view's own ViewModel property, else by the name XView for XViewModel.</summary>
	public class MvxViewsContainer : IMvxViewsContainer
	{
		readonly Dictionary<Type, Type> _viewModelToView = new Dictionary<Type, Type> ();
		readonly Dictionary<Type, Type> _viewToViewModel = new Dictionary<Type, Type> ();

		public MvxViewsContainer (IEnumerable<Assembly> viewAssemblies, IEnumerable<Assembly> viewModelAssemblies)
		{
			var viewModelTypes = viewModelAssemblies.SelectMany (a => a.GetTypes ())
				.Where (t => typeof(IMvxViewModel).IsAssignableFrom (t) && !t.IsAbstract)
				.ToList ();
			var viewTypes = viewAssemblies.SelectMany (a => a.GetTypes ())
				.Where (t => typeof(IMvxView).IsAssignableFrom (t) && !t.IsAbstract);
			foreach (var viewType in viewTypes) {
				var viewModelType = DeclaredViewModelType (viewType)
					?? viewModelTypes.FirstOrDefault (t => t.Name == viewType.Name + "Model");
				if (viewModelType != null) {
					_viewModelToView [viewModelType] = viewType;
					_viewToViewModel [viewType] = viewModelType;
				}
			}
		}

		static Type DeclaredViewModelType (Type viewType)
		{
			for (var type = viewType; type != null; type = type.BaseType) {
				var property = type.GetProperty ("ViewModel", BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
				if (property != null && typeof(IMvxViewModel).IsAssignableFrom (property.PropertyType) && !property.PropertyType.IsAbstract && !property.PropertyType.IsInterface)
					return property.PropertyType;
			}
			return null;
		}

		public Type GetViewType (Type viewModelType)
		{
			Type viewType;
			if (!_viewModelToView.TryGetValue (viewModelType, out viewType))
				throw new MvxException ("View not found for {0}", viewModelType.FullName);
			return viewType;
		}

		public Type GetViewModelType (Type viewType)
		{
			Type viewModelType;
			_viewToViewModel.TryGetValue (viewType, out viewModelType);
			return viewModelType;
		}
	}
}

namespace Cirrious.MvvmCross.Platform
{
	public static class MvxSimplePropertyDictionaryExtensionMethods
	{
		public static IDictionary<string, string> ToSimplePropertyDictionary (this object input)
		{
			if (input == null)
				return new Dictionary<string, string> ();
			var dictionary = input as IDictionary<string, string>;
			if (dictionary != null)
				return new Dictionary<string, string> (dictionary);
			return input.GetType ().GetProperties (BindingFlags.Public | BindingFlags.Instance)
				.Where (p => p.CanRead && p.GetIndexParameters ().Length == 0)
				.ToDictionary (p => p.Name, p => Convert.ToString (p.GetValue (input), CultureInfo.InvariantCulture));
		}
	}
}
