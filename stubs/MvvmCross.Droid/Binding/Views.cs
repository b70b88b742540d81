// Stand-in for MvvmCross 3's bindable Android views (Cirrious.MvvmCross.Binding.Droid.Views): list and grid views with item templates, their adapter, the image view.
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Input;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Widget;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.ResourceHelpers;

namespace Cirrious.MvvmCross.Binding.Droid.Views
{
	public interface IMvxAdapter : IListAdapter
	{
		IEnumerable ItemsSource { get; set; }

		int ItemTemplateId { get; set; }

		object GetRawItem (int position);
	}

	public class MvxJavaContainer : Java.Lang.Object
	{
		public MvxJavaContainer (object obj)
		{
			Object = obj;
		}

		public object Object { get; private set; }
	}

	/// <summary>Gives each item of its ItemsSource a view inflated from the item template and bound to the item; follows collection changes.</summary>
	public class MvxAdapter : BaseAdapter, IMvxAdapter
	{
		IEnumerable _itemsSource;
		int _itemTemplateId;

		public MvxAdapter (Context context) : this (context, MvxBindingContextStackRegistration<IMvxAndroidBindingContext>.Current)
		{
		}

		public MvxAdapter (Context context, IMvxAndroidBindingContext bindingContext)
		{
			Context = context;
			BindingContext = bindingContext;
		}

		protected Context Context { get; private set; }

		protected IMvxAndroidBindingContext BindingContext { get; private set; }

		public int ItemTemplateId {
			get { return _itemTemplateId; }
			set {
				_itemTemplateId = value;
				NotifyDataSetChanged ();
			}
		}

		public virtual IEnumerable ItemsSource {
			get { return _itemsSource; }
			set {
				var oldCollection = _itemsSource as INotifyCollectionChanged;
				if (oldCollection != null)
					oldCollection.CollectionChanged -= OnItemsSourceCollectionChanged;
				_itemsSource = value;
				var newCollection = _itemsSource as INotifyCollectionChanged;
				if (newCollection != null)
					newCollection.CollectionChanged += OnItemsSourceCollectionChanged;
				NotifyDataSetChanged ();
			}
		}

		protected virtual void OnItemsSourceCollectionChanged (object sender, NotifyCollectionChangedEventArgs args)
		{
			NotifyDataSetChanged ();
		}

		public override int Count {
			get { return _itemsSource == null ? 0 : _itemsSource.Cast<object> ().Count (); }
		}

		public virtual object GetRawItem (int position)
		{
			return _itemsSource == null ? null : _itemsSource.Cast<object> ().ElementAtOrDefault (position);
		}

		public override Java.Lang.Object GetItem (int position)
		{
			return new MvxJavaContainer (GetRawItem (position));
		}

		public override long GetItemId (int position)
		{
			return position;
		}

		public override View GetView (int position, View convertView, ViewGroup parent)
		{
			return GetBindableView (convertView, GetRawItem (position), ItemTemplateId);
		}

		protected virtual View GetBindableView (View convertView, object dataContext, int templateId)
		{
			var itemView = convertView as MvxListItemView;
			if (itemView != null && itemView.TemplateId == templateId) {
				itemView.DataContext = dataContext;
				return itemView;
			}
			return CreateBindableView (dataContext, templateId);
		}

		protected virtual MvxListItemView CreateBindableView (object dataContext, int templateId)
		{
			return new MvxListItemView (Context, templateId, dataContext);
		}
	}

	/// <summary>An item's view: the template inflated into it, bound to the item through its own binding context.</summary>
	public class MvxListItemView : FrameLayout, IMvxBindingContextOwner
	{
		public MvxListItemView (Context context, int templateId, object dataContext) : base (context)
		{
			TemplateId = templateId;
			var bindingContext = new MvxAndroidBindingContext (context, dataContext);
			BindingContext = bindingContext;
			bindingContext.BindingInflate (templateId, this, true);
		}

