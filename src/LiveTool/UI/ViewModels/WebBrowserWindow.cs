using System.Windows;
using Calabash.UI.Common;

namespace LiveTool.UI.ViewModels
{
    /// <summary>
    /// A browser view model that is the data context of its own window.
    /// </summary>
    public class WebBrowserWindow : WebBrowser, IWindowViewModel
    {
        /// <summary>
        /// The window showing this view model; null until the window is set.
        /// </summary>
        protected Window window;

        /// <summary>
        /// The view model is disposed when its window closes.
        /// </summary>
        public Window OwnerWindow
        {
            set
            {
                window = value;
                window.Closed += (s, e) => Dispose();
            }
        }
    }
}
