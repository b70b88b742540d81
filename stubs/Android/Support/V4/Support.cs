// Part of the plain stand-in for the Android support library v4: ActionBarDrawerToggle, NotificationCompat, DrawerLayout, ViewPager/PagerAdapter, MenuItemCompat and GravityCompat.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Database;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Support.V4.App
{
	using View = Android.Views.View;
	using DrawerLayout = Android.Support.V4.Widget.DrawerLayout;
	using GravityCompat = Android.Support.V4.View.GravityCompat;

	public class ActionBarDrawerToggle : Java.Lang.Object, DrawerLayout.IDrawerListener
	{
		readonly Android.App.Activity _activity;
		readonly DrawerLayout _drawerLayout;

		public ActionBarDrawerToggle(Android.App.Activity activity, DrawerLayout drawerLayout, int drawerImageRes, int openDrawerContentDescRes, int closeDrawerContentDescRes)
		{
			_activity = activity;
			_drawerLayout = drawerLayout;
			DrawerImageResource = drawerImageRes;
			DrawerIndicatorEnabled = true;
		}

		public bool DrawerIndicatorEnabled { get; set; }

		public int DrawerImageResource { get; private set; }

		/// <summary>
		/// Empty here, while the support library's SyncState sets the drawer indicator to match
		/// whether the drawer is open.
		/// </summary>
		public virtual void SyncState()
		{
		}

		public virtual void OnConfigurationChanged(Configuration newConfig)
		{
			SyncState();
		}

		public virtual bool OnOptionsItemSelected(IMenuItem item)
		{
			if (item != null && item.ItemId == global::Android.Resource.Id.Home && DrawerIndicatorEnabled) {
				if (_drawerLayout.IsDrawerVisible(GravityCompat.Start))
					_drawerLayout.CloseDrawer(GravityCompat.Start);
				else
					_drawerLayout.OpenDrawer(GravityCompat.Start);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Empty here, whereas the support library's toggle moves its indicator and updates the
		/// home button description in these callbacks.
		/// </summary>
		public virtual void OnDrawerOpened(View drawerView)
		{
		}

		public virtual void OnDrawerClosed(View drawerView)
		{
		}

		public virtual void OnDrawerSlide(View drawerView, float slideOffset)
		{
		}

		public virtual void OnDrawerStateChanged(int newState)
		{
		}
	}

	public class NotificationCompat : Java.Lang.Object
	{
		public class Builder : Java.Lang.Object
		{
			readonly Context _context;
			readonly Notification _notification = new Notification();

			public Builder(Context context)
			{
				_context = context;
				_notification.When = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
			}

			public Builder SetContentTitle(string title) { _notification.ContentTitle = title; return this; }
			public Builder SetContentText(string text) { _notification.ContentText = text; return this; }
			public Builder SetSmallIcon(int icon) { _notification.Icon = icon; return this; }
			public Builder SetContentIntent(PendingIntent intent) { _notification.ContentIntent = intent; return this; }

			public Builder SetAutoCancel(bool autoCancel)
			{
				if (autoCancel)
					_notification.Flags |= NotificationFlags.AutoCancel;
				else
					_notification.Flags &= ~NotificationFlags.AutoCancel;
				return this;
			}

			public Notification Build()
			{
				return _notification;
			}
		}
	}
}

namespace Android.Support.V4.View
{
	using View = Android.Views.View;

	public static class GravityCompat
	{
		public const int RelativeLayoutDirection = 8388608;
		public const int Start = 8388611;
		public const int End = 8388613;

		/// <summary>
		/// layoutDirection is ignored, so Start always resolves to left (3) and End to right (5),
		/// as in a left-to-right layout; the support library swaps them for right-to-left layouts.
		/// </summary>
		public static int GetAbsoluteGravity(int gravity, int layoutDirection)
		{
			if ((gravity & RelativeLayoutDirection) == 0)
				return gravity;
			var result = gravity & ~RelativeLayoutDirection;
			if ((result & 7) == 3)
				return (result & ~7) | 3;
			if ((result & 7) == 5)
				return (result & ~7) | 5;
			return result;
		}
	}

	public static class MenuItemCompat
	{
		public static View GetActionView(IMenuItem item)
		{
			return item.ActionView;
		}

		public static IMenuItem SetActionView(IMenuItem item, View view)
		{
			return item.SetActionView(view);
		}

		public static void SetShowAsAction(IMenuItem item, int actionEnum)
		{
			item.SetShowAsAction((ShowAsAction)actionEnum);
		}
	}

	public abstract class PagerAdapter : Java.Lang.Object
	{
		public const int PositionUnchanged = -1;
		public const int PositionNone = -2;

		readonly List<DataSetObserver> _observers = new List<DataSetObserver>();

		protected PagerAdapter()
		{
		}

		public abstract int Count { get; }

		public abstract bool IsViewFromObject(View view, Java.Lang.Object @object);

		public virtual Java.Lang.Object InstantiateItem(ViewGroup container, int position)
		{
			return InstantiateItem((View)container, position);
		}

		public virtual Java.Lang.Object InstantiateItem(View container, int position)
		{
			throw new Java.Lang.RuntimeException("Required method InstantiateItem was not overridden");
		}

		public virtual void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object)
		{
			DestroyItem((View)container, position, @object);
		}

		public virtual void DestroyItem(View container, int position, Java.Lang.Object @object)
		{
			throw new Java.Lang.RuntimeException("Required method DestroyItem was not overridden");
		}

		public virtual void StartUpdate(ViewGroup container)
		{
		}

		public virtual void FinishUpdate(ViewGroup container)
		{
		}

		public virtual void SetPrimaryItem(ViewGroup container, int position, Java.Lang.Object @object)
		{
		}

		public virtual int GetItemPosition(Java.Lang.Object @object)
		{
			return PositionUnchanged;
		}

		public virtual void NotifyDataSetChanged()
		{
			foreach (var observer in _observers.ToArray())
				observer.OnChanged();
		}

		public virtual void RegisterDataSetObserver(DataSetObserver observer)
		{
			if (!_observers.Contains(observer))
				_observers.Add(observer);
		}

		public virtual void UnregisterDataSetObserver(DataSetObserver observer)
		{
			_observers.Remove(observer);
		}
	}

	[Register("android/support/v4/view/ViewPager")]
	public class ViewPager : ViewGroup
	{
		sealed class ItemInfo
		{
			public int Position;
			public Java.Lang.Object Object;
		}

		readonly List<ItemInfo> _items = new List<ItemInfo>();
		readonly Observer _observer;
		PagerAdapter _adapter;
		int _current;
		int _offscreenPageLimit = 1;

		public ViewPager(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			_observer = new Observer(this);
		}

		sealed class Observer : DataSetObserver
		{
			readonly ViewPager _pager;

			public Observer(ViewPager pager)
			{
				_pager = pager;
			}

			public override void OnChanged()
			{
				_pager.DataSetChanged();
			}
		}

		public class PageSelectedEventArgs : EventArgs
		{
			public PageSelectedEventArgs(int position)
			{
				Position = position;
			}

			public int Position { get; private set; }
		}

		public event EventHandler<PageSelectedEventArgs> PageSelected;

		public PagerAdapter Adapter
		{
			get { return _adapter; }
			set
			{
				if (_adapter != null) {
					_adapter.UnregisterDataSetObserver(_observer);
					_adapter.StartUpdate(this);
					foreach (var item in _items.ToList())
						_adapter.DestroyItem(this, item.Position, item.Object);
					_adapter.FinishUpdate(this);
					_items.Clear();
					RemoveAllViews();
				}
				_adapter = value;
				_current = 0;
				if (_adapter != null) {
					_adapter.RegisterDataSetObserver(_observer);
					Populate();
				}
			}
		}

		public int CurrentItem
		{
			get { return _current; }
			set { SetCurrentItem(value, true); }
		}

		/// <summary>
		/// smoothScroll is ignored here and the page changes at once, whereas the support library's
		/// ViewPager animates the scroll when it is true.
		/// </summary>
		public void SetCurrentItem(int item, bool smoothScroll)
		{
			if (_adapter == null || _adapter.Count <= 0)
				return;
			item = Math.Max(0, Math.Min(item, _adapter.Count - 1));
			if (item == _current && _items.Count > 0)
				return;
			var changed = item != _current;
			_current = item;
			Populate();
			if (changed)
				RaisePageSelected(item);
		}

		public int OffscreenPageLimit
		{
			get { return _offscreenPageLimit; }
			set
			{
				_offscreenPageLimit = Math.Max(1, value);
				Populate();
			}
		}

		// Host: the page view shown now (null when there is none).
		public View CurrentPageView
		{
			get
			{
				var info = _items.FirstOrDefault(i => i.Position == _current);
				if (info == null)
					return null;
				for (var i = 0; i < ChildCount; i++)
					if (_adapter.IsViewFromObject(GetChildAt(i), info.Object))
						return GetChildAt(i);
				return null;
			}
		}

		void RaisePageSelected(int position)
		{
			var handler = PageSelected;
			if (handler != null)
				handler(this, new PageSelectedEventArgs(position));
		}

		void DataSetChanged()
		{
			if (_adapter == null)
				return;
			var count = _adapter.Count;
			_adapter.StartUpdate(this);
			foreach (var item in _items.ToList()) {
				var position = _adapter.GetItemPosition(item.Object);
				if (position == PagerAdapter.PositionNone) {
					_items.Remove(item);
					_adapter.DestroyItem(this, item.Position, item.Object);
				} else if (position >= 0) {
					item.Position = position;
				}
			}
			_adapter.FinishUpdate(this);
			var old = _current;
			_current = count == 0 ? 0 : Math.Max(0, Math.Min(_current, count - 1));
			Populate();
			if (old != _current)
				RaisePageSelected(_current);
		}

		void Populate()
		{
			if (_adapter == null)
				return;
			var count = _adapter.Count;
			_adapter.StartUpdate(this);
			var start = Math.Max(0, _current - _offscreenPageLimit);
			var end = Math.Min(count - 1, _current + _offscreenPageLimit);
			foreach (var item in _items.Where(i => i.Position < start || i.Position > end).ToList()) {
				_items.Remove(item);
				_adapter.DestroyItem(this, item.Position, item.Object);
			}
			for (var position = start; position <= end; position++) {
				if (_items.Any(i => i.Position == position))
					continue;
				_items.Add(new ItemInfo { Position = position, Object = _adapter.InstantiateItem(this, position) });
			}
			_items.Sort((a, b) => a.Position.CompareTo(b.Position));
			var current = _items.FirstOrDefault(i => i.Position == _current);
			if (current != null)
				_adapter.SetPrimaryItem(this, _current, current.Object);
			_adapter.FinishUpdate(this);
		}

		protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams()
		{
			return new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
		}
	}
}

namespace Android.Support.V4.Widget
{
	using View = Android.Views.View;

	[Register("android/support/v4/widget/DrawerLayout")]
	public class DrawerLayout : ViewGroup
	{
		public const int StateIdle = 0;
		public const int StateSettling = 2;

		public interface IDrawerListener
		{
			void OnDrawerClosed(View drawerView);
			void OnDrawerOpened(View drawerView);
			void OnDrawerSlide(View drawerView, float slideOffset);
			void OnDrawerStateChanged(int newState);
		}

		readonly HashSet<View> _open = new HashSet<View>();
		IDrawerListener _listener;

		public DrawerLayout(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		public new class LayoutParams : MarginLayoutParams
		{
			public LayoutParams(int width, int height) : base(width, height) { }
			public LayoutParams(ViewGroup.LayoutParams source) : base(source)
			{
				var other = source as LayoutParams;
				if (other != null)
					Gravity = other.Gravity;
			}
			public LayoutParams(Context c, IAttributeSet attrs) : base(c, attrs)
			{
				Gravity = (int)Android.Widget.GravityParser.Parse(attrs == null ? null : AndroidAttr(attrs, "layout_gravity"));
			}

			public int Gravity { get; set; }
		}

		public override ViewGroup.LayoutParams GenerateLayoutParams(IAttributeSet attrs)
		{
			return new LayoutParams(Context, attrs);
		}

		protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams()
		{
			return new LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
		}

		protected override ViewGroup.LayoutParams GenerateLayoutParams(ViewGroup.LayoutParams p)
		{
			return new LayoutParams(p);
		}

		protected override bool CheckLayoutParams(ViewGroup.LayoutParams p)
		{
			return p is LayoutParams;
		}

		public override void AddView(View child, int index, ViewGroup.LayoutParams @params)
		{
			base.AddView(child, index, @params);
			if (IsDrawerView(child) && !_open.Contains(child))
				child.Visibility = ViewStates.Invisible;
		}

		static int Side(int gravity)
		{
			return Android.Support.V4.View.GravityCompat.GetAbsoluteGravity(gravity, 0) & 7;
		}

		// Host: whether the child is a drawer (a child with a horizontal layout_gravity) rather than the content.
		public bool IsDrawerView(View child)
		{
			var lp = child.LayoutParameters as LayoutParams;
			return lp != null && (Side(lp.Gravity) == 3 || Side(lp.Gravity) == 5);
		}

		View FindDrawerWithGravity(int gravity)
		{
			var side = Side(gravity);
			for (var i = 0; i < ChildCount; i++) {
				var child = GetChildAt(i);
				var lp = child.LayoutParameters as LayoutParams;
				if (lp != null && Side(lp.Gravity) == side)
					return child;
			}
			return null;
		}

		View RequireDrawer(int gravity)
		{
			var drawer = FindDrawerWithGravity(gravity);
			if (drawer == null)
				throw new Java.Lang.IllegalArgumentException("No drawer view found with gravity " + (Side(gravity) == 3 ? "LEFT" : "RIGHT"));
			return drawer;
		}

		public void SetDrawerListener(IDrawerListener listener)
		{
			_listener = listener;
		}

		/// <summary>
		/// Opens at once with no animation, so the listener gets a single slide call at offset 1
		/// rather than the stream of slide offsets the support library reports while the drawer
		/// moves.
		/// </summary>
		public void OpenDrawer(int gravity)
		{
			OpenDrawer(RequireDrawer(gravity));
		}

		public void OpenDrawer(View drawerView)
		{
			if (!IsDrawerView(drawerView))
				throw new Java.Lang.IllegalArgumentException("View " + drawerView + " is not a sliding drawer");
			if (_open.Contains(drawerView))
				return;
			_open.Add(drawerView);
			drawerView.Visibility = ViewStates.Visible;
			if (_listener != null) {
				_listener.OnDrawerStateChanged(StateSettling);
				_listener.OnDrawerSlide(drawerView, 1f);
				_listener.OnDrawerOpened(drawerView);
				_listener.OnDrawerStateChanged(StateIdle);
			}
		}

		public void CloseDrawer(int gravity)
		{
			CloseDrawer(RequireDrawer(gravity));
		}

		public void CloseDrawer(View drawerView)
		{
			if (!_open.Remove(drawerView))
				return;
			drawerView.Visibility = ViewStates.Invisible;
			if (_listener != null) {
				_listener.OnDrawerStateChanged(StateSettling);
				_listener.OnDrawerSlide(drawerView, 0f);
				_listener.OnDrawerClosed(drawerView);
				_listener.OnDrawerStateChanged(StateIdle);
			}
		}

		public void CloseDrawers()
		{
			foreach (var drawer in _open.ToList())
				CloseDrawer(drawer);
		}

		public bool IsDrawerOpen(int drawerGravity)
		{
			var drawer = FindDrawerWithGravity(drawerGravity);
			return drawer != null && _open.Contains(drawer);
		}

		public bool IsDrawerOpen(View drawer)
		{
			return _open.Contains(drawer);
		}

		/// <summary>
		/// Same as IsDrawerOpen here, because drawers open and close instantly; in the support
		/// library this is also true while a drawer is only partly slid in.
		/// </summary>
		public bool IsDrawerVisible(int drawerGravity)
		{
			return IsDrawerOpen(drawerGravity);
		}

		internal bool IsAnyDrawerOpen
		{
			get { return _open.Count > 0; }
		}
	}
}