		public int TemplateId { get; private set; }

		public IMvxBindingContext BindingContext { get; set; }

		public object DataContext {
			get { return BindingContext.DataContext; }
			set { BindingContext.DataContext = value; }
		}
	}

	public class MvxListView : ListView
	{
		public MvxListView (Context context, IAttributeSet attrs) : this (context, attrs, new MvxAdapter (context))
		{
		}

		public MvxListView (Context context, IAttributeSet attrs, IMvxAdapter adapter) : base (context, attrs)
		{
			adapter.ItemTemplateId = MvxAttributeHelpers.ReadListItemTemplateId (context, attrs);
			Adapter = adapter;
			base.ItemClick += (sender, args) => ExecuteCommandOnItem (ItemClick, args.Position);
		}

		/// <summary>Setting another adapter hands it the current items and template.</summary>
		public new IMvxAdapter Adapter {
			get { return base.Adapter as IMvxAdapter; }
			set {
				var existing = Adapter;
				if (existing == value)
					return;
				if (existing != null && value != null) {
					value.ItemsSource = existing.ItemsSource;
					value.ItemTemplateId = existing.ItemTemplateId;
				}
				base.Adapter = value;
			}
		}

		public IEnumerable ItemsSource {
			get { return Adapter.ItemsSource; }
			set { Adapter.ItemsSource = value; }
		}

		public int ItemTemplateId {
			get { return Adapter.ItemTemplateId; }
			set { Adapter.ItemTemplateId = value; }
		}

		public new ICommand ItemClick { get; set; }

		protected virtual void ExecuteCommandOnItem (ICommand command, int position)
		{
			if (command == null)
				return;
			var item = Adapter.GetRawItem (position);
			if (item != null && command.CanExecute (item))
				command.Execute (item);
		}
	}

	public class MvxGridView : GridView
	{
		public MvxGridView (Context context, IAttributeSet attrs) : base (context, attrs)
		{
			var adapter = new MvxAdapter (context);
			adapter.ItemTemplateId = MvxAttributeHelpers.ReadListItemTemplateId (context, attrs);
			Adapter = adapter;
			base.ItemClick += (sender, args) => {
				var item = Adapter.GetRawItem (args.Position);
				if (ItemClick != null && item != null && ItemClick.CanExecute (item))
					ItemClick.Execute (item);
			};
		}

		public new IMvxAdapter Adapter {
			get { return base.Adapter as IMvxAdapter; }
			// Setting another adapter here does not carry over the current items and template,
			// unlike the MvvmCross grid view, which hands them to the new adapter as its list view
			// does.
			set { base.Adapter = value; }
		}

		public IEnumerable ItemsSource {
			get { return Adapter.ItemsSource; }
			set { Adapter.ItemsSource = value; }
		}

		public new ICommand ItemClick { get; set; }
	}

	/// <summary>Shows the image file at ImageUrl (a local path or file URI), else the default image.</summary>
	public class MvxImageView : ImageView
	{
		string _imageUrl;

		public MvxImageView (Context context) : base (context)
		{
		}

		public MvxImageView (Context context, IAttributeSet attrs) : base (context, attrs)
		{
		}

		public string DefaultImagePath { get; set; }

		public string ImageUrl {
			get { return _imageUrl; }
			set {
				_imageUrl = value;
				Bitmap bitmap = null;
				// This stub reads only local files and clears the image when the URL is empty or
				// the file can't be decoded, and it never reads DefaultImagePath; the MvvmCross
				// image view loads remote URLs through its image helper and shows the default
				// image instead.
				if (!string.IsNullOrEmpty (value)) {
					var path = Uri.IsWellFormedUriString (value, UriKind.Absolute) ? new Uri (value).LocalPath : value;
					bitmap = BitmapFactory.DecodeFile (path);
				}
				SetImageBitmap (bitmap);
			}
		}
	}
}
