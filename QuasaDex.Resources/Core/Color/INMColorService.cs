/*
 * Declares a lookup that maps a string key to an MvxColor.
 */
using Cirrious.CrossCore.UI;

namespace QuasaDex.Resources.Core.Color
{
    public interface INMColorService
    {
        MvxColor GetColor(string key);
    }
}
