using System.Windows;
using Calabash.UI.Common;

namespace Calabash.UI
{
    /// <summary>
    /// Windows from a module's views, with their view model from the factory.
    /// </summary>
    public static class UIHelper
    {
        /// <summary>
        /// Set by the host once the container is built.
        /// </summary>
        public static IViewModelFactory ViewModelFactory { get; set; }

        /// <summary>
        /// The window of <paramref name="view"/>; with a key its DataContext is that view model,
        /// which gets the window as its owner when it is a window view model. The caller sets
        /// Owner and shows it.
        /// </summary>
        public static Window CreateWindow(ICalabashModule module, string view, string viewModelKey = null)
        {
            var window = (Window)module.CreateUIElement(view);
            if (viewModelKey != null)
            {
                var viewModel = ViewModelFactory.Create(viewModelKey);
                window.DataContext = viewModel;
                if (viewModel is IWindowViewModel windowViewModel)
                    windowViewModel.OwnerWindow = window;
            }
            return window;
        }
    }
}
