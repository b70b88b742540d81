// Part of the plain stand-in for the Android host (Mono.Android): Android.Views.LayoutInflater building views from the app's Resources/layout*/<name>.xml, asking its factory first.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Util;

namespace Android.Views
{
	public class LayoutInflater : Java.Lang.Object
	{
		public interface IFactory
		{
			View OnCreateView(string name, Context context, IAttributeSet attrs);
		}

		public interface IFactory2 : IFactory
		{
			View OnCreateView(View parent, string name, Context context, IAttributeSet attrs);
		}

		static readonly string[] PlainPrefixes = { "Android.Widget.", "Android.Views.", "Android.Webkit." };
		static readonly Dictionary<string, Type> _typeCache = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase);

		readonly Context _context;

		protected internal LayoutInflater(Context context)
		{
			_context = context;
		}

		protected LayoutInflater(LayoutInflater original, Context newContext)
		{
			_context = newContext;
			Factory = original.Factory;
			Factory2 = original.Factory2;
		}

		public static LayoutInflater From(Context context)
		{
			var inflater = context.GetSystemService(Context.LayoutInflaterService) as LayoutInflater;
			if (inflater == null)
				throw new Java.Lang.RuntimeException("LayoutInflater not found.");
			return inflater;
		}

		public Context Context
		{
			get { return _context; }
		}

		public IFactory Factory { get; set; }

		public IFactory2 Factory2 { get; set; }

		/// <summary>
		/// Concrete here, building a plain inflater that shares both factories, while in Android
		/// this method is abstract and each subclass supplies its own copy.
		/// </summary>
		public virtual LayoutInflater CloneInContext(Context newContext)
		{
			return new LayoutInflater(this, newContext);
		}

		#region Inflate

		public View Inflate(int resource, ViewGroup root)
		{
			return Inflate(resource, root, root != null);
		}

		public View Inflate(int resource, ViewGroup root, bool attachToRoot)
		{
			var resources = _context.Resources;
			string name;
			if (!resources.Table.TryGetName(resource, "layout", out name))
				throw new Resources.NotFoundException("Resource ID #0x" + resource.ToString("x") + " is not a field of the app's Resource.Layout");
			var path = resources.Table.FindFile("layout", name, resources.Configuration, ".xml");
			if (path == null)
				throw new Resources.NotFoundException("No Resources/layout*/" + name + ".xml for Resource.Layout." + name);
			var doc = resources.Table.LoadXml(path);
			return InflateRoot(doc.Root, path, root, attachToRoot);
		}

		View InflateRoot(XElement element, string file, ViewGroup root, bool attachToRoot)
		{
			if (element.Name.LocalName == "merge") {
				if (root == null || !attachToRoot)
					throw new InflateException(file + ": <merge /> can be used only with a valid ViewGroup root and attachToRoot=true");
				InflateChildren(element, file, root, false);
				return root;
			}
			var attrs = new XmlAttributeSet(element, file);
			var view = CreateViewForElement(root, element, attrs);
			ViewGroup.LayoutParams lp = null;
			if (root != null) {
				lp = root.GenerateLayoutParams(attrs);
				if (!attachToRoot)
					view.LayoutParametersInner = lp;
			}
			InflateChildren(element, file, view, true);
			if (root != null && attachToRoot) {
				root.AddView(view, lp);
				return root;
			}
			return view;
		}

		void InflateChildren(XElement element, string file, View parentView, bool finishInflate)
		{
			foreach (var child in element.Elements()) {
				var parent = parentView as ViewGroup;
				if (parent == null)
					throw new InflateException(new XmlAttributeSet(child, file).PositionDescription + ": <" + child.Name.LocalName + "> inside " + parentView.GetType().Name + ", which is not a ViewGroup");
				switch (child.Name.LocalName) {
				// Both tags are skipped here; Android's inflater gives the parent focus for
				// requestFocus and sets a tag on the parent for tag.
				case "requestFocus":
				case "tag":
					continue;
				case "include":
					InflateInclude(child, file, parent);
					continue;
				case "merge":
					throw new InflateException(new XmlAttributeSet(child, file).PositionDescription + ": <merge /> must be the root element");
				case "fragment":
					throw new InflateException(new XmlAttributeSet(child, file).PositionDescription + ": <fragment> in layouts is not supported by this stand-in; add fragments with a FragmentTransaction");
				}
				var attrs = new XmlAttributeSet(child, file);
				var view = CreateViewForElement(parent, child, attrs);
				var lp = parent.GenerateLayoutParams(attrs);
				InflateChildren(child, file, view, true);
				parent.AddView(view, lp);
			}
			if (finishInflate)
				parentView.PerformFinishInflate();
		}

