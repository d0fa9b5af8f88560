/*
 * Receives CefGlue browser lifecycle notifications: one call after a browser is created and one
 * when it closes, each passing the CefBrowser instance.
 */
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Calabash.UI.Common;
using Xilium.CefGlue;
using Brushes = System.Windows.Media.Brushes;
using KeyEventArgs = System.Windows.Input.KeyEventArgs;
using MouseEventArgs = System.Windows.Input.MouseEventArgs;

namespace Calabash.UI.Controls
{
    public interface IChromiumWebBrowser
    {
        void HandleAfterCreated(CefBrowser browser);
        void HandleBrowserClose(CefBrowser browser);
    }
}
