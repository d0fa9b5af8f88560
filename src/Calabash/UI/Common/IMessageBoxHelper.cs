using System.Windows;

namespace Calabash.UI.Common
{
    /// <summary>
    /// Message boxes owned by a window; the bool says whether the box is shown as an error.
    /// </summary>
    public interface IMessageBoxHelper
    {
        MessageBoxResult Show(Window owner, string text, string caption, MessageBoxButton button);

        MessageBoxResult Show(Window owner, string text, string caption, MessageBoxButton button, bool isError);

        MessageBoxResult Show(Window owner, string text, string caption, bool isError);
    }
}
