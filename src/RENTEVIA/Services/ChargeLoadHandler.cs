/*
 * Injects scripts into the main frame after each load: the first button.ant-btn gets a click
 * handler that publishes 'chooseProductionVersion' with an empty JSON object through
 * window._LiveClient when that exists, and store pay pages get their header, title and overflow
 * adjusted.
 */
using Calabash.Common;
using Calabash.Util.Logger;
using System;
using System.Linq;
using Xilium.CefGlue;

namespace RENTEVIA.Services
{
    [Inject(Calabash.Common.LifetimeType.InstancePerDependency)]
    sealed class ChargeLoadHandler : CefLoadHandler, Abstract.IChargeLoadHandler
    {
        public ChargeLoadHandler()
        {
        }

        protected override void OnLoadEnd(CefBrowser browser, CefFrame frame, int httpStatusCode)
        {
            // Runs on every load end, whichever frame finished, and always targets the main frame;
            // querySelector binds only the first matching button.
            browser.GetMainFrame().ExecuteJavaScript("document.querySelector('button.ant-btn').onclick= function(e){if (window._LiveClient&&window._LiveClient.publish) {var urlObject = {};window._LiveClient.publish('chooseProductionVersion',JSON.stringify(urlObject));}}", null, 0);
            // Both sides are lowercased, so the match ignores case. "store/payup?" does not
            // contain "store/pay?", so payup pages reach the else branch.
            if (browser.GetMainFrame().Url.ToLower().Contains("store/pay?".ToLower()))
            {
                // Each of these scripts changes only the first element of its class, via index 0.
                browser.GetMainFrame().ExecuteJavaScript("document.getElementsByClassName('content')[0].style.marginTop = '0px'", null, 0);
                browser.GetMainFrame().ExecuteJavaScript("document.getElementsByTagName('body')[0].style.overflow = 'hidden'", null, 0);
                browser.GetMainFrame().ExecuteJavaScript("document.getElementsByClassName('item presentver')[0].style.display='none'", null, 0);
                browser.GetMainFrame().ExecuteJavaScript("document.getElementsByClassName('title')[0].style.display='none'", null, 0);
                browser.GetMainFrame().ExecuteJavaScript("document.getElementsByClassName('fixedheader')[0].parentElement.style.display='none'", null, 0);

            }
            else if (browser.GetMainFrame().Url.ToLower().Contains("store/payup?".ToLower()))
            {
                browser.GetMainFrame().ExecuteJavaScript("document.getElementsByClassName('content')[0].style.marginTop = '0px'", null, 0);
                // Here only horizontal overflow is hidden, so the page can still scroll
                // vertically.
                browser.GetMainFrame().ExecuteJavaScript("document.getElementsByTagName('body')[0].style.overflowX = 'hidden'", null, 0);
                browser.GetMainFrame().ExecuteJavaScript("document.getElementsByClassName('fixedheader')[0].parentElement.style.display='none'", null, 0);
            }
        }


    }
}
