// Stand-in for MvvmCross 3's binding engine (Cirrious.MvvmCross.Binding): descriptions, the "Swiss" binding text, value converters and source-to-target bindings.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using Cirrious.CrossCore;
using Cirrious.CrossCore.Converters;
using Cirrious.MvvmCross.Binding.Bindings.Target;

namespace Cirrious.MvvmCross.Binding.Binders
{
	public class MvxBindingDescription
	{
		public string TargetName { get; set; }

		public string SourcePath { get; set; }

		public IMvxValueConverter Converter { get; set; }

		public object ConverterParameter { get; set; }

		public object FallbackValue { get; set; }

		public MvxBindingMode Mode { get; set; }
	}

	public interface IMvxValueConverterLookup
	{
		IMvxValueConverter Find (string converterName);
	}

	/// <summary>Value converters by name: the class name without its "ValueConverter" or "Converter" ending.</summary>
	public class MvxValueConverterRegistry : IMvxValueConverterLookup
	{
		readonly Dictionary<string, IMvxValueConverter> _converters = new Dictionary<string, IMvxValueConverter> ();

		public void Fill (Assembly assembly)
		{
			var types = assembly.GetTypes ().Where (t => typeof(IMvxValueConverter).IsAssignableFrom (t) && !t.IsAbstract && t.GetConstructor (Type.EmptyTypes) != null);
			foreach (var type in types)
				AddOrOverwrite (TrimEnd (TrimEnd (type.Name, "ValueConverter"), "Converter"), (IMvxValueConverter)Activator.CreateInstance (type));
		}

		public void AddOrOverwrite (string name, IMvxValueConverter converter)
		{
			_converters [name] = converter;
		}

		public IMvxValueConverter Find (string converterName)
		{
			IMvxValueConverter converter;
			// An unknown converter name throws here, whereas the MvvmCross registry returns null
			// and leaves reporting to the binding parser.
			if (!_converters.TryGetValue (converterName, out converter))
				throw new MvxException ("Value converter {0} not found", converterName);
			return converter;
		}

		static string TrimEnd (string name, string suffix)
		{
			return name.EndsWith (suffix, StringComparison.Ordinal) && name.Length > suffix.Length ? name.Substring (0, name.Length - suffix.Length) : name;
		}
	}

	/// <summary>Reads binding text such as "Text Title; Click LoginCommand; Visibility State, Converter=Visible, Mode=TwoWay".</summary>
	public static class MvxBindingDescriptionParser
	{
		public static IList<MvxBindingDescription> Parse (string text)
		{
			var descriptions = new List<MvxBindingDescription> ();
			foreach (var entry in Split (text, ';')) {
				var parts = Split (entry, ',');
				if (parts.Count == 0)
					continue;
				var head = parts [0].Trim ();
				var space = head.IndexOfAny (new [] { ' ', '\t' });
				var description = new MvxBindingDescription {
					TargetName = space < 0 ? head : head.Substring (0, space),
					SourcePath = space < 0 ? string.Empty : head.Substring (space + 1).Trim ()
				};
				foreach (var option in parts.Skip (1)) {
					var equals = option.IndexOf ('=');
					if (equals < 0)
						throw new MvxException ("Cannot read binding option '{0}' in '{1}'", option, text);
					var key = option.Substring (0, equals).Trim ();
					var value = Unquote (option.Substring (equals + 1).Trim ());
					switch (key) {
					case "Converter":
						description.Converter = Mvx.Resolve<IMvxValueConverterLookup> ().Find (value);
						break;
					case "ConverterParameter":
						description.ConverterParameter = value;
						break;
					case "FallbackValue":
						description.FallbackValue = value;
						break;
					case "Mode":
						description.Mode = (MvxBindingMode)Enum.Parse (typeof(MvxBindingMode), value);
						break;
					default:
						throw new MvxException ("Unknown binding option '{0}' in '{1}'", key, text);
					}
				}
				descriptions.Add (description);
			}
			return descriptions;
		}

		static List<string> Split (string text, char separator)
		{
			var parts = new List<string> ();
			var current = new StringBuilder ();
			char quote = '\0';
			foreach (var c in text) {
				if (quote != '\0') {
					if (c == quote)
						quote = '\0';
				} else if (c == '\'' || c == '"') {
					quote = c;
				} else if (c == separator) {
					parts.Add (current.ToString ());
					current.Clear ();
					continue;
				}
				current.Append (c);
			}
			parts.Add (current.ToString ());
			return parts.Where (p => p.Trim ().Length > 0).ToList ();
		}

		static string Unquote (string value)
		{
			if (value.Length >= 2 && (value [0] == '\'' || value [0] == '"') && value [value.Length - 1] == value [0])
				return value.Substring (1, value.Length - 2);
			return value;
		}
	}
}

namespace Cirrious.MvvmCross.Binding.Bindings
{
	using Cirrious.MvvmCross.Binding.Binders;

	public interface IMvxUpdateableBinding : IMvxBinding
	{
		object DataContext { get; set; }
	}

