/*
 * Lets a consumer name the commands it serves and answer WPF Executed and CanExecute routing for
 * them.
 */
using System.Collections.Generic;
using System.Windows.Input;

namespace Calabash.UI.Common
{
    public interface ICommandConsumer
    {
        IEnumerable<string> CommandNames { get; }

        void Executed(object sender, ExecutedRoutedEventArgs e);

        void CanExecute(object sender, CanExecuteRoutedEventArgs e);
    }
}
