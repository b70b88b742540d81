/*
 * Resolves a named Android string resource; an unknown key yields placeholder text naming that key
 * instead of an exception.
 */
using QuasaDex.Resources.Core.I18n;

namespace QuasaDex.Resources.Droid.I18n
{
    public class NMStringsService : AbstractResourceService, INMStringsService
    {
        private const string ResourceType = "string";

        public NMStringsService ()
        {
        }

        public string GetString (string key)
        {
            int resourceId = GetResourceId (key, ResourceType);
            if (resourceId != 0)
                return Resources.GetString (resourceId);
            // Callers get visible text rather than null when the key is missing.
            return string.Format ("no string: {0}", key);
        }
    }
}