	/// <summary>Follows a dotted property path on the data context (listening to each step's PropertyChanged) and keeps the target up to date; two way bindings write target changes back to the last property.</summary>
	public class MvxFullBinding : MvxBaseBinding, IMvxUpdateableBinding
	{
		readonly MvxBindingDescription _description;
		readonly IMvxTargetBinding _target;
		readonly string[] _steps;
		readonly List<KeyValuePair<INotifyPropertyChanged, PropertyChangedEventHandler>> _listeners = new List<KeyValuePair<INotifyPropertyChanged, PropertyChangedEventHandler>> ();
		object _dataContext;
		bool _updatingTarget;
		bool _targetSetOnce;

		public MvxFullBinding (MvxBindingDescription description, IMvxTargetBinding target)
		{
			_description = description;
			_target = target;
			var path = description.SourcePath ?? string.Empty;
			_steps = path == "." || path.Length == 0 ? new string[0] : path.Split ('.');
			if (Mode == MvxBindingMode.TwoWay || Mode == MvxBindingMode.OneWayToSource) {
				_target.SubscribeToEvents ();
				_target.ValueChanged += OnTargetValueChanged;
			}
		}

		MvxBindingMode Mode {
			get { return _description.Mode != MvxBindingMode.Default ? _description.Mode : _target.DefaultMode; }
		}

		public object DataContext {
			get { return _dataContext; }
			set {
				_dataContext = value;
				Listen ();
				UpdateTarget ();
			}
		}

		void Listen ()
		{
			StopListening ();
			var current = _dataContext;
			for (var i = 0; i < _steps.Length && current != null; i++) {
				var notifying = current as INotifyPropertyChanged;
				var step = _steps [i];
				if (notifying != null) {
					PropertyChangedEventHandler handler = (sender, args) => {
						if (string.IsNullOrEmpty (args.PropertyName) || args.PropertyName == step) {
							Listen ();
							UpdateTarget ();
						}
					};
					notifying.PropertyChanged += handler;
					_listeners.Add (new KeyValuePair<INotifyPropertyChanged, PropertyChangedEventHandler> (notifying, handler));
				}
				if (i < _steps.Length - 1)
					current = ReadStep (current, step);
			}
		}

		void StopListening ()
		{
			foreach (var listener in _listeners)
				listener.Key.PropertyChanged -= listener.Value;
			_listeners.Clear ();
		}

		static object ReadStep (object source, string step)
		{
			var property = MvxPropertyLookup.Find (source.GetType (), step);
			if (property == null)
				throw new MvxException ("Binding source property {0} not found on {1}", step, source.GetType ().Name);
			return property.GetValue (source);
		}

		static bool TryReadPath (object source, IEnumerable<string> steps, out object value)
		{
			value = source;
			foreach (var step in steps) {
				if (value == null)
					return false;
				value = ReadStep (value, step);
			}
			return source != null;
		}

		void UpdateTarget ()
		{
			var mode = Mode;
			if (mode == MvxBindingMode.OneWayToSource || (mode == MvxBindingMode.OneTime && _targetSetOnce))
				return;
			object value;
			if (TryReadPath (_dataContext, _steps, out value)) {
				if (_description.Converter != null)
					value = _description.Converter.Convert (value, _target.TargetType, _description.ConverterParameter, CultureInfo.CurrentUICulture);
			} else {
				value = _description.FallbackValue;
			}
			_updatingTarget = true;
			try {
				_target.SetValue (MakeSafe (value, _target.TargetType));
				_targetSetOnce = true;
			} finally {
				_updatingTarget = false;
			}
		}

		void OnTargetValueChanged (object sender, MvxTargetChangedEventArgs args)
		{
			if (_updatingTarget || _dataContext == null || _steps.Length == 0)
				return;
			object owner;
			if (!TryReadPath (_dataContext, _steps.Take (_steps.Length - 1), out owner) || owner == null)
				return;
			var property = MvxPropertyLookup.Find (owner.GetType (), _steps [_steps.Length - 1]);
			if (property == null || !property.CanWrite)
				return;
			var value = args.Value;
			if (_description.Converter != null)
				value = _description.Converter.ConvertBack (value, property.PropertyType, _description.ConverterParameter, CultureInfo.CurrentUICulture);
			property.SetValue (owner, MakeSafe (value, property.PropertyType));
		}

		public static object MakeSafe (object value, Type type)
		{
			if (type == null || type == typeof(object))
				return value;
			if (value == null)
				return type.IsValueType ? Activator.CreateInstance (type) : null;
			if (type.IsInstanceOfType (value))
				return value;
			if (type == typeof(string))
				return Convert.ToString (value, CultureInfo.CurrentUICulture);
			var underlying = Nullable.GetUnderlyingType (type) ?? type;
			if (underlying.IsEnum)
				return value is string ? Enum.Parse (underlying, (string)value) : Enum.ToObject (underlying, value);
			// only simple values are converted; anything else reaches the target as it is
			if (!underlying.IsPrimitive && underlying != typeof(decimal))
				return value;
			return Convert.ChangeType (value, underlying, CultureInfo.InvariantCulture);
		}

		protected override void Dispose (bool isDisposing)
		{
			StopListening ();
			_target.ValueChanged -= OnTargetValueChanged;
			_target.Dispose ();
		}
	}
}
