namespace MelleRio.UI.Droid
{
	/// <summary>
	/// The app's own binding attributes beside MvvmCross's: the group template of a BindableGroupListView.
	/// </summary>
	public class AndroidBindingResource
	{
		/// <summary>
		/// This is the only instance, because the constructor is private.
		/// </summary>
		public static readonly AndroidBindingResource Instance = new AndroidBindingResource();

		private AndroidBindingResource()
		{
		}

		public int BindableListGroupItemTemplateId
		{
			// This is the styleable index of GroupItemTemplate within the MvxListView attributes.
			get { return Resource.Styleable.MvxListView_GroupItemTemplate; }
		}
	}
}
