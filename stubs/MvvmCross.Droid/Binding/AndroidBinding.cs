// Stand-in for MvvmCross 3's Android bindings (Cirrious.MvvmCross.Binding.Droid): binding inflation of MvxBind attributes, Android target bindings, binding resources.
using System;
using System.Linq;
using System.Reflection;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using Cirrious.CrossCore;
using Cirrious.CrossCore.Core;
using Cirrious.MvvmCross.Binding.Binders;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Bindings.Target;
using Cirrious.MvvmCross.Binding.Bindings.Target.Construction;
using Cirrious.MvvmCross.Binding.Droid.ResourceHelpers;
using Cirrious.MvvmCross.Binding.Droid.Views;

namespace Cirrious.MvvmCross.Binding.Droid.BindingContext
{
	public interface IMvxAndroidBindingContext : IMvxBindingContext
	{
		LayoutInflater LayoutInflater { get; }

		View BindingInflate (int resourceId, ViewGroup viewGroup, bool attachToRoot);
	}

	/// <summary>A binding context that inflates layouts and binds each view's MvxBind attribute to its data context.</summary>
	public class MvxAndroidBindingContext : MvxBindingContext, IMvxAndroidBindingContext
	{
		readonly Context _context;

		public MvxAndroidBindingContext (Context context, object dataContext = null) : base (dataContext)
		{
			_context = context;
		}

		public LayoutInflater LayoutInflater {
			get { return LayoutInflater.From (_context); }
		}

		public View BindingInflate (int resourceId, ViewGroup viewGroup, bool attachToRoot)
		{
			var inflater = LayoutInflater.CloneInContext (_context);
			inflater.Factory = new MvxBindingLayoutInflaterFactory (this, inflater);
			return inflater.Inflate (resourceId, viewGroup, attachToRoot);
		}
	}

	/// <summary>Creates the Mvx.* views and binds every created view that carries an MvxBind attribute.</summary>
	class MvxBindingLayoutInflaterFactory : Java.Lang.Object, LayoutInflater.IFactory
	{
		const string MvxPrefix = "Mvx.";

		readonly MvxAndroidBindingContext _bindingContext;
		readonly LayoutInflater _inflater;

		public MvxBindingLayoutInflaterFactory (MvxAndroidBindingContext bindingContext, LayoutInflater inflater)
		{
			_bindingContext = bindingContext;
			_inflater = inflater;
		}

		public View OnCreateView (string name, Context context, IAttributeSet attrs)
		{
			View view;
			if (name.StartsWith (MvxPrefix, StringComparison.Ordinal)) {
				var type = typeof(MvxListView).Assembly.GetType (typeof(MvxListView).Namespace + "." + name.Substring (MvxPrefix.Length), true);
				view = (View)Activator.CreateInstance (type, context, attrs);
			} else {
				view = _inflater.CreateViewFromTag (name, context, attrs);
			}
			var bindingText = ReadBindingText (attrs);
			if (!string.IsNullOrEmpty (bindingText)) {
				using (new MvxBindingContextStackRegistration<IMvxAndroidBindingContext> (_bindingContext))
					_bindingContext.Bind (view, MvxBindingDescriptionParser.Parse (bindingText));
			}
			return view;
		}

		static string ReadBindingText (IAttributeSet attrs)
		{
			for (var i = 0; i < attrs.AttributeCount; i++) {
				var attributeName = attrs.GetAttributeName (i);
				if (attributeName == "MvxBind" || attributeName.EndsWith (":MvxBind", StringComparison.Ordinal))
					return attrs.GetAttributeValue (i);
			}
			return null;
		}
	}
}

namespace Cirrious.MvvmCross.Binding.Droid
{
	/// <summary>The Android bindings MvvmCross adds beside the plain properties: Click, Visible, Hidden, two-way Text and Checked.</summary>
	public static class MvxAndroidTargetBindings
	{
		public static void Fill (IMvxTargetBindingFactoryRegistry registry)
		{
			registry.RegisterCustomBindingFactory<View> ("Click", view => new MvxViewClickBinding (view));
			registry.RegisterCustomBindingFactory<View> ("Visible", view => new MvxViewVisibleBinding (view, false));
			registry.RegisterCustomBindingFactory<View> ("Hidden", view => new MvxViewVisibleBinding (view, true));
			registry.RegisterCustomBindingFactory<EditText> ("Text", view => new MvxEditTextBinding (view));
			registry.RegisterCustomBindingFactory<CompoundButton> ("Checked", view => new MvxCompoundButtonCheckedBinding (view));
		}

		class MvxViewClickBinding : MvxTargetBinding
		{
			System.Windows.Input.ICommand _command;

			public MvxViewClickBinding (View view) : base (view)
			{
				view.Click += OnClick;
			}

			public override Type TargetType {
				get { return typeof(System.Windows.Input.ICommand); }
			}

