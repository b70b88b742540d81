// Part of the plain stand-in for the Android host (Mono.Android): Android.Views IMenu/IMenuItem and MenuInflater reading the app's Resources/menu*/<name>.xml.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.Util;

namespace Android.Views
{
	[Flags]
	public enum ShowAsAction
	{
		Never = 0,
		IfRoom = 1,
		Always = 2,
		WithText = 4,
		CollapseActionView = 8
	}

	public interface IMenu
	{
		IMenuItem Add(string title);
		IMenuItem Add(int groupId, int itemId, int order, string title);
		void Clear();
		IMenuItem FindItem(int id);
		IMenuItem GetItem(int index);
		bool HasVisibleItems();
		void RemoveItem(int id);
		int Size();
	}

	public interface IMenuItem
	{
		int ItemId { get; }
		int GroupId { get; }
		int Order { get; }
		string Title { get; }
		bool IsVisible { get; }
		bool IsEnabled { get; }
		bool IsCheckable { get; }
		bool IsChecked { get; }
		Drawable Icon { get; }
		View ActionView { get; }
		ShowAsAction ShowAsAction { get; }
		IMenuItem SetTitle(string title);
		IMenuItem SetTitle(int title);
		IMenuItem SetVisible(bool visible);
		IMenuItem SetEnabled(bool enabled);
		IMenuItem SetCheckable(bool checkable);
		IMenuItem SetChecked(bool @checked);
		IMenuItem SetIcon(int iconRes);
		IMenuItem SetIcon(Drawable icon);
		IMenuItem SetActionView(View view);
		IMenuItem SetActionView(int resId);
		void SetShowAsAction(ShowAsAction actionEnum);
	}

	sealed class MenuImpl : Java.Lang.Object, IMenu
	{
		readonly Context _context;
		readonly List<MenuItemImpl> _items = new List<MenuItemImpl>();

		internal MenuImpl(Context context)
		{
			_context = context;
		}

		public IMenuItem Add(string title)
		{
			return Add(0, 0, 0, title);
		}

		public IMenuItem Add(int groupId, int itemId, int order, string title)
		{
			var item = new MenuItemImpl(_context, groupId, itemId, order, title);
			var index = _items.Count;
			while (index > 0 && _items[index - 1].Order > order)
				index--;
			_items.Insert(index, item);
			return item;
		}

		public void Clear()
		{
			_items.Clear();
		}

		public IMenuItem FindItem(int id)
		{
			return _items.FirstOrDefault(i => i.ItemId == id);
		}

		public IMenuItem GetItem(int index)
		{
			return _items[index];
		}

		public bool HasVisibleItems()
		{
			return _items.Any(i => i.IsVisible);
		}

		public void RemoveItem(int id)
		{
			// Removes every item with this id, whereas Android's menu removes only the first item
			// that has it.
			_items.RemoveAll(i => i.ItemId == id);
		}

		public int Size()
		{
			return _items.Count;
		}
	}

	sealed class MenuItemImpl : Java.Lang.Object, IMenuItem
	{
		readonly Context _context;

		internal MenuItemImpl(Context context, int groupId, int itemId, int order, string title)
		{
			_context = context;
			GroupId = groupId;
			ItemId = itemId;
			Order = order;
			Title = title;
			IsVisible = true;
			IsEnabled = true;
		}

		public int ItemId { get; private set; }
		public int GroupId { get; private set; }
		public int Order { get; private set; }
		public string Title { get; private set; }
		public bool IsVisible { get; private set; }
		public bool IsEnabled { get; private set; }
		public bool IsCheckable { get; private set; }
		public bool IsChecked { get; private set; }
		public Drawable Icon { get; private set; }
		public View ActionView { get; private set; }
		public ShowAsAction ShowAsAction { get; private set; }

		public IMenuItem SetTitle(string title) { Title = title; return this; }
		public IMenuItem SetTitle(int title) { Title = _context.Resources.GetString(title); return this; }
		public IMenuItem SetVisible(bool visible) { IsVisible = visible; return this; }
		public IMenuItem SetEnabled(bool enabled) { IsEnabled = enabled; return this; }
		public IMenuItem SetCheckable(bool checkable) { IsCheckable = checkable; return this; }
		public IMenuItem SetChecked(bool @checked) { IsChecked = @checked; return this; }
		public IMenuItem SetIcon(int iconRes) { Icon = iconRes == 0 ? null : new Drawable { ResourceId = iconRes }; return this; }
		public IMenuItem SetIcon(Drawable icon) { Icon = icon; return this; }
		public IMenuItem SetActionView(View view) { ActionView = view; return this; }
		public IMenuItem SetActionView(int resId) { ActionView = LayoutInflater.From(_context).Inflate(resId, null); return this; }
		public void SetShowAsAction(ShowAsAction actionEnum) { ShowAsAction = actionEnum; }

		public override string ToString()
		{
			return Title;
		}
	}

	public class MenuInflater : Java.Lang.Object
	{
		readonly Context _context;

