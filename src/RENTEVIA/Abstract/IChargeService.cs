/*
 * Hands out the request and load handlers for the charge browser.
 */
using RENTEVIA.Abstract.Browser.Handler;
using Xilium.CefGlue;

namespace RENTEVIA.Abstract
{
    public interface IChargeService
    {
        IRequestHandler GetWebHandler();
        ILoadHandler GetLoadHandler();
    }
}
