using System.Windows;
using Calabash.Common;
using Calabash.UI.Common;

namespace Calabash.UI
{
    /// <summary>
    /// The system message box, over its owner when there is one.
    /// </summary>
    [Inject(LifetimeType.Singleton)]
    class MessageBoxHelper : IMessageBoxHelper
    {
        public MessageBoxResult Show(Window owner, string text, string caption, MessageBoxButton button)
        {
            return Show(owner, text, caption, button, false);
        }

        public MessageBoxResult Show(Window owner, string text, string caption, bool isError)
        {
            return Show(owner, text, caption, MessageBoxButton.OK, isError);
        }

        public MessageBoxResult Show(Window owner, string text, string caption, MessageBoxButton button, bool isError)
        {
            var image = isError ? MessageBoxImage.Error : MessageBoxImage.None;
            return owner == null
                ? MessageBox.Show(text, caption, button, image)
                : MessageBox.Show(owner, text, caption, button, image);
        }
    }
}