		void InflateInclude(XElement include, string file, ViewGroup parent)
		{
			var includeAttrs = new XmlAttributeSet(include, file);
			var layout = (string)include.Attribute("layout");
			if (layout == null)
				throw new InflateException(includeAttrs.PositionDescription + ": <include> needs a layout=\"@layout/...\"");
			var resources = _context.Resources;
			int id;
			try {
				id = resources.ResolveResourceId(layout);
			} catch (Resources.NotFoundException ex) {
				throw new InflateException(includeAttrs.PositionDescription + ": " + ex.Message);
			}
			string name;
			resources.Table.TryGetName(id, "layout", out name);
			var path = resources.Table.FindFile("layout", name, resources.Configuration, ".xml");
			if (path == null)
				throw new InflateException(includeAttrs.PositionDescription + ": no Resources/layout*/" + name + ".xml");
			var root = resources.Table.LoadXml(path).Root;
			if (root.Name.LocalName == "merge") {
				InflateChildren(root, path, parent, false);
				return;
			}
			var attrs = new XmlAttributeSet(root, path);
			var view = CreateViewForElement(parent, root, attrs);
			var hasSize = View.AndroidAttr(includeAttrs, "layout_width") != null && View.AndroidAttr(includeAttrs, "layout_height") != null;
			var lp = parent.GenerateLayoutParams(hasSize ? includeAttrs : attrs);
			InflateChildren(root, path, view, true);
			var includeId = View.AndroidAttr(includeAttrs, "id");
			if (includeId != null)
				view.Id = resources.ResolveResourceId(includeId);
			var visibility = View.AndroidAttr(includeAttrs, "visibility");
			if (visibility != null)
				view.Visibility = visibility == "gone" ? ViewStates.Gone : visibility == "invisible" ? ViewStates.Invisible : ViewStates.Visible;
			parent.AddView(view, lp);
		}

		View CreateViewForElement(View parent, XElement element, XmlAttributeSet attrs)
		{
			var name = element.Name.LocalName;
			if (name == "view")
				name = attrs.ClassAttribute;
			try {
				View view = null;
				if (Factory2 != null)
					view = Factory2.OnCreateView(parent, name, _context, attrs);
				if (view == null && Factory != null)
					view = Factory.OnCreateView(name, _context, attrs);
				if (view == null)
					view = name.IndexOf('.') >= 0 ? CreateView(name, null, attrs) : OnCreateView(name, attrs);
				return view;
			} catch (InflateException) {
				throw;
			} catch (Exception ex) {
				var inner = ex is TargetInvocationException && ex.InnerException != null ? ex.InnerException : ex;
				if (inner is InflateException)
					throw inner;
				throw new InflateException(attrs.PositionDescription + ": Error inflating class " + name + ": " + inner.Message, inner);
			}
		}

		#endregion

		#region Creating a view by its tag name

		// A plain tag name: Android.Widget.X, Android.Views.X or Android.Webkit.X.
		protected virtual View OnCreateView(string name, IAttributeSet attrs)
		{
			return CreateView(name, null, attrs);
		}

		// Creates (prefix + name) with its (Context, IAttributeSet) constructor. Dotted names match a loaded type's
		// full name or its [Register] name, case-insensitively; plain names are looked up in the Android namespaces.
		public View CreateView(string name, string prefix, IAttributeSet attrs)
		{
			return Create((prefix ?? "") + name, _context, attrs);
		}

		// Creates the view for a layout tag name (plain or dotted, as above) with the given context, without asking
		// the factories: for a factory that wants the default view and then does more (e.g. reads MvxBind).
		public View CreateViewFromTag(string name, Context context, IAttributeSet attrs)
		{
			return Create(name, context ?? _context, attrs);
		}

		static View Create(string name, Context context, IAttributeSet attrs)
		{
			var type = ResolveViewType(name);
			if (type == null)
				throw new InflateException((attrs == null ? "" : attrs.PositionDescription + ": ") + "Error inflating class " + name + ": no such view type");
			var ctor = type.GetConstructor(new[] { typeof(Context), typeof(IAttributeSet) });
			if (ctor == null)
				throw new InflateException((attrs == null ? "" : attrs.PositionDescription + ": ") + "Error inflating class " + name + ": " + type.FullName + " has no (Context, IAttributeSet) constructor");
			try {
				return (View)ctor.Invoke(new object[] { context, attrs });
			} catch (TargetInvocationException ex) {
				System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
				throw;
			}
		}

		internal static Type ResolveViewType(string name)
		{
			lock (_typeCache) {
				Type type;
				if (_typeCache.TryGetValue(name, out type))
					return type;
				type = FindType(name);
				if (type != null)
					_typeCache[name] = type;
				return type;
			}
		}

		static Type FindType(string name)
		{
			if (name.IndexOf('.') < 0) {
				foreach (var prefix in PlainPrefixes) {
					var type = typeof(View).Assembly.GetType(prefix + name, false, true);
					if (type != null && typeof(View).IsAssignableFrom(type))
						return type;
				}
				return null;
			}
			foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies()) {
				if (assembly.IsDynamic)
					continue;
				Type[] types;
				try {
					types = assembly.GetTypes();
				} catch (ReflectionTypeLoadException ex) {
					types = ex.Types.Where(t => t != null).ToArray();
				}
				foreach (var type in types) {
					if (!typeof(Java.Lang.Object).IsAssignableFrom(type))
						continue;
					if (string.Equals(type.FullName, name, StringComparison.OrdinalIgnoreCase))
						return type;
					var register = type.GetCustomAttribute<Android.Runtime.RegisterAttribute>(false);
					if (register != null && string.Equals(register.Name.Replace('/', '.'), name, StringComparison.OrdinalIgnoreCase))
						return type;
				}
			}
			return null;
		}

		#endregion
	}
}
