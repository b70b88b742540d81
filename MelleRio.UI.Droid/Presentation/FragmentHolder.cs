using Android.OS;
using Android.Support.V4.App;

namespace MelleRio.UI.Droid
{
	/// <summary>
	/// The one fragment of a region, found in the fragment manager by its tag.
	/// </summary>
	public class FragmentHolder
	{
		/// <summary>
		/// Only the tag is kept. The fragment is looked up every time, so it is still found after
		/// the activity and its fragments are recreated.
		/// </summary>
		private readonly string _tag;

		public FragmentHolder(string tag)
		{
			_tag = tag;
		}

		public Fragment GetFragmentFromFragmentManager(FragmentManager fragmentManager)
		{
			return fragmentManager.FindFragmentByTag(_tag);
		}

		public bool CanBeRemovedFromFragmentManager(FragmentManager fragmentManager)
		{
			// True only when a fragment with the tag is already in the manager.
			return GetFragmentFromFragmentManager(fragmentManager) != null;
		}

		public void ReplaceInTransaction(FragmentTransaction transaction, int containerId, Fragment fragment)
		{
			// The tag is what later lookups use. FindFragmentByTag sees the fragment only after
			// the transaction has been executed.
			transaction.Replace(containerId, fragment, _tag);
		}

		public void RemoveInTransaction(FragmentManager fragmentManager, FragmentTransaction transaction)
		{
			var fragment = GetFragmentFromFragmentManager(fragmentManager);
			if (fragment != null)
			{
				// Remove, hide and show are each a no-op when no fragment has the tag.
				transaction.Remove(fragment);
			}
		}

		public void HideInTransaction(FragmentManager fragmentManager, FragmentTransaction transaction)
		{
			var fragment = GetFragmentFromFragmentManager(fragmentManager);
			if (fragment != null)
			{
				transaction.Hide(fragment);
			}
		}

		public void ShowInTransaction(FragmentManager fragmentManager, FragmentTransaction transaction)
		{
			var fragment = GetFragmentFromFragmentManager(fragmentManager);
			if (fragment != null)
			{
				transaction.Show(fragment);
			}
		}

		// The fragment manager keeps the fragment with its tag, so there is no state of its own to save.
		public void OnSaveInstanceState(Bundle outState)
		{
		}

		public void OnRestoreSavedInstanceState(Bundle savedInstanceState)
		{
		}
	}
}
