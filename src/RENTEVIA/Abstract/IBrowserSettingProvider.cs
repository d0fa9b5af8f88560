/*
 * Supplies the cache directory path for the embedded browser.
 */
using Xilium.CefGlue;

namespace RENTEVIA.Abstract
{
    public interface IBrowserSettingProvider
    {
        string CachePath { get; }
    }
}
