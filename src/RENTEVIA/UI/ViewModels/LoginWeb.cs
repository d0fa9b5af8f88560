/*
 * Browser view model for the login page. It starts at the configured host plus the login path and
 * takes its CEF request and load handlers from the login service.
 */
using Calabash.Common;
using RENTEVIA.Abstract;
using RENTEVIA.Services;
using System.Reflection;
using Xilium.CefGlue;

namespace RENTEVIA.UI.ViewModels
{
    [Inject(LifetimeType.InstancePerDependency)]
    public class LoginWeb : LiveTool.UI.ViewModels.WebBrowser, ILoginWeb
    {
        private readonly ILoginService loginService;
        private string url;

        public LoginWeb(ILoginService loginService, NetWorkConfigure netWorkConfigure)
        {
            this.loginService = loginService;
            // Plain concatenation, so the host and path parts must carry their own separator.
            this.url = netWorkConfigure.Host + netWorkConfigure.RenteviaLogin;
        }

        protected override CefRequestHandler GetRequestHandler()
        {
            // The as cast yields null if the service returns some other type.
            return loginService.GetWebHandler() as CefRequestHandler;
        }

        protected override CefLoadHandler GetLoadHandler()
        {
            return loginService.GetLoadHandler() as CefLoadHandler;
        }

        [Obfuscation(Exclude = true)]
        public string Url
        {
            get => url; set
            {
                url = value;
                TriggerPropertyChanged(nameof(Url));
            }
        }
    }
}
