using System.Windows;
using System.Windows.Controls;
using Calabash.UI.Controls;
using WebBrowser = LiveTool.UI.ViewModels.WebBrowser;
using Xilium.CefGlue;

namespace LiveTool.UI.Controls
{
    /// <summary>
    /// The browser the views place: creates the engine's browser for its data context (a
    /// <see cref="WebBrowser"/> view model) and loads <see cref="Address"/>. The engine here is
    /// the CefGlue stand-in, so the area stays blank.
    /// </summary>
    public class ChromiumWebBrowser : Border
    {
        public static readonly DependencyProperty AddressProperty = DependencyProperty.Register(
            nameof(Address), typeof(string), typeof(ChromiumWebBrowser),
            new PropertyMetadata(null, (d, e) => ((ChromiumWebBrowser)d).Navigate()));

        private CefBrowser browser;

        public ChromiumWebBrowser()
        {
            DataContextChanged += (s, e) =>
            {
                Close(e.OldValue as IChromiumWebBrowser);
                Navigate();
            };
            Loaded += (s, e) => Navigate();
            Unloaded += (s, e) => Close(DataContext as IChromiumWebBrowser);
        }

        public string Address
        {
            get => (string)GetValue(AddressProperty);
            set => SetValue(AddressProperty, value);
        }

        private void Navigate()
        {
            if (browser == null)
            {
                browser = (DataContext as WebBrowser)?.CreateBrowser(Address);
            }
            else if (!string.IsNullOrEmpty(Address))
            {
                browser.GetMainFrame().LoadUrl(Address);
            }
        }

        private void Close(IChromiumWebBrowser owner)
        {
            if (browser != null)
            {
                owner?.HandleBrowserClose(browser);
                browser = null;
            }
        }
    }
}
