using System.Collections.Generic;
using System.Windows.Input;
using Calabash.UI.Common;

namespace LiveTool.Common
{
    /// <summary>
    /// Handles the routed commands it adds in <see cref="Setup"/>, by command name; the host binds
    /// each name to a routed command on every window.
    /// </summary>
    public abstract class CommandConsumer : ICommandConsumer
    {
        private Dictionary<string, (ExecutedRoutedEventHandler executed, CanExecuteRoutedEventHandler canExecute)> commands;

        /// <summary>
        /// Adds the commands; runs once, when the names are first asked for.
        /// </summary>
        protected abstract void Setup();

        /// <summary>
        /// Without <paramref name="canExecute"/> the command can always run.
        /// </summary>
        protected void Add(string name, ExecutedRoutedEventHandler executed, CanExecuteRoutedEventHandler canExecute = null)
        {
            commands[name] = (executed, canExecute);
        }

        private Dictionary<string, (ExecutedRoutedEventHandler executed, CanExecuteRoutedEventHandler canExecute)> Commands
        {
            get
            {
                if (commands == null)
                {
                    commands = new Dictionary<string, (ExecutedRoutedEventHandler, CanExecuteRoutedEventHandler)>();
                    Setup();
                }
                return commands;
            }
        }

        public IEnumerable<string> CommandNames => Commands.Keys;

        public void Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (e.Command is RoutedCommand command && Commands.TryGetValue(command.Name, out var handlers))
                handlers.executed(sender, e);
        }

        public void CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (e.Command is RoutedCommand command && Commands.TryGetValue(command.Name, out var handlers))
            {
                if (handlers.canExecute != null)
                    handlers.canExecute(sender, e);
                else
                    e.CanExecute = true;
            }
        }
    }
}