			/// <summary>
			/// Only stores the command, so the view's Enabled state never follows CanExecute.
			/// MvvmCross's own click binding differs: it also listens to CanExecuteChanged and sets
			/// View.Enabled from CanExecute(null).
			/// </summary>
			public override void SetValue (object value)
			{
				_command = (System.Windows.Input.ICommand)value;
			}

			void OnClick (object sender, EventArgs args)
			{
				if (_command != null && _command.CanExecute (null))
					_command.Execute (null);
			}

			protected override void Dispose (bool isDisposing)
			{
				((View)Target).Click -= OnClick;
			}
		}

		class MvxViewVisibleBinding : MvxTargetBinding
		{
			readonly bool _inverted;

			public MvxViewVisibleBinding (View view, bool inverted) : base (view)
			{
				_inverted = inverted;
			}

			public override Type TargetType {
				get { return typeof(bool); }
			}

			public override void SetValue (object value)
			{
				((View)Target).Visibility = ((bool)value) != _inverted ? ViewStates.Visible : ViewStates.Gone;
			}
		}

		class MvxEditTextBinding : MvxTargetBinding
		{
			public MvxEditTextBinding (EditText view) : base (view)
			{
			}

			public override Type TargetType {
				get { return typeof(string); }
			}

			public override MvxBindingMode DefaultMode {
				get { return MvxBindingMode.TwoWay; }
			}

			public override void SetValue (object value)
			{
				var text = (string)value ?? string.Empty;
				if (((EditText)Target).Text != text)
					((EditText)Target).Text = text;
			}

			public override void SubscribeToEvents ()
			{
				((EditText)Target).AfterTextChanged += OnTextChanged;
			}

			void OnTextChanged (object sender, EventArgs args)
			{
				FireValueChanged (((EditText)Target).Text);
			}

			protected override void Dispose (bool isDisposing)
			{
				((EditText)Target).AfterTextChanged -= OnTextChanged;
			}
		}

		class MvxCompoundButtonCheckedBinding : MvxTargetBinding
		{
			public MvxCompoundButtonCheckedBinding (CompoundButton view) : base (view)
			{
			}

			public override Type TargetType {
				get { return typeof(bool); }
			}

			public override MvxBindingMode DefaultMode {
				get { return MvxBindingMode.TwoWay; }
			}

			public override void SetValue (object value)
			{
				((CompoundButton)Target).Checked = (bool)value;
			}

			public override void SubscribeToEvents ()
			{
				((CompoundButton)Target).CheckedChange += OnCheckedChange;
			}

			void OnCheckedChange (object sender, CompoundButton.CheckedChangeEventArgs args)
			{
				FireValueChanged (args.IsChecked);
			}

			protected override void Dispose (bool isDisposing)
			{
				((CompoundButton)Target).CheckedChange -= OnCheckedChange;
			}
		}
	}
}

namespace Cirrious.MvvmCross.Binding.Droid.ResourceHelpers
{
	public interface IMvxAndroidBindingResource
	{
		int[] ListViewStylableGroupId { get; }

		int ListItemTemplateId { get; }
	}

	/// <summary>MvvmCross's own attribute ids, read from the app's generated Resource class.</summary>
	public class MvxAndroidBindingResource : MvxSingleton<IMvxAndroidBindingResource>, IMvxAndroidBindingResource
	{
		public MvxAndroidBindingResource (Assembly appAssembly)
		{
			var resource = appAssembly.GetTypes ().First (t => t.Name == "Resource" && t.GetNestedType ("Styleable") != null && t.GetNestedType ("Styleable").GetField ("MvxListView") != null);
			var styleable = resource.GetNestedType ("Styleable");
			ListViewStylableGroupId = (int[])styleable.GetField ("MvxListView").GetValue (null);
			ListItemTemplateId = (int)styleable.GetField ("MvxListView_MvxItemTemplate").GetValue (null);
		}

		public int[] ListViewStylableGroupId { get; private set; }

		public int ListItemTemplateId { get; private set; }
	}

	public static class MvxAttributeHelpers
	{
		/// <summary>The resource id given to one attribute of a styleable group in a layout element, 0 if absent.</summary>
		public static int ReadAttributeValue (Context context, IAttributeSet attrs, int[] groupId, int requiredAttributeId)
		{
			var typedArray = context.ObtainStyledAttributes (attrs, groupId);
			try {
				for (var i = 0; i < typedArray.IndexCount; i++) {
					var attributeId = typedArray.GetIndex (i);
					if (attributeId == requiredAttributeId)
						return typedArray.GetResourceId (attributeId, 0);
				}
				return 0;
			} finally {
				typedArray.Recycle ();
			}
		}

		public static int ReadListItemTemplateId (Context context, IAttributeSet attrs)
		{
			var resource = MvxSingleton<IMvxAndroidBindingResource>.Instance;
			return ReadAttributeValue (context, attrs, resource.ListViewStylableGroupId, resource.ListItemTemplateId);
		}
	}
}
