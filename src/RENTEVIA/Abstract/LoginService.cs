/*
 * Supplies the request and load handlers for the login browser, and a login web view model that
 * holds its URL.
 */
using System.Windows.Threading;
using RENTEVIA.Abstract.Browser.Handler;
using RENTEVIA.Network;
using Xilium.CefGlue;

namespace RENTEVIA.Abstract
{
    /// <summary>
    /// 登录服务抽象
    /// </summary>
    public interface ILoginService
    {
        IRequestHandler GetWebHandler();
        ILoadHandler GetLoadHandler();
    }

    public interface ILoginWeb
    {
        string Url { get; set; }
    }
}
