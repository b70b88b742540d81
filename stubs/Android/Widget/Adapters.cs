// Part of the plain stand-in for the Android host (Mono.Android): Android.Widget adapters (IAdapter, IListAdapter, BaseAdapter, BaseAdapter<T>) and Android.Database.DataSetObserver.
using System.Collections.Generic;
using Android.Database;
using Android.Views;

namespace Android.Database
{
	public abstract class DataSetObserver : Java.Lang.Object
	{
		public virtual void OnChanged()
		{
		}
	}
}

namespace Android.Widget
{
	public interface IAdapter
	{
		int Count { get; }
		bool HasStableIds { get; }
		bool IsEmpty { get; }
		int ViewTypeCount { get; }
		Java.Lang.Object GetItem(int position);
		long GetItemId(int position);
		int GetItemViewType(int position);
		View GetView(int position, View convertView, ViewGroup parent);
		void RegisterDataSetObserver(DataSetObserver observer);
		void UnregisterDataSetObserver(DataSetObserver observer);
	}

	public interface IListAdapter : IAdapter
	{
		bool AreAllItemsEnabled();
		bool IsEnabled(int position);
	}

	public interface ISpinnerAdapter : IAdapter
	{
		View GetDropDownView(int position, View convertView, ViewGroup parent);
	}

	public abstract class BaseAdapter : Java.Lang.Object, IListAdapter, ISpinnerAdapter
	{
		readonly List<DataSetObserver> _observers = new List<DataSetObserver>();

		protected BaseAdapter()
		{
		}

		public abstract int Count { get; }

		public abstract Java.Lang.Object GetItem(int position);

		public abstract long GetItemId(int position);

		public abstract View GetView(int position, View convertView, ViewGroup parent);

		public virtual bool HasStableIds
		{
			get { return false; }
		}

		public virtual bool IsEmpty
		{
			get { return Count == 0; }
		}

		public virtual int ViewTypeCount
		{
			get { return 1; }
		}

		public virtual int GetItemViewType(int position)
		{
			return 0;
		}

		public virtual bool AreAllItemsEnabled()
		{
			return true;
		}

		public virtual bool IsEnabled(int position)
		{
			return true;
		}

		public virtual View GetDropDownView(int position, View convertView, ViewGroup parent)
		{
			return GetView(position, convertView, parent);
		}

		public virtual void NotifyDataSetChanged()
		{
			foreach (var observer in _observers.ToArray())
				observer.OnChanged();
		}

		/// <summary>
		/// A duplicate registration is ignored here, while Android throws IllegalStateException.
		/// </summary>
		public virtual void RegisterDataSetObserver(DataSetObserver observer)
		{
			if (!_observers.Contains(observer))
				_observers.Add(observer);
		}

		/// <summary>
		/// Removing an observer that is not registered does nothing in this stub; Android throws
		/// IllegalStateException.
		/// </summary>
		public virtual void UnregisterDataSetObserver(DataSetObserver observer)
		{
			_observers.Remove(observer);
		}
	}

	public abstract class BaseAdapter<T> : BaseAdapter
	{
		protected BaseAdapter()
		{
		}

		public abstract T this[int position] { get; }

		public override Java.Lang.Object GetItem(int position)
		{
			return this[position] as Java.Lang.Object;
		}
	}
}