		public MenuInflater(Context context)
		{
			_context = context;
		}

		public virtual void Inflate(int menuRes, IMenu menu)
		{
			var resources = _context.Resources;
			string name;
			if (!resources.Table.TryGetName(menuRes, "menu", out name))
				throw new Resources.NotFoundException("Resource ID #0x" + menuRes.ToString("x") + " is not a field of the app's Resource.Menu");
			var path = resources.Table.FindFile("menu", name, resources.Configuration, ".xml");
			if (path == null)
				throw new Resources.NotFoundException("No Resources/menu*/" + name + ".xml for Resource.Menu." + name);
			var root = resources.Table.LoadXml(path).Root;
			foreach (var element in root.Elements()) {
				if (element.Name.LocalName == "group") {
					// Only the group's id is read. Android's MenuInflater also applies a group's
					// checkableBehavior, visible, enabled and orderInCategory to its items; this
					// stub ignores them.
					var groupId = resources.ResolveResourceId(View.AndroidAttr(new XmlAttributeSet(element, path), "id") ?? "");
					foreach (var item in element.Elements().Where(e => e.Name.LocalName == "item"))
						AddItem(menu, item, path, groupId);
				} else if (element.Name.LocalName == "item") {
					AddItem(menu, element, path, 0);
				}
			}
		}

		void AddItem(IMenu menu, XElement element, string file, int groupId)
		{
			var resources = _context.Resources;
			var attrs = new XmlAttributeSet(element, file);
			try {
				var idValue = View.AndroidAttr(attrs, "id");
				var id = idValue == null ? 0 : resources.ResolveResourceId(idValue);
				var order = View.AndroidAttr(attrs, "orderInCategory");
				// The order here is orderInCategory alone, without the menuCategory bits Android
				// adds. Attributes such as checked, titleCondensed and the shortcuts are not read,
				// and a nested menu element is skipped rather than inflated as a submenu as
				// Android does.
				var item = menu.Add(groupId, id, order == null ? 0 : resources.ResolveInt(order, null), resources.ResolveString(View.AndroidAttr(attrs, "title")));
				var visible = View.AndroidAttr(attrs, "visible");
				if (visible != null)
					item.SetVisible(resources.ResolveBoolean(visible));
				var enabled = View.AndroidAttr(attrs, "enabled");
				if (enabled != null)
					item.SetEnabled(resources.ResolveBoolean(enabled));
				var checkable = View.AndroidAttr(attrs, "checkable");
				if (checkable != null)
					item.SetCheckable(resources.ResolveBoolean(checkable));
				var icon = View.AndroidAttr(attrs, "icon");
				if (icon != null)
					item.SetIcon(resources.ResolveResourceId(icon));
				var showAsAction = AnyNamespace(attrs, "showAsAction");
				if (showAsAction != null) {
					var flags = ShowAsAction.Never;
					foreach (var part in showAsAction.Split('|')) {
						switch (part.Trim()) {
						case "ifRoom": flags |= ShowAsAction.IfRoom; break;
						case "always": flags |= ShowAsAction.Always; break;
						case "withText": flags |= ShowAsAction.WithText; break;
						case "collapseActionView": flags |= ShowAsAction.CollapseActionView; break;
						}
					}
					item.SetShowAsAction(flags);
				}
				var actionViewClass = AnyNamespace(attrs, "actionViewClass");
				if (actionViewClass != null)
					item.SetActionView(CreateActionView(actionViewClass, attrs));
				var actionLayout = AnyNamespace(attrs, "actionLayout");
				if (actionLayout != null)
					item.SetActionView(resources.ResolveResourceId(actionLayout));
			} catch (Resources.NotFoundException ex) {
				throw new InflateException(attrs.PositionDescription + ": " + ex.Message);
			}
		}

		static string AnyNamespace(XmlAttributeSet attrs, string name)
		{
			return View.AndroidAttr(attrs, name) ?? XmlAttributeSet.FindNonAndroid(attrs, name);
		}

		View CreateActionView(string className, XmlAttributeSet attrs)
		{
			var type = LayoutInflater.ResolveViewType(className);
			if (type == null)
				throw new InflateException(attrs.PositionDescription + ": actionViewClass " + className + " not found");
			// Android's MenuInflater tries only the (Context) constructor, and when the class is
			// missing or cannot be built it logs a warning and sets no action view. This stub
			// throws InflateException instead, and falls back to a (Context, IAttributeSet)
			// constructor given an empty attribute set.
			var ctor = type.GetConstructor(new[] { typeof(Context) });
			if (ctor != null)
				return (View)ctor.Invoke(new object[] { _context });
			ctor = type.GetConstructor(new[] { typeof(Context), typeof(IAttributeSet) });
			if (ctor == null)
				throw new InflateException(attrs.PositionDescription + ": actionViewClass " + className + " has no (Context) constructor");
			return (View)ctor.Invoke(new object[] { _context, XmlAttributeSet.Empty });
		}
	}
}
