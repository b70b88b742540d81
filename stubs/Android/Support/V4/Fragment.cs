// Part of the plain stand-in for the Android support library v4: Android.Support.V4.App Fragment, FragmentManager/FragmentTransaction (commit posts to the main looper) and DialogFragment.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.Support.V4.App
{
	using View = Android.Views.View;

	[Register("android/support/v4/app/Fragment")]
	public class Fragment : Java.Lang.Object
	{
		internal const int Initializing = 0;
		internal const int Created = 1;
		internal const int ActivityCreated = 2;
		internal const int Started = 3;
		internal const int Resumed = 4;

		public Fragment()
		{
		}

		internal int State;
		internal bool Added;

		public FragmentActivity Activity { get; internal set; }

		public FragmentManager FragmentManager { get; internal set; }

		public Bundle Arguments { get; set; }

		public View View { get; internal set; }

		public string Tag { get; internal set; }

		public int Id { get; internal set; }

		public bool IsAdded
		{
			get { return Activity != null && Added; }
		}

		public bool IsHidden { get; internal set; }

		public bool IsRemoving { get; internal set; }

		public bool IsResumed
		{
			get { return State == Resumed; }
		}

		public bool IsVisible
		{
			get { return IsAdded && !IsHidden && View != null && View.IsAttachedToWindow && View.Visibility == ViewStates.Visible; }
		}

		public Resources Resources
		{
			get
			{
				if (Activity == null)
					throw new Java.Lang.IllegalStateException("Fragment " + this + " not attached to Activity");
				return Activity.Resources;
			}
		}

		public string GetString(int resId)
		{
			return Resources.GetString(resId);
		}

		public void StartActivity(Intent intent)
		{
			if (Activity == null)
				throw new Java.Lang.IllegalStateException("Fragment " + this + " not attached to Activity");
			Activity.StartActivity(intent);
		}

		#region Lifecycle

		public virtual void OnAttach(Android.App.Activity activity)
		{
		}

		public virtual void OnCreate(Bundle savedInstanceState)
		{
		}

		public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			return null;
		}

		public virtual void OnViewCreated(View view, Bundle savedInstanceState)
		{
		}

		public virtual void OnActivityCreated(Bundle savedInstanceState)
		{
		}

		public virtual void OnStart()
		{
		}

		public virtual void OnResume()
		{
		}

		public virtual void OnPause()
		{
		}

		public virtual void OnStop()
		{
		}

		public virtual void OnDestroyView()
		{
		}

		public virtual void OnDestroy()
		{
		}

		public virtual void OnDetach()
		{
		}

		public virtual void OnHiddenChanged(bool hidden)
		{
		}

		public virtual void OnSaveInstanceState(Bundle outState)
		{
		}

		public virtual void OnConfigurationChanged(Configuration newConfig)
		{
		}

		public virtual void OnLowMemory()
		{
		}

		internal virtual void BeforeCreate()
		{
		}

		internal virtual LayoutInflater GetLayoutInflaterInternal()
		{
			return Activity.LayoutInflater;
		}

		internal virtual bool ShowsInContainer
		{
			get { return true; }
		}

		internal virtual void AfterActivityCreated()
		{
		}

		internal virtual void AfterStart()
		{
		}

		internal virtual void AfterStop()
		{
		}

		internal virtual void AfterDestroyView()
		{
		}

		#endregion

		public override string ToString()
		{
			// Unlike the support library's form, this shows no identity hash or index, so two
			// untagged fragments of one type print alike.
			return GetType().Name + "{" + (Id != 0 ? " id=0x" + Id.ToString("x") : "") + (Tag != null ? " " + Tag : "") + "}";
		}
	}

	public class FragmentManager : Java.Lang.Object
	{
		readonly FragmentActivity _activity;
		readonly List<Fragment> _added = new List<Fragment>();
		readonly List<FragmentTransaction> _pending = new List<FragmentTransaction>();
		int _state;
		bool _executing;
		bool _scheduled;

		internal FragmentManager(FragmentActivity activity)
		{
			_activity = activity;
		}

		public FragmentTransaction BeginTransaction()
		{
			return new FragmentTransaction(this);
		}

		// The added fragments (hidden ones too), in the order they were added.
		public IList<Fragment> Fragments
		{
			get { return _added.ToList(); }
		}

		public Fragment FindFragmentByTag(string tag)
		{
			if (tag == null)
				return null;
			for (var i = _added.Count - 1; i >= 0; i--)
				if (_added[i].Tag == tag)
					return _added[i];
			return null;
		}

		internal void Enqueue(FragmentTransaction transaction)
		{
			if (_activity.IsDestroyed)
				throw new Java.Lang.IllegalStateException("Activity has been destroyed");
			_pending.Add(transaction);
			if (!_scheduled) {
				_scheduled = true;
				ActivityThread.Post(() => {
					_scheduled = false;
					if (!_executing)
						ExecutePendingTransactions();
				});
			}
		}

		public bool ExecutePendingTransactions()
		{
			if (_executing)
				throw new Java.Lang.IllegalStateException("Recursive entry to executePendingTransactions");
			var didSomething = false;
			_executing = true;
			try {
				while (_pending.Count > 0) {
					var transaction = _pending[0];
					_pending.RemoveAt(0);
					Execute(transaction);
					didSomething = true;
				}
			} finally {
				_executing = false;
			}
			return didSomething;
		}

		void Execute(FragmentTransaction transaction)
		{
			foreach (var op in transaction.Ops) {
				var f = op.Fragment;
				switch (op.Kind) {
				case FragmentTransaction.OpKind.Replace:
					foreach (var old in _added.Where(x => x.Id == op.ContainerId && x != f).ToList())
						RemoveFragment(old);
					AddFragment(f, op);
					break;
				case FragmentTransaction.OpKind.Add:
					AddFragment(f, op);
					break;
				case FragmentTransaction.OpKind.Remove:
					RemoveFragment(f);
					break;
				case FragmentTransaction.OpKind.Hide:
					if (!f.IsHidden) {
						f.IsHidden = true;
						if (f.View != null)
							f.View.Visibility = ViewStates.Gone;
						f.OnHiddenChanged(true);
					}
					break;
				case FragmentTransaction.OpKind.Show:
					if (f.IsHidden) {
						f.IsHidden = false;
						if (f.View != null)
							f.View.Visibility = ViewStates.Visible;
						f.OnHiddenChanged(false);
					}
					break;
				}
			}
		}

		void AddFragment(Fragment f, FragmentTransaction.Op op)
		{
			if (_added.Contains(f))
				throw new Java.Lang.IllegalStateException("Fragment already added: " + f);
			if (op.Tag != null) {
				if (f.Tag != null && f.Tag != op.Tag)
					throw new Java.Lang.IllegalStateException("Can't change tag of fragment " + f + ": was " + f.Tag + " now " + op.Tag);
				f.Tag = op.Tag;
			}
			if (op.ContainerId != 0)
				f.Id = op.ContainerId;
			f.Added = true;
			f.IsRemoving = false;
			_added.Add(f);
			MoveToState(f, _state);
		}

		void RemoveFragment(Fragment f)
		{
			if (!_added.Contains(f))
				return;
			f.IsRemoving = true;
			_added.Remove(f);
			MoveToState(f, Fragment.Initializing);
			f.Added = false;
			f.IsRemoving = false;
		}

		internal void DispatchState(int state)
		{
			_state = state;
			foreach (var f in _added.ToList())
				MoveToState(f, state);
		}

		internal void DispatchConfigurationChanged(Configuration newConfig)
		{
			foreach (var f in _added.ToList())
				f.OnConfigurationChanged(newConfig);
		}

		internal void DispatchLowMemory()
		{
			foreach (var f in _added.ToList())
				f.OnLowMemory();
		}

		void MoveToState(Fragment f, int target)
		{
			while (f.State < target) {
				switch (f.State) {
				case Fragment.Initializing:
					f.Activity = _activity;
					f.FragmentManager = this;
					f.OnAttach(_activity);
					f.BeforeCreate();
					f.State = Fragment.Created;
					// Saved state is never passed on: OnCreate, OnViewCreated and
					// OnActivityCreated always receive null, even when the activity is given a
					// saved bundle.
					f.OnCreate(null);
					break;
				case Fragment.Created:
					ViewGroup container = null;
					if (f.Id != 0 && f.ShowsInContainer) {
						container = _activity.FindViewById(f.Id) as ViewGroup;
						if (container == null) {
							string name;
							try {
								name = _activity.Resources.GetResourceEntryName(f.Id);
							} catch (Resources.NotFoundException) {
								name = "unknown";
							}
							throw new Java.Lang.IllegalArgumentException("No view found for id 0x" + f.Id.ToString("x") + " (" + name + ") for fragment " + f);
						}
					}
					var view = f.OnCreateView(f.GetLayoutInflaterInternal(), container, null);
					f.View = view;
					if (view != null) {
						if (container != null)
							container.AddView(view);
						if (f.IsHidden)
							view.Visibility = ViewStates.Gone;
						f.OnViewCreated(view, null);
					}
					f.OnActivityCreated(null);
					f.AfterActivityCreated();
					f.State = Fragment.ActivityCreated;
					break;
				case Fragment.ActivityCreated:
					f.OnStart();
					f.AfterStart();
					f.State = Fragment.Started;
					break;
				case Fragment.Started:
					f.OnResume();
					f.State = Fragment.Resumed;
					break;
				}
			}
			while (f.State > target) {
				switch (f.State) {
				case Fragment.Resumed:
					f.State = Fragment.Started;
					f.OnPause();
					break;
				case Fragment.Started:
					f.State = Fragment.ActivityCreated;
					f.OnStop();
					f.AfterStop();
					break;
				case Fragment.ActivityCreated:
					f.State = Fragment.Created;
					f.OnDestroyView();
					if (f.View != null && f.View.Parent is ViewGroup)
						((ViewGroup)f.View.Parent).RemoveView(f.View);
					f.AfterDestroyView();
					f.View = null;
					break;
				case Fragment.Created:
					f.State = Fragment.Initializing;
					f.OnDestroy();
					f.OnDetach();
					f.Activity = null;
					f.FragmentManager = null;
					break;
				}
			}
		}
	}

	public class FragmentTransaction : Java.Lang.Object
	{
		public const int TransitFragmentFade = 4099;

		internal enum OpKind
		{
			Add,
			Replace,
			Remove,
			Hide,
			Show
		}

		internal sealed class Op
		{
			public OpKind Kind;
			public Fragment Fragment;
			public int ContainerId;
			public string Tag;
		}

		readonly FragmentManager _manager;
		bool _committed;

		internal FragmentTransaction(FragmentManager manager)
		{
			_manager = manager;
			Ops = new List<Op>();
		}

		internal List<Op> Ops { get; private set; }

		public int Transition { get; private set; }

		FragmentTransaction AddOp(OpKind kind, Fragment fragment, int containerId, string tag)
		{
			if (fragment == null)
				throw new ArgumentNullException(nameof(fragment));
			Ops.Add(new Op { Kind = kind, Fragment = fragment, ContainerId = containerId, Tag = tag });
			return this;
		}

		public FragmentTransaction Add(int containerViewId, Fragment fragment, string tag) { return AddOp(OpKind.Add, fragment, containerViewId, tag); }
		public FragmentTransaction Add(Fragment fragment, string tag) { return AddOp(OpKind.Add, fragment, 0, tag); }
		public FragmentTransaction Replace(int containerViewId, Fragment fragment, string tag) { return AddOp(OpKind.Replace, fragment, containerViewId, tag); }
		public FragmentTransaction Remove(Fragment fragment) { return AddOp(OpKind.Remove, fragment, 0, null); }
		public FragmentTransaction Hide(Fragment fragment) { return AddOp(OpKind.Hide, fragment, 0, null); }
		public FragmentTransaction Show(Fragment fragment) { return AddOp(OpKind.Show, fragment, 0, null); }

		public FragmentTransaction SetTransition(int transit)
		{
			// The transition is only stored, and Execute plays no animation for it, unlike the
			// support library.
			Transition = transit;
			return this;
		}

		public bool IsEmpty
		{
			get { return Ops.Count == 0; }
		}

		public int Commit()
		{
			// No saved-state check is made, so Commit never throws after OnSaveInstanceState as
			// the support library does, and CommitAllowingStateLoss behaves the same as Commit.
			if (_committed)
				throw new Java.Lang.IllegalStateException("commit already called");
			_committed = true;
			_manager.Enqueue(this);
			return -1;
		}

		public int CommitAllowingStateLoss()
		{
			return Commit();
		}
	}

	[Register("android/support/v4/app/DialogFragment")]
	public class DialogFragment : Fragment
	{
		Dialog _dialog;
		bool _cancelable = true;
		bool _dismissed;
		bool _viewDestroyed;

		public DialogFragment()
		{
		}

		public bool ShowsDialog { get; set; } = true;

		public int Theme { get; private set; }

		public Dialog Dialog
		{
			get { return _dialog; }
		}

		public bool Cancelable
		{
			get { return _cancelable; }
			set
			{
				_cancelable = value;
				if (_dialog != null)
					_dialog.SetCancelable(value);
			}
		}

		public void SetStyle(int style, int theme)
		{
			// The style argument is ignored, so a style such as no-title changes nothing, unlike
			// the support library, which applies it to the dialog.
			Theme = theme;
		}

		public void Show(FragmentManager manager, string tag)
		{
			_dismissed = false;
			manager.BeginTransaction().Add(this, tag).Commit();
		}

		public void Dismiss()
		{
			DismissInternal();
		}

		void DismissInternal()
		{
			if (_dismissed)
				return;
			_dismissed = true;
			if (_dialog != null)
				_dialog.Dismiss();
			_viewDestroyed = true;
			if (FragmentManager != null)
				FragmentManager.BeginTransaction().Remove(this).CommitAllowingStateLoss();
		}

		public virtual Dialog OnCreateDialog(Bundle savedInstanceState)
		{
			return new Dialog(Activity, Theme);
		}

		public virtual void OnCancel(IDialogInterface dialog)
		{
		}

		public virtual void OnDismiss(IDialogInterface dialog)
		{
			if (!_viewDestroyed)
				DismissInternal();
		}

		internal override void BeforeCreate()
		{
			ShowsDialog = Id == 0;
		}

		internal override bool ShowsInContainer
		{
			get { return !ShowsDialog; }
		}

		internal override LayoutInflater GetLayoutInflaterInternal()
		{
			if (!ShowsDialog)
				return base.GetLayoutInflaterInternal();
			var dialog = OnCreateDialog(null);
			_dialog = dialog;
			dialog.SetCancelable(_cancelable);
			dialog.CancelEvent += (sender, e) => OnCancel(dialog);
			dialog.DismissEvent += (sender, e) => {
				if (_dialog == dialog)
					OnDismiss(dialog);
			};
			return LayoutInflater.From(dialog.Context);
		}

		internal override void AfterActivityCreated()
		{
			if (_dialog != null && View != null)
				_dialog.SetContentView(View);
		}

		internal override void AfterStart()
		{
			if (_dialog != null) {
				_viewDestroyed = false;
				_dialog.Show();
			}
		}

		internal override void AfterStop()
		{
			if (_dialog != null)
				_dialog.Hide();
		}

		internal override void AfterDestroyView()
		{
			if (_dialog != null) {
				_viewDestroyed = true;
				var dialog = _dialog;
				// Clearing _dialog before Dismiss makes the DismissEvent handler skip OnDismiss
				// for this dismissal, whereas the support library still calls OnDismiss and only
				// skips removing the fragment.
				_dialog = null;
				dialog.Dismiss();
			}
		}
	}

	[Register("android/support/v4/app/FragmentActivity")]
	public class FragmentActivity : Android.App.Activity
	{
		FragmentManager _fragmentManager;

		public FragmentActivity()
		{
		}

		public FragmentManager SupportFragmentManager
		{
			get
			{
				if (_fragmentManager == null)
					_fragmentManager = new FragmentManager(this);
				return _fragmentManager;
			}
		}

		public virtual void SupportInvalidateOptionsMenu()
		{
			InvalidateOptionsMenu();
		}

		internal override void PerformCreate(Bundle savedInstanceState)
		{
			SupportFragmentManager.DispatchState(Fragment.Created);
			base.PerformCreate(savedInstanceState);
		}

		internal override void PerformStart()
		{
			base.PerformStart();
			SupportFragmentManager.DispatchState(Fragment.ActivityCreated);
			SupportFragmentManager.ExecutePendingTransactions();
			SupportFragmentManager.DispatchState(Fragment.Started);
		}

		internal override void PerformPostResume()
		{
			base.PerformPostResume();
			SupportFragmentManager.DispatchState(Fragment.Resumed);
			SupportFragmentManager.ExecutePendingTransactions();
		}

		internal override void PerformPause()
		{
			SupportFragmentManager.DispatchState(Fragment.Started);
			base.PerformPause();
		}

		internal override void PerformStop()
		{
			SupportFragmentManager.DispatchState(Fragment.ActivityCreated);
			base.PerformStop();
		}

		internal override void PerformDestroy()
		{
			SupportFragmentManager.DispatchState(Fragment.Initializing);
			base.PerformDestroy();
		}

		internal override void PerformConfigurationChanged(Configuration newConfig)
		{
			base.PerformConfigurationChanged(newConfig);
			SupportFragmentManager.DispatchConfigurationChanged(newConfig);
		}

		internal override void PerformLowMemory()
		{
			base.PerformLowMemory();
			SupportFragmentManager.DispatchLowMemory();
		}
	}
}
