using System.Collections.Generic;
using System.Windows.Input;
using Calabash.Common;
using Calabash.UI.Common;

namespace LiveTool.UI
{
    /// <summary>
    /// One routed command per name.
    /// </summary>
    [Inject(LifetimeType.Singleton)]
    class CommandPipeLine : ICommandPipeLine
    {
        private readonly Dictionary<string, RoutedUICommand> commands = new Dictionary<string, RoutedUICommand>();

        public RoutedUICommand Regist(string name)
        {
            lock (commands)
            {
                if (!commands.TryGetValue(name, out var command))
                    commands[name] = command = new RoutedUICommand(name, name, typeof(CommandPipeLine));
                return command;
            }
        }
    }
}
