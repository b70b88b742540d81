/*
 * Base for Android resource lookups: it fetches the application context from the MvvmCross
 * container on every access and turns a resource name and type into a numeric id.
 */
using Cirrious.CrossCore;
using Cirrious.CrossCore.Droid;

namespace QuasaDex.Resources.Droid
{
    public abstract class AbstractResourceService
    {
		protected AbstractResourceService ()
		{
		}

        private Android.Content.Context Context {
			get { return Mvx.Resolve<IMvxAndroidGlobals> ().ApplicationContext; }
        }

        protected Android.Content.Res.Resources Resources {
			get { return Context.Resources; }
        }

		protected int GetResourceId (string key, string resourceType)
        {
			// Android returns 0 when no resource matches, which subclasses treat as "not found".
			return Resources.GetIdentifier (key, resourceType, Context.PackageName);
        }
    }
}
