using System;
using System.Collections.Generic;
using System.Linq;
using Android.OS;
using Android.Support.V4.App;

namespace MelleRio.UI.Droid
{
	/// <summary>
	/// A stack of fragments in one container: the top one is shown, the ones below are hidden.
	/// </summary>
	public class NavigationStack
	{
		/// <summary>
		/// Both keys get the container id appended, so several stacks can save into the same
		/// bundle.
		/// </summary>
		private const string TagsSavedStateKey = "NavigationStackTags";
		private const string NextTagNumberSavedStateKey = "NavigationStackNextTagNumber";

		private readonly FragmentManager _fragmentManager;
		private readonly int _containerId;
		private readonly List<Fragment> _fragments = new List<Fragment>();
		/// <summary>
		/// The counter only grows, so no tag is reused within the container; it is saved with the
		/// stack.
		/// </summary>
		private int _nextTagNumber;

		public NavigationStack(FragmentManager fragmentManager, int containerId)
		{
			_fragmentManager = fragmentManager;
			_containerId = containerId;
		}

		public event EventHandler OnNavigationStackChanged;

		public int Count
		{
			get { return _fragments.Count; }
		}

		public Fragment CurrentFragment
		{
			get { return _fragments.LastOrDefault(); }
		}

		public bool CanPopFragmentKeepingRootFragment()
		{
			return _fragments.Count > 1;
		}

		/// <summary>
		/// Hides the current fragment and shows the new one on top of it.
		/// </summary>
		public void PushFragment(FragmentTransaction transaction, Fragment fragment)
		{
			// The previous fragment is hidden, not removed, so it keeps its state for when it is
			// popped.
			if (CurrentFragment != null)
			{
				transaction.Hide(CurrentFragment);
			}
			// Tags run "NavigationStack" + container id + "_" + counter: container 12 gives
			// "NavigationStack12_0", then "NavigationStack12_1".
			transaction.Add(_containerId, fragment, NextTag());
			_fragments.Add(fragment);
			RaiseNavigationStackChanged();
		}

		/// <summary>
		/// Removes every fragment of the stack and makes the new one its root.
		/// </summary>
		public void ReplaceWithRootFragment(FragmentTransaction transaction, Fragment fragment)
		{
			RemoveAll(transaction);
			transaction.Add(_containerId, fragment, NextTag());
			_fragments.Add(fragment);
			RaiseNavigationStackChanged();
		}

		/// <summary>
		/// Removes the top fragment, in the given transaction or in one of its own, and shows the one below if asked to.
		/// </summary>
		public void PopFragment(FragmentTransaction transaction, bool showPreviousFragment)
		{
			// An empty stack does nothing and raises no event.
			if (_fragments.Count == 0)
			{
				return;
			}
			// With a null transaction the stack commits one of its own; otherwise committing is up
			// to the caller.
			var ownsTransaction = transaction == null;
			if (ownsTransaction)
			{
				transaction = _fragmentManager.BeginTransaction();
			}
			transaction.Remove(CurrentFragment);
			_fragments.RemoveAt(_fragments.Count - 1);
			// Passing false leaves the fragment below hidden, for a caller that adds another
			// fragment in the same transaction.
			if (showPreviousFragment && CurrentFragment != null)
			{
				transaction.Show(CurrentFragment);
			}
			if (ownsTransaction)
			{
				transaction.Commit();
			}
			RaiseNavigationStackChanged();
		}

		public void Clear(FragmentTransaction transaction)
		{
			if (_fragments.Count > 0)
			{
				RemoveAll(transaction);
				RaiseNavigationStackChanged();
			}
		}

		public void OnSaveInstanceState(Bundle outState)
		{
			// Tags are joined with newlines, bottom of the stack first, so the order survives
			// restoring.
			outState.PutString(TagsSavedStateKey + _containerId, string.Join("\n", _fragments.Select(f => f.Tag)));
			outState.PutInt(NextTagNumberSavedStateKey + _containerId, _nextTagNumber);
		}

		public void OnRestoreSavedInstanceState(Bundle savedInstanceState)
		{
			var tags = savedInstanceState.GetString(TagsSavedStateKey + _containerId);
			_fragments.Clear();
			if (!string.IsNullOrEmpty(tags))
			{
				// Tags whose fragment the manager no longer has are dropped.
				_fragments.AddRange(tags.Split('\n').Select(tag => _fragmentManager.FindFragmentByTag(tag)).Where(f => f != null));
			}
			// With no saved counter, numbering continues from the number of restored fragments.
			_nextTagNumber = savedInstanceState.GetInt(NextTagNumberSavedStateKey + _containerId, _fragments.Count);
		}

		private void RemoveAll(FragmentTransaction transaction)
		{
			foreach (var fragment in _fragments)
			{
				transaction.Remove(fragment);
			}
			_fragments.Clear();
		}

		private string NextTag()
		{
			return "NavigationStack" + _containerId + "_" + (_nextTagNumber++);
		}

		private void RaiseNavigationStackChanged()
		{
			// The handler is copied first, so it cannot become null between the check and the
			// call.
			var handler = OnNavigationStackChanged;
			if (handler != null)
			{
				handler(this, EventArgs.Empty);
			}
		}
	}
}
