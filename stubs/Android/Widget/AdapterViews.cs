// Part of the plain stand-in for the Android host (Mono.Android): Android.Widget adapter views (AdapterView, AbsListView, ListView, GridView); every item is "visible": all item views are built as children on layout.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Database;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
	public enum ScrollState
	{
		Idle = 0,
		TouchScroll = 1,
		Fling = 2
	}

	public enum ChoiceMode
	{
		None = 0,
		Single = 1,
		Multiple = 2,
		MultipleModal = 3
	}

	public abstract class AdapterView : ViewGroup
	{
		protected AdapterView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }

		internal abstract IAdapter RawAdapter { get; }

		public class ItemClickEventArgs : EventArgs
		{
			public ItemClickEventArgs(AdapterView parent, View view, int position, long id)
			{
				Parent = parent;
				View = view;
				Position = position;
				Id = id;
			}

			public AdapterView Parent { get; private set; }
			public View View { get; private set; }
			public int Position { get; private set; }
			public long Id { get; private set; }
		}

		public event EventHandler<ItemClickEventArgs> ItemClick;

		public int Count
		{
			get { return RawAdapter == null ? 0 : RawAdapter.Count; }
		}

		// Nothing scrolls here: every item is on screen.
		public virtual int FirstVisiblePosition
		{
			get { return 0; }
		}

		public virtual int LastVisiblePosition
		{
			get { return Count - 1; }
		}

		public virtual bool PerformItemClick(View view, int position, long id)
		{
			var handler = ItemClick;
			if (handler == null)
				return false;
			handler(this, new ItemClickEventArgs(this, view, position, id));
			return true;
		}

		public override void AddView(View child, int index, LayoutParams @params)
		{
			throw new Java.Lang.RuntimeException("addView(View, LayoutParams) is not supported in AdapterView");
		}

		public override void RemoveView(View child)
		{
			throw new Java.Lang.RuntimeException("removeView(View) is not supported in AdapterView");
		}

		public override void RemoveAllViews()
		{
			throw new Java.Lang.RuntimeException("removeAllViews() is not supported in AdapterView");
		}
	}

	public abstract class AdapterView<T> : AdapterView where T : class, IAdapter
	{
		protected AdapterView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }

		public abstract T Adapter { get; set; }

		internal override IAdapter RawAdapter
		{
			get { return Adapter; }
		}
	}

	public abstract class AbsListView : AdapterView<IListAdapter>
	{
		IListAdapter _adapter;
		readonly Observer _observer;
		readonly HashSet<int> _checked = new HashSet<int>();
		readonly List<int> _childViewTypes = new List<int>();
		bool _dataChanged;

		protected AbsListView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
		{
			_observer = new Observer(this);
			var choiceMode = attrs == null ? null : AndroidAttr(attrs, "choiceMode");
			// Only singleChoice and multipleChoice are read here; multipleChoiceModal, which
			// Android maps to MultipleModal, leaves ChoiceMode at None in this stub.
			if (choiceMode == "singleChoice")
				ChoiceMode = ChoiceMode.Single;
			else if (choiceMode == "multipleChoice")
				ChoiceMode = ChoiceMode.Multiple;
		}
		sealed class Observer : DataSetObserver
		{
			readonly AbsListView _owner;

			public Observer(AbsListView owner)
			{
				_owner = owner;
			}

			public override void OnChanged()
			{
				_owner.OnDataChanged();
			}
		}

		public override IListAdapter Adapter
		{
			get { return _adapter; }
			set
			{
				if (_adapter != null)
					_adapter.UnregisterDataSetObserver(_observer);
				_adapter = value;
				_checked.Clear();
				if (_adapter != null)
					_adapter.RegisterDataSetObserver(_observer);
				OnDataChanged();
			}
		}

		void OnDataChanged()
		{
			_dataChanged = true;
			RequestLayout();
		}

		public class ScrollStateChangedEventArgs : EventArgs
		{
			public ScrollStateChangedEventArgs(AbsListView view, ScrollState scrollState)
			{
				View = view;
				ScrollState = scrollState;
			}

			public AbsListView View { get; private set; }
			public ScrollState ScrollState { get; private set; }
		}

		/// <summary>
		/// Nothing in this stub raises this event, since nothing scrolls, while Android raises it
		/// when the list starts or stops scrolling.
		/// </summary>
		public event EventHandler<ScrollStateChangedEventArgs> ScrollStateChanged;

		public virtual ChoiceMode ChoiceMode { get; set; }

		public virtual void SetItemChecked(int position, bool value)
		{
			if (ChoiceMode == ChoiceMode.None)
				return;
			if (value && ChoiceMode == ChoiceMode.Single)
				_checked.Clear();
			if (value)
				_checked.Add(position);
			else
				_checked.Remove(position);
			UpdateActivated();
		}

		public bool IsItemChecked(int position)
		{
			return _checked.Contains(position);
		}

		public override bool PerformItemClick(View view, int position, long id)
		{
			if (ChoiceMode == ChoiceMode.Single)
				SetItemChecked(position, true);
			else if (ChoiceMode == ChoiceMode.Multiple)
				SetItemChecked(position, !IsItemChecked(position));
			return base.PerformItemClick(view, position, id);
		}

		void UpdateActivated()
		{
			for (var i = 0; i < ChildCount; i++)
				GetChildAt(i).Activated = _checked.Contains(i);
		}

		// Builds one child per item (recycling the old child when its view type matches), like a layout pass.
		internal void Populate()
		{
			_dataChanged = false;
			var count = Count;
			var old = new List<View>();
			for (var i = 0; i < ChildCount; i++)
				old.Add(GetChildAt(i));
			while (ChildCount > 0)
				RemoveViewInner(ChildCount - 1);
			var oldTypes = new List<int>(_childViewTypes);
			_childViewTypes.Clear();
			for (var position = 0; position < count; position++) {
				var type = _adapter.GetItemViewType(position);
				// A child is reused only for the same position and view type, whereas Android
				// builds just the items that fit and may hand back any recycled view of a matching
				// type.
				var convert = position < old.Count && oldTypes[position] == type ? old[position] : null;
				var child = _adapter.GetView(position, convert, this);
				if (child == null)
					throw new Java.Lang.IllegalStateException("Adapter.GetView returned null for position " + position);
				if (child.Parent != null && child.Parent != this)
					((ViewGroup)child.Parent).RemoveView(child);
				if (child.Parent == null)
					AddViewInner(child, -1, child.LayoutParameters ?? new LayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent));
				child.Activated = _checked.Contains(position);
				_childViewTypes.Add(type);
			}
		}

		protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
		{
			if (_dataChanged)
				Populate();
			base.OnMeasure(widthMeasureSpec, heightMeasureSpec);
		}
	}

	[Register("android/widget/ListView")]
	public class ListView : AbsListView
	{
		public ListView(Context context, IAttributeSet attrs) : this(context, attrs, 0) { }
		public ListView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
		{
			var divider = attrs == null ? null : AndroidAttr(attrs, "dividerHeight");
			if (divider != null)
				DividerHeight = (int)(AppResources.ResolveDimension(divider) + 0.5f);
		}

		public int DividerHeight { get; set; } = 1;
	}

	[Register("android/widget/GridView")]
	public class GridView : AbsListView
	{
		public GridView(Context context, IAttributeSet attrs) : this(context, attrs, 0) { }
		public GridView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
		{
			var columns = attrs == null ? null : AndroidAttr(attrs, "numColumns");
			if (columns == "auto_fit")
				NumColumns = -1;
			else if (columns != null)
				NumColumns = AppResources.ResolveInt(columns, null);
		}

		public int NumColumns { get; set; } = 1;
	}
}
